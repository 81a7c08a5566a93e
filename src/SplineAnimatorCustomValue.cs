using UnityEngine;

/// <summary>
/// This classes shows how to use the custom values on splines in combination with meshes using vertex colors
/// The class places an object on a random position on a spline while just like in SplineMeshDemo changes its
/// color based on the corresponding value of the customValue ( calculated using orthographic projection )
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("")]
public class SplineAnimatorCustomValue : MonoBehaviour {
	
	/// <summary>
	/// the spline to sample
	/// </summary>
	public Spline spline;
	/// <summary>
	/// an offset to add on to the animation
	/// </summary>
	public float offSet;
	/// <summary>
	/// The amount of time passed since this object started animating
	/// </summary>
	public float passedTime;

	public WrapMode wrapMode = WrapMode.Once;

	public float speed = 1;
	
	/// <summary>
	/// Timing matches SplineAnimator. The custom value is read at the wrapped param, so the colour
	/// matches the position.
	/// </summary>
	void Update () {
		
		this.passedTime += Time.deltaTime * this.speed;
		
		float param = WrapValue(this.passedTime + offSet, 0.0f, 1.0f, this.wrapMode);
		// customValue 0 gives pure red and 1 gives pure blue. 0.25 gives r 0.75, b 0.25, alpha 1.
		// Values outside 0 to 1 are not clamped here.
		float customValue = this.spline.GetCustomValueOnSpline(param);
		
		this.transform.position = this.spline.GetPositionOnSpline(param);
		this.transform.rotation = this.spline.GetOrientationOnSpline(param);
		
		// blends from red to blue depending on the custom value
		this.GetComponent<Renderer>().material.color = Color.red * (1 - customValue) + Color.blue * customValue;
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
		// With Loop, v 1.25 gives 0.25, while Once clamps it to 1.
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
