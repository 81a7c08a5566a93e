using UnityEngine;

/// <summary>
/// This class is used to alter the properties of a SplineSineScaleModifier
/// </summary>
[AddComponentMenu("")]
public class AlterSineMeshModifier : MonoBehaviour {
	
	/// <summary>
	/// the mesh modifier to change
	/// </summary>
	public SplineSineScaleModifier meshModifier;
	
	/// <summary>
	/// offset grows by 2 per second with no wrap.
	/// </summary>
	void Update () {
		// sinMultiplicator ends between 0.5 and 1.0625: sin times 0.75, squared, is 0 to 0.5625,
		// plus 0.5.
		meshModifier.offset += 2 * Time.deltaTime;
		
		// calculates a sinoid value over time ( between -1 and 1 )
		meshModifier.sinMultiplicator = Mathf.Sin(Time.time) * 0.75f;
		// making the wave pattern cleaner by squaring the sinoid value
		meshModifier.sinMultiplicator = meshModifier.sinMultiplicator * meshModifier.sinMultiplicator + 0.5f;
	}
}
