// Stand-in for the spline library's SplineMesh (the library is not on these machines): it only holds
// the settings the scripts change; no mesh is built (that is rendering).
using UnityEngine;

public class SplineMesh : MonoBehaviour
{
	public int segmentCount;
}
