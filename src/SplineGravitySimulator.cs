using UnityEngine;
/// <summary>
/// This is an example class in which it is demonstrated how to use splines to calculate alternate forces
/// </summary>
[AddComponentMenu ("SuperSplines/Animation/Gravity Animator")]
public class SplineGravitySimulator : MonoBehaviour {
	
	/// <summary>
	/// The spline to use for force calculation
	/// </summary>
	public Spline spline;
	/// <summary>
	/// The gravity / attraction constant. Positive values create gravity while negative values create a repulsion.
	/// </summary>
	public float gravityConstant =9.81f;
	/// <summary>
	/// Amount of iterations used to calculate the closest point on the spline
	/// </summary>
	public int iterations = 5;
	
	/// <summary>
	/// Start runs before the first FixedUpdate, so built-in gravity is off before any custom force
	/// is applied.
	/// </summary>
	void Start(){
		// disables unity gravity calculation because we are going to calculate it outselves
		this.GetComponent<Rigidbody>().useGravity = false;
	}
	
	/// <summary>
	/// To get consistent forces it is recommended to calculate forces in FixedUpdate
	/// </summary>
	void FixedUpdate () {
		// If the Rigidbody or the spline is missing, no force is applied. For example, at distance
		// 2 with constant 9.81 and mass 1, dir times 2^-3 has length 0.25, giving a pull of about
		// 2.45 toward the spline.
		if(this.GetComponent<Rigidbody>() == null || this.spline == null){
			return;
		}
		
		// calculates the closest point on the spline
		Vector3 closestPointOnSpline = spline.GetPositionOnSpline(spline.GetClosestPointParam(this.GetComponent<Rigidbody>().position, iterations));
		// gets the direction from the closest point on the spline and our object
		Vector3 dir = closestPointOnSpline - this.GetComponent<Rigidbody>().position;
	
		// calculate the final force vector using the reciproke law:
		// F = gravityConstant * mass (of the attracted object) * 1 / (|direction| ^ 2) * normalizedDirection 
		// normalization of the direction is included because it gets multiplied with the |direction|^2 term
		// Optimisation: avoid calculating square root twice and avoid squaring because 1/x^2 = x^(-2)
		Vector3 force = dir * Mathf.Pow(dir.magnitude,-3) * this.gravityConstant * this.GetComponent<Rigidbody>().mass;
		
		// applies the calculated force to our object
		this.GetComponent<Rigidbody>().AddForce(force);
	}
}
