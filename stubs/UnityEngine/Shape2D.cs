// Part of the stand-in for the Unity engine's 2D physics (the engine is not on these machines): a
// collider's shape in world space (a closed box, an open line of segments, or a circle) and the exact
// tests the queries and trigger checks use.
namespace UnityEngine
{
	internal sealed class Shape2D
	{
		internal Vector2[] points;
		internal bool closed;
		internal bool circle;
		internal Vector2 center;
		internal float radius;
		internal Vector2 min, max;

		internal void SetBounds()
		{
			if (circle)
			{
				min = center - new Vector2(radius, radius);
				max = center + new Vector2(radius, radius);
				return;
			}
			min = max = points[0];
			foreach (Vector2 p in points)
			{
				min = Vector2.Min(min, p);
				max = Vector2.Max(max, p);
			}
		}

		internal static Shape2D Box(Vector2 a, Vector2 b)
		{
			Vector2 lo = Vector2.Min(a, b), hi = Vector2.Max(a, b);
			Shape2D s = new Shape2D();
			s.closed = true;
			s.points = new Vector2[] { lo, new Vector2(hi.x, lo.y), hi, new Vector2(lo.x, hi.y) };
			s.SetBounds();
			return s;
		}

		internal static Shape2D Circle(Vector2 center, float radius)
		{
			Shape2D s = new Shape2D();
			s.circle = true;
			s.center = center;
			s.radius = radius;
			s.SetBounds();
			return s;
		}

		int SegmentCount
		{
			get { return closed ? points.Length : points.Length - 1; }
		}

		Vector2 A(int i)
		{
			return points[i];
		}

		Vector2 B(int i)
		{
			return points[(i + 1) % points.Length];
		}

		bool Contains(Vector2 p)
		{
			if (circle)
			{
				return (p - center).sqrMagnitude <= radius * radius;
			}
			if (!closed)
			{
				return false;
			}
			bool inside = false;
			for (int i = 0; i < points.Length; i++)
			{
				Vector2 a = A(i), b = B(i);
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
				{
					inside = !inside;
				}
			}
			return inside;
		}

		static float Cross(Vector2 a, Vector2 b)
		{
			return a.x * b.y - a.y * b.x;
		}

		static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
			return (p - (a + ab * t)).magnitude;
		}

		static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
			if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
			{
				return true;
			}
			return DistanceToSegment(c, a, b) == 0 || DistanceToSegment(d, a, b) == 0 || DistanceToSegment(a, c, d) == 0 || DistanceToSegment(b, c, d) == 0;
		}

		internal bool Overlaps(Shape2D o)
		{
			if (min.x > o.max.x || o.min.x > max.x || min.y > o.max.y || o.min.y > max.y)
			{
				return false;
			}
			if (circle && o.circle)
			{
				return (center - o.center).magnitude <= radius + o.radius;
			}
			if (circle || o.circle)
			{
				Shape2D c = circle ? this : o, s = circle ? o : this;
				if (s.Contains(c.center))
				{
					return true;
				}
				for (int i = 0; i < s.SegmentCount; i++)
				{
					if (DistanceToSegment(c.center, s.A(i), s.B(i)) <= c.radius)
					{
						return true;
					}
				}
				return false;
			}
			if (Contains(o.points[0]) || o.Contains(points[0]))
			{
				return true;
			}
			for (int i = 0; i < SegmentCount; i++)
			{
				for (int j = 0; j < o.SegmentCount; j++)
				{
					if (SegmentsCross(A(i), B(i), o.A(j), o.B(j)))
					{
						return true;
					}
				}
			}
			return false;
		}

		// The nearest crossing of the ray within maxDistance: distance and the surface normal facing the
		// ray. A ray that starts inside a box or circle hits at its origin.
		internal bool Raycast(Vector2 origin, Vector2 direction, float maxDistance, out float distance, out Vector2 normal)
		{
			distance = float.PositiveInfinity;
			normal = Vector2.zero;
			if (Contains(origin))
			{
				distance = 0f;
				normal = -direction;
				return true;
			}
			if (circle)
			{
				Vector2 m = origin - center;
				float b = Vector2.Dot(m, direction), c = m.sqrMagnitude - radius * radius, disc = b * b - c;
				if (disc < 0 || b > 0)
				{
					return false;
				}
				float t = -b - Mathf.Sqrt(disc);
				if (t > maxDistance)
				{
					return false;
				}
				distance = t;
				normal = (origin + direction * t - center).normalized;
				return true;
			}
			for (int i = 0; i < SegmentCount; i++)
			{
				Vector2 a = A(i), e = B(i) - a;
				float denom = Cross(direction, e);
				if (denom == 0)
				{
					continue;
				}
				float t = Cross(a - origin, e) / denom, u = Cross(a - origin, direction) / denom;
				if (t >= 0 && t <= maxDistance && u >= 0 && u <= 1 && t < distance)
				{
					distance = t;
					normal = new Vector2(-e.y, e.x).normalized;
					if (Vector2.Dot(normal, direction) > 0)
					{
						normal = -normal;
					}
				}
			}
			return distance <= maxDistance;
		}
	}
}
