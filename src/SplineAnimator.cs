using UnityEngine;

/// <summary>
/// Moves a GameObject along a Spline over time
/// </summary>
[AddComponentMenu ("SuperSplines/Animation/Regular Animator")]
public class SplineAnimator : MonoBehaviour {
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
	/// Updates the spline animator.
	/// </summary>
	void Update () {
		
		// speed is spline parameter per second. At speed 0.5, param goes from 0 to 1 in 2 seconds.
		this.passedTime += Time.deltaTime * this.speed;
		
		// offSet shifts the phase before wrapping. With Loop, passedTime 0.9 plus offSet 0.3 gives
		// param 0.2.
		float param = WrapValue(this.passedTime + offSet, 0.0f, 1.0f, this.wrapMode);
		
		this.transform.position = this.spline.GetPositionOnSpline(param);
		this.transform.rotation = this.spline.GetOrientationOnSpline(param);
		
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
		// Once and ClampForever both hold at the ends, and Default loops. WrapMode values not
		// listed return v unwrapped.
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
