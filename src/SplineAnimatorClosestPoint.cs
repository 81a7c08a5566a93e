using UnityEngine;

/// <summary>
/// Places an object on the point of a spline which is closest to another Transform
/// </summary>
[AddComponentMenu ("SuperSplines/Animation/Closest Point Animator")]
public class SplineAnimatorClosestPoint : MonoBehaviour {
	/// <summary>
	/// the spline to sample
	/// </summary>
	public Spline spline;
	/// <summary>
	/// the transform which holds the target position
	/// </summary>
	public  Transform target;
	/// <summary>
	/// the offset added on to the ClosestPointOnSpline
	/// </summary>
	public  float offset;	
	
	/// <summary>
	/// the wrap mode which is used to restrict the ClosestPointOnSpline and the offset from 0 to 1
	/// </summary>
	public WrapMode wMode =  WrapMode.Once;
	
	/// <summary>
	/// The amount of iterations used to optimize precision
	/// </summary>
	public int iterations = 5;
	
	public float diff = 0.5f;
	
	
	/// <summary>
	/// The object follows the target every frame. With offset 0.1 and a nearest point of 0.95, Once
	/// clamps to 1 while Loop gives 0.05.
	/// </summary>
	void Update () {
		
		// If either reference is missing, the frame is skipped and the transform stays where it
		// was.
		if(this.target == null || this.spline == null){
			return;
		}
		
		// calculate the param value which represents the point closest to the target
		float param = WrapValue(this.spline.GetClosestPointParam(this.target.position, this.iterations) + this.offset,0,1,wMode);
		
		// sets position and rotation of the object based on the parameter value
		this.transform.position = spline.GetPositionOnSpline(param);
		// Orientation uses the same param as position, so the object faces along the spline where
		// it sits.
		this.transform.rotation = spline.GetOrientationOnSpline(param);
		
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
		// With PingPong, 1.2 maps back to 0.8.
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
