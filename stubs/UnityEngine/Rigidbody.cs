// Stand-in for UnityEngine.Rigidbody (the Unity engine is not on these machines): a 3D body whose
// velocity, forces and gravity move its object on every fixed step.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();

		public float mass = 1f;
		public bool useGravity = true;
		public Vector3 velocity;
		Vector3 force;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce(Vector3 force)
		{
			this.force += force;
		}

		internal static void Simulate()
		{
			bodies.RemoveAll(b => b.destroyed);
			foreach (Rigidbody b in bodies)
			{
				if (!b.gameObject.activeInHierarchy)
				{
					continue;
				}
				b.velocity += (b.force / b.mass + (b.useGravity ? new Vector3(0f, -9.81f, 0f) : Vector3.zero)) * Time.fixedDeltaTime;
				b.position += b.velocity * Time.fixedDeltaTime;
				b.force = Vector3.zero;
			}
		}
	}
}
