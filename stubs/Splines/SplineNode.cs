// Stand-in for the spline library's SplineNode (the library is not on these machines): a key point of
// its parent Spline, where the node's object is, with a custom value the spline interpolates.
using UnityEngine;

public class SplineNode : MonoBehaviour
{
	public float customValue;

	public Vector3 Position
	{
		get { return transform.position; }
	}
}
