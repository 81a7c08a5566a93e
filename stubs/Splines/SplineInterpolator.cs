// Stand-in for the spline library's SplineInterpolator (the library is not on these machines): the base
// of the interpolators that give a point (or its derivative) on one segment of a row of key points.
using UnityEngine;

public abstract class SplineInterpolator
{
	// t runs 0..1 from nodes[segment] to nodes[segment + 1]; derivation 0 gives the point, 1 its
	// derivative by t. Indices past the ends are clamped, or wrap round when autoClose is set.
	public abstract Vector3 InterpolateVector(float t, int segment, bool autoClose, Vector3[] nodes, int derivation);
}
