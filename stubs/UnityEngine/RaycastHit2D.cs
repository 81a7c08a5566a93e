// Stand-in for UnityEngine.RaycastHit2D (the Unity engine is not on these machines): the result of a
// 2D ray or line query; converts to true when something was hit.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Vector2 point;
		public Vector2 normal;
		public float distance;
		public float fraction;
		public Collider2D collider;

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}
}
