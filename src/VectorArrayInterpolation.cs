using UnityEngine;
/// <summary>
/// This class uses SplineInterpolators to animatie an object using an array of Vectors as key-points and also draws this object
/// </summary>
[AddComponentMenu("")]
public class VectorArrayInterpolation : MonoBehaviour {
	
	/// <summary>
	/// Defines the source to use for animation
	/// </summary>
	public Vector3[] vectorData;
	
	/// <summary>
	/// the resolution of the line to draw
	/// </summary>
	public float lineResolution;
	
	/// <summary>
	/// the gameObject which should be animated
	/// </summary>
	public Transform animatedObject;
	private float parameter;
	
	/// <summary>
	/// This is driven by realtimeSinceStartup, so the motion ignores Time.timeScale and keeps
	/// running during a pause.
	/// </summary>
	void Update () 
	{
		// calculates the param value in a pingpong manner ( 0 - 1 - 0 - 1 - ... )
		this.parameter = Mathf.PingPong(Time.realtimeSinceStartup, 1);
		// calculates the segment which corresponds to the current key-point
		int segment= Mathf.FloorToInt((this.vectorData.Length-1) * parameter);
		// segmentSpan is the parameter span of one segment. With 5 points it is 0.25, so parameter
		// 0.6 gives segment 2 and convertedParam (0.6 - 0.5) / 0.25 = 0.4.
		float segmentSpan = 1f / (this.vectorData.Length-1);
		// because the interpolator uses values between 0 and 1 to interpolate between two Vectors
		// we need to convert the calculated param value
		float convertedParam = (parameter-(segment*segmentSpan))/segmentSpan;
		// initialize an interpolator of the type Hermite Interpolator
		SplineInterpolator intp = new HermiteInterpolator();
		// set animatedObjects position to the interpolated value
		this.animatedObject.transform.position = intp.InterpolateVector(convertedParam, segment, false, this.vectorData, 0);
	}
	
	void OnDrawGizmos()
	{
		SplineInterpolator intp = new HermiteInterpolator();
		// Each segment is drawn in steps of 1 / lineResolution. A resolution of 10 draws lines
		// from 0 toward 1 in steps of 0.1.
		float step = 1f / lineResolution;
		// go through each segment
		for(int i=0; i< this.vectorData.Length; i ++)
		{
			
			for(float j = 0; j<= 1-step; j+=step)
			{
				// interpolate two points and store them in vectors
				// to draw the line we need the start and the end point of an segment
				Vector3 start= intp.InterpolateVector(j, i, false, this.vectorData, 0);
				Vector3 end= intp.InterpolateVector(j+step, i, false,this.vectorData, 0);
				Gizmos.DrawLine(start, end);
			}
		}
	}
}
