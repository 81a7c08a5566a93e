// Stand-in for UnityEngine.Collider and BoxCollider (the Unity engine is not on these machines): 3D
// colliders hold their shape and enabled flag; no 3D physics runs.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}
}
