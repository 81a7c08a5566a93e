// Stand-in for the spline library's Spline (the library is not on these machines): a Hermite curve
// through the SplineNode children in child order. Its parameter runs 0..1 evenly along the length (a
// table of the distance and speed at samples along each segment). Node positions are read on every
// call; the table is built again only when the nodes change shape, not when they move together.
using UnityEngine;

public class Spline : MonoBehaviour
{
	const int Samples = 32;

	static readonly SplineInterpolator interpolator = new HermiteInterpolator();

	SplineNode[] nodes = new SplineNode[0];
	Vector3[] points = new Vector3[0];
	Vector3[] shape = new Vector3[0];
	Vector3[] values = new Vector3[0];
	float[] distances = new float[1];
	float[] speeds = new float[1];

	public SplineNode[] SplineNodes
	{
		get { Refresh(); return nodes; }
	}

	public SplineNode[] SegmentNodes
	{
		get { return SplineNodes; }
	}

	public float Length
	{
		get { Refresh(); return distances[distances.Length - 1]; }
	}

	public Vector3 GetPositionOnSpline(float param)
	{
		Refresh();
		return Evaluate(param, points, 0);
	}

	public Quaternion GetOrientationOnSpline(float param)
	{
		Refresh();
		return Quaternion.LookRotation(Evaluate(param, points, 1), Vector3.up);
	}

	public float GetCustomValueOnSpline(float param)
	{
		Refresh();
		for (int i = 0; i < nodes.Length; i++)
		{
			values[i].x = nodes[i].customValue;
		}
		return Evaluate(param, values, 0).x;
	}

	// Scans start..end in steps of step, then narrows round the nearest point, iterations times, each
	// time to a quarter of the span.
	public float GetClosestPointParam(Vector3 point, int iterations, float start = 0, float end = 1, float step = 0.01f)
	{
		Refresh();
		float best = start;
		float bestDistance = float.MaxValue;
		int count = Mathf.CeilToInt((end - start) / step);
		for (int i = 0; i <= count; i++)
		{
			Closer(point, Mathf.Min(start + i * step, end), ref best, ref bestDistance);
		}
		float span = step;
		for (int i = 0; i < iterations; i++)
		{
			span *= 0.25f;
			float centre = best;
			for (int k = -4; k <= 4; k++)
			{
				Closer(point, Mathf.Clamp(centre + k * span, start, end), ref best, ref bestDistance);
			}
		}
		return best;
	}

	public GameObject AddSplineNode()
	{
		GameObject node = new GameObject("SplineNode");
		node.AddComponent<SplineNode>();
		node.transform.parent = transform;
		return node;
	}

	public void RemoveSplineNode(SplineNode node)
	{
		DestroyImmediate(node.gameObject);
	}

	void Closer(Vector3 point, float param, ref float best, ref float bestDistance)
	{
		float d = (Evaluate(param, points, 0) - point).sqrMagnitude;
		if (d < bestDistance)
		{
			best = param;
			bestDistance = d;
		}
	}

	// The value (or its derivative) at param: the distance along is found in the table and turned
	// into a segment and the fraction of it, between two samples by a cubic that meets their speeds.
	Vector3 Evaluate(float param, Vector3[] keys, int derivation)
	{
		float d = Mathf.Clamp01(param) * distances[distances.Length - 1];
		int low = 0;
		int high = distances.Length - 1;
		while (high - low > 1)
		{
			int middle = (low + high) / 2;
			if (distances[middle] <= d)
			{
				low = middle;
			}
			else
			{
				high = middle;
			}
		}
		float span = distances[high] - distances[low];
		float f = span > 0 ? (d - distances[low]) / span : 0;
		float m0 = Mathf.Min(span / speeds[low], 3);
		float m1 = Mathf.Min(span / speeds[high], 3);
		f = ((f - 2) * f + 1) * f * m0 + (3 - 2 * f) * f * f + (f - 1) * f * f * m1;
		float u = (low + f) / Samples;
		int segment = (int)u;
		return interpolator.InterpolateVector(u - segment, segment, false, keys, derivation);
	}

	void Refresh()
	{
		Transform t = transform;
		int count = 0;
		bool same = true;
		for (int i = 0; i < t.childCount; i++)
		{
			SplineNode node = t.GetChild(i).GetComponent<SplineNode>();
			if (node != null)
			{
				same = same && count < nodes.Length && nodes[count] == node;
				count++;
			}
		}
		if (!same || count != nodes.Length)
		{
			nodes = new SplineNode[count];
			points = new Vector3[count];
			values = new Vector3[count];
			count = 0;
			for (int i = 0; i < t.childCount; i++)
			{
				SplineNode node = t.GetChild(i).GetComponent<SplineNode>();
				if (node != null)
				{
					nodes[count++] = node;
				}
			}
		}
		bool reshaped = shape.Length != count;
		for (int i = 0; i < count; i++)
		{
			points[i] = nodes[i].transform.position;
			reshaped = reshaped || shape[i] != points[i] - points[0];
		}
		if (reshaped)
		{
			Measure();
		}
	}

	void Measure()
	{
		int n = points.Length;
		shape = new Vector3[n];
		for (int i = 0; i < n; i++)
		{
			shape[i] = points[i] - points[0];
		}
		distances = new float[Mathf.Max(n - 1, 0) * Samples + 1];
		speeds = new float[distances.Length];
		Vector3 last = Vector3.zero;
		for (int k = 0; k < distances.Length && n > 0; k++)
		{
			float t = (float)(k % Samples) / Samples;
			Vector3 p = interpolator.InterpolateVector(t, k / Samples, false, points, 0);
			speeds[k] = interpolator.InterpolateVector(t, k / Samples, false, points, 1).magnitude / Samples;
			distances[k] = k == 0 ? 0 : distances[k - 1] + Vector3.Distance(last, p);
			last = p;
		}
	}
}
