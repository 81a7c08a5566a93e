// Stand-in for the spline library's SplineSineScaleModifier (the library is not on these machines): it
// only holds the settings the scripts change; no mesh is scaled (that is rendering).
using UnityEngine;

public class SplineSineScaleModifier : MonoBehaviour
{
	public float offset;
	public float sinMultiplicator;
}
