// Stand-in for UnityEngine.Rect (the Unity engine is not on these machines): an axis-aligned 2D rectangle, done for real.
using System;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
		{
		}

		public Vector2 position
		{
			get { return new Vector2(x, y); }
			set { x = value.x; y = value.y; }
		}

		public Vector2 size
		{
			get { return new Vector2(width, height); }
			set { width = value.x; height = value.y; }
		}

		public Vector2 center
		{
			get { return new Vector2(x + width / 2f, y + height / 2f); }
			set { x = value.x - width / 2f; y = value.y - height / 2f; }
		}

		// Setting one edge keeps the opposite edge where it is.
		public float xMin
		{
			get { return x; }
			set { width += x - value; x = value; }
		}

		public float yMin
		{
			get { return y; }
			set { height += y - value; y = value; }
		}

		public float xMax
		{
			get { return x + width; }
			set { width = value - x; }
		}

		public float yMax
		{
			get { return y + height; }
			set { height = value - y; }
		}

		// The low edges are inside, the high edges outside.
		public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }

		public bool Overlaps(Rect other) { return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax; }

		/// <summary>
		/// Unity's == compares the four floats with the float == operator, so a NaN field makes two
		/// rects unequal. Here == goes through Equals, where NaN matches NaN.
		/// </summary>
		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

		public bool Equals(Rect other) { return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height); }
		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
	}
}
