// Stand-in for UnityEngine.Rigidbody2D (the Unity engine is not on these machines): marks a body for
// the 2D trigger checks and holds the velocities the scripts set; it does not move anything.
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
	}
}
