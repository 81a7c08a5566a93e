using UnityEngine;

/// <summary>
/// This class is used to alter the properties of a SplineTwistModifier
/// </summary>
[AddComponentMenu("")]
public class AlterTwistMeshModifier : MonoBehaviour {
	
	/// <summary>
	/// the mesh modifier to change
	/// </summary>
	public SplineTwistModifier meshModifier;
	
	/// <summary>
	/// twistOffset rises 0.1 per second with no wrap, so it keeps growing.
	/// </summary>
	void Update () {
		
		// slowly rotate the spline mesh
		meshModifier.twistOffset += 0.1f * Time.deltaTime;
	}
}
