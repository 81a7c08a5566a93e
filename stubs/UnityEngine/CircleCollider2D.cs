// Stand-in for UnityEngine.CircleCollider2D (the Unity engine is not on these machines): a circle of
// radius around center, scaled by the larger of its transform's x and y scales.
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		float radiusField = 0.5f;
		Vector2 centerField;

		public float radius
		{
			get { return radiusField; }
			set { radiusField = value; shapeVersion++; }
		}

		public Vector2 center
		{
			get { return centerField; }
			set { centerField = value; shapeVersion++; }
		}

		internal override Shape2D Build(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Shape2D s = new Shape2D();
			s.circle = true;
			s.center = ToWorld(centerField, position, rotation, scale);
			s.radius = radiusField * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
			return s;
		}
	}
}
