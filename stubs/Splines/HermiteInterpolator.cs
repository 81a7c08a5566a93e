// Stand-in for the spline library's HermiteInterpolator (the library is not on these machines): cubic
// Hermite segments whose tangents are Catmull-Rom's, half the step from the previous key point to the next.
using UnityEngine;

public class HermiteInterpolator : SplineInterpolator
{
	public override Vector3 InterpolateVector(float t, int segment, bool autoClose, Vector3[] nodes, int derivation)
	{
		Vector3 p0 = Node(nodes, segment - 1, autoClose);
		Vector3 p1 = Node(nodes, segment, autoClose);
		Vector3 p2 = Node(nodes, segment + 1, autoClose);
		Vector3 p3 = Node(nodes, segment + 2, autoClose);
		Vector3 m1 = (p2 - p0) * 0.5f;
		Vector3 m2 = (p3 - p1) * 0.5f;
		float t2 = t * t;
		if (derivation == 0)
		{
			float t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * p1 + (t3 - 2 * t2 + t) * m1 + (3 * t2 - 2 * t3) * p2 + (t3 - t2) * m2;
		}
		return (6 * t2 - 6 * t) * p1 + (3 * t2 - 4 * t + 1) * m1 + (6 * t - 6 * t2) * p2 + (3 * t2 - 2 * t) * m2;
	}

	static Vector3 Node(Vector3[] nodes, int index, bool autoClose)
	{
		int n = nodes.Length;
		return nodes[autoClose ? ((index % n) + n) % n : Mathf.Clamp(index, 0, n - 1)];
	}
}
