// Stand-in for UnityEngine.EdgeCollider2D (the Unity engine is not on these machines): a line of
// segments through points given in the transform's space.
namespace UnityEngine
{
	public class EdgeCollider2D : Collider2D
	{
		Vector2[] pointsField = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		public Vector2[] points
		{
			get { return (Vector2[])pointsField.Clone(); }
			set { pointsField = (Vector2[])value.Clone(); shapeVersion++; }
		}

		public int pointCount
		{
			get { return pointsField.Length; }
		}

		internal override Shape2D Build(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			Shape2D s = new Shape2D();
			s.points = new Vector2[pointsField.Length];
			for (int i = 0; i < pointsField.Length; i++)
			{
				s.points[i] = ToWorld(pointsField[i], position, rotation, scale);
			}
			return s;
		}
	}
}
