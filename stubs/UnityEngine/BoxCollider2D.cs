// Stand-in for UnityEngine.BoxCollider2D (the Unity engine is not on these machines): a box of size
// around center, turned and scaled with its transform.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		Vector2 sizeField = Vector2.one;
		Vector2 centerField;

		public Vector2 size
		{
			get { return sizeField; }
			set { sizeField = value; shapeVersion++; }
		}

		public Vector2 center
		{
			get { return centerField; }
			set { centerField = value; shapeVersion++; }
		}

		internal override Shape2D Build(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Vector2 h = sizeField / 2f;
			Shape2D s = new Shape2D();
			s.closed = true;
			s.points = new Vector2[]
			{
				ToWorld(centerField + new Vector2(-h.x, -h.y), position, rotation, scale),
				ToWorld(centerField + new Vector2(h.x, -h.y), position, rotation, scale),
				ToWorld(centerField + new Vector2(h.x, h.y), position, rotation, scale),
				ToWorld(centerField + new Vector2(-h.x, h.y), position, rotation, scale)
			};
			return s;
		}
	}
}
