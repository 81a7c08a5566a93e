using UnityEngine;
/// <summary>
///  This class is very similar to the SplineMeshBridge class: it illustrates how to use splines to position and orientate a car model
///  and also how to alter the mesh of a spline using the values of a custom spline property to place the car correctly on the road
/// </summary>
[AddComponentMenu("")]
public class CarAnimator : MonoBehaviour {

	/// <summary>
	/// The spline to ride on
	/// </summary>
	public Spline spline;
	
	/// <summary>
	/// the time which has passed since animation started
	/// </summary>
	public float passedTime;
	
	/// <summary>
	/// The amount of time to use to calculate the orientation of the car
	/// </summary>
	public float rotationOffset;
	
	public WrapMode wrapMode =  WrapMode.Once;

	public float speed =1;

	/// <summary>
	/// Rotation is set before position because the sideways shift uses transform.right from the new
	/// rotation. The car moves left by half the custom value, so a value of 4 shifts it 2 units.
	/// </summary>
	void Update () {
		
		this.passedTime += Time.deltaTime * this.speed;
		
		// Orientation is sampled rotationOffset ahead. For example, param 0.4 with offset 0.02
		// faces the point at 0.42. Under Once, both values clamp to 1 near the end.
		float param = this.WrapValue(this.passedTime, 0f, 1f, this.wrapMode);
		
		// sets the orientation of the car towards the advancement direction
		this.transform.rotation = spline.GetOrientationOnSpline(WrapValue(this.passedTime + this.rotationOffset, 0f, 1f, this.wrapMode));
		
		// sets the position of the car using the orientation of the car and the position defined by the spline
		// has some similarity with the way we placed the object using SplineMeshModifier.MeshDeformerCustomBinormal (see SplineMeshBridge)
		this.transform.position = spline.GetPositionOnSpline(param) - this.transform.right * this.spline.GetCustomValueOnSpline(param) * 0.5f;
		
	}
	
	
	/// <summary>
	/// This function takes a value together with information about how this value should be wrapped and returns the modified value
	/// </summary>
	/// <param name="v">The value</param>
	/// <param name="start">The lower limit for the value</param>
	/// <param name="end">The upper limit for the value</param>
	/// <param name="wMode">The wrapping mode which determines how the value should be modified</param>
	/// <returns>the wrapped value</returns>
	float WrapValue(float v, float start, float end, WrapMode wMode){
		switch(wMode){
		case WrapMode.Once:
		case WrapMode.ClampForever:
			return Mathf.Clamp(v, start, end);
		case WrapMode.Default:
		case WrapMode.Loop:
			return Mathf.Repeat(v,end-start) + start;
		case WrapMode.PingPong:
			return Mathf.PingPong(v,end-start) + start;
		}
		return v;
	}
	
	
}
