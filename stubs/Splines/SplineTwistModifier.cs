// Stand-in for the spline library's SplineTwistModifier (the library is not on these machines): it only
// holds the settings the scripts change; no mesh is twisted (that is rendering).
using UnityEngine;

public class SplineTwistModifier : MonoBehaviour
{
	public float twistOffset;
}
