// Stand-in for UnityEngine.Physics2D (the Unity engine is not on these machines): ray, line and overlap
// queries against the enabled 2D colliders on active objects, filtered by layer mask, and the trigger
// contacts the host checks on every fixed step (enter once, exit when the pair parts).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, this stub reports only triggers. Solid pairs that touch get no
	/// OnCollisionEnter2D and are not pushed apart, and OnTriggerStay2D is never sent, though Unity
	/// sends it on each step while a trigger contact lasts.
	/// </summary>
	public class Physics2D
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		static Dictionary<long, Collider2D[]> contacts = new Dictionary<long, Collider2D[]>();

		internal static void Clear()
		{
			colliders.Clear();
			contacts.Clear();
		}

		static bool Live(Collider2D c)
		{
			return !c.destroyed && c.enabledField && c.gameObjectField.activeInHierarchy;
		}

		static List<Collider2D> Candidates(int layerMask)
		{
			colliders.RemoveAll(c => c.destroyed);
			return colliders.FindAll(c => Live(c) && (layerMask & (1 << c.gameObjectField.layer)) != 0);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D best = new RaycastHit2D();
			direction = direction.normalized;
			float bestDistance = float.PositiveInfinity;
			foreach (Collider2D c in Candidates(layerMask))
			{
				float d;
				Vector2 n;
				if (c.WorldShape().Raycast(origin, direction, distance, out d, out n) && d < bestDistance)
				{
					bestDistance = d;
					best.collider = c;
					best.distance = d;
					best.normal = n;
					best.point = origin + direction * d;
					best.fraction = float.IsInfinity(distance) ? 0f : d / distance;
				}
			}
			return best;
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, (end - start).magnitude, layerMask);
		}

		static List<Collider2D> Overlapping(Shape2D shape, int layerMask)
		{
			return Candidates(layerMask).FindAll(c => c.WorldShape().Overlaps(shape));
		}

		static int Fill(List<Collider2D> found, Collider2D[] results)
		{
			int n = Mathf.Min(found.Count, results.Length);
			found.CopyTo(0, results, 0, n);
			return n;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlapping(Shape2D.Circle(point, radius), layerMask).ToArray();
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			return Fill(Overlapping(Shape2D.Circle(point, radius), layerMask), results);
		}

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> found = Overlapping(Shape2D.Box(pointA, pointB), layerMask);
			return found.Count > 0 ? found[0] : null;
		}

		public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			return Fill(Overlapping(Shape2D.Box(pointA, pointB), layerMask), results);
		}

		// Pairs that touch, at least one a trigger and at least one on a Rigidbody2D, get
		// OnTriggerEnter2D once and OnTriggerExit2D when they part (or one stops taking part).
		internal static void Simulate()
		{
			List<Collider2D> live = Candidates(AllLayers);
			Dictionary<long, Collider2D[]> now = new Dictionary<long, Collider2D[]>();
			Rigidbody2D[] bodies = live.ConvertAll(c => c.attachedRigidbody).ToArray();
			for (int i = 0; i < live.Count; i++)
			{
				if (bodies[i] == null)
				{
					continue;
				}
				for (int j = 0; j < live.Count; j++)
				{
					Collider2D a = live[i], b = live[j];
					if (i == j || bodies[i] == bodies[j] || (!a.isTrigger && !b.isTrigger))
					{
						continue;
					}
					long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
					if (!now.ContainsKey(key) && a.WorldShape().Overlaps(b.WorldShape()))
					{
						now[key] = new Collider2D[] { a, b };
					}
				}
			}
			Dictionary<long, Collider2D[]> before = contacts;
			contacts = now;
			foreach (KeyValuePair<long, Collider2D[]> pair in before)
			{
				if (!now.ContainsKey(pair.Key))
				{
					Send(pair.Value[0], pair.Value[1], Messages.OnTriggerExit2D);
					Send(pair.Value[1], pair.Value[0], Messages.OnTriggerExit2D);
				}
			}
			foreach (KeyValuePair<long, Collider2D[]> pair in now)
			{
				if (!before.ContainsKey(pair.Key))
				{
					Send(pair.Value[0], pair.Value[1], Messages.OnTriggerEnter2D);
					Send(pair.Value[1], pair.Value[0], Messages.OnTriggerEnter2D);
				}
			}
		}

		static void Send(Collider2D to, Collider2D other, int message)
		{
			if (to.destroyed || !to.gameObjectField.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in to.gameObjectField.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed)
				{
					Messages.Call(mb, message, other);
				}
			}
		}
	}
}
