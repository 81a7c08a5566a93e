// Stand-in for UnityEngine.Collider2D (the Unity engine is not on these machines): the base of the 2D
// shapes; each gives its world shape (through its transform) to the 2D queries and trigger checks.
namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		Shape2D shape;
		Vector3 shapePosition;
		Quaternion shapeRotation;
		Vector3 shapeScale;
		internal int shapeVersion = 1;
		int builtVersion;

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentField)
				{
					Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
					if (rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get
			{
				Shape2D s = WorldShape();
				return new Bounds((Vector3)((s.min + s.max) / 2f), (Vector3)(s.max - s.min));
			}
		}

		// The world shape, rebuilt only when the transform or the collider's data changed. Only the turn in
		// the plane (about Z) counts: the scripts turn their objects to look along the rails (about Y), which
		// leaves a 2D shape as it is.
		internal Shape2D WorldShape()
		{
			Vector3 p = transform.position;
			Quaternion r = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z);
			Vector3 s = transform.lossyScale;
			if (shape == null || builtVersion != shapeVersion || p != shapePosition || r != shapeRotation || s != shapeScale)
			{
				shapePosition = p;
				shapeRotation = r;
				shapeScale = s;
				builtVersion = shapeVersion;
				shape = Build(p, r, s);
				shape.SetBounds();
			}
			return shape;
		}

		internal abstract Shape2D Build(Vector3 position, Quaternion rotation, Vector3 scale);

		internal static Vector2 ToWorld(Vector2 local, Vector3 position, Quaternion rotation, Vector3 scale)
		{
			return (Vector2)(position + rotation * new Vector3(local.x * scale.x, local.y * scale.y, 0f));
		}
	}
}
