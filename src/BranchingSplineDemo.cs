using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// This class demonstrates the functionality of a BranchingSpline
/// </summary>
[AddComponentMenu("")]
public class BranchingSplineDemo : MonoBehaviour {

	/// <summary>
	/// the branching spline which should be traversed
	/// </summary>
	public BranchingSpline bSpline;
	/// <summary>
	/// The branching spline parameter which respresents the position on the BranchingSpline
	/// </summary>
	public BranchingSplineParameter bParam =  new BranchingSplineParameter();

	/// <summary>
	/// The position is refreshed every frame, even when no arrow is held.
	/// </summary>
	void Update () {
		// when UpArrow is pressed traverse the BranchingSpline towards its end
		if (Input.GetKey(KeyCode.UpArrow)){
			// choosing 'Time.deltaTime*10' as the traveling distance default traveling speed would be 0.1 units per second
			// The time between two frames is usually smaller than 100ms (1/Time.deltaTime > 10fps).
			// to have a noticeable movement the default speed should be increased by the factor 10
			bSpline.Advance(bParam, Time.deltaTime * 10, JunctionController);
		}
		
		// when DownArrow is pressed traverse the BranchingSpline towards its start
		if (Input.GetKey(KeyCode.DownArrow)){
			// A negative distance moves toward the start. Holding both arrows applies both in one
			// frame, so they cancel.
			bSpline.Advance(bParam, -Time.deltaTime*10, JunctionController);
		}
		
		// sets the object position to the correct world position
		transform.position = bSpline.GetPosition(bParam);
	}
	
	/// <summary>
	/// This method is a BranchingController example. When the BranchingSpline reaches a junction this method determines which branching path to choose
	/// </summary>
	/// <param name="currentParameter">the current BranchingSplineParameter</param>
	/// <param name="possiblePaths">the paths to decide from</param>
	/// <returns>A randomly chosen path</returns>
	BranchingSplinePath JunctionController(BranchingSplineParameter currentParameter, List<BranchingSplinePath> possiblePaths){
		// Picks a path by scaling Random.value. With 3 paths, a value of 0.5 gives index 1.
		// A value of exactly 1 takes the last path.
		int choosenPathIndex = Mathf.Min((int)(Random.value*possiblePaths.Count), possiblePaths.Count - 1);
		return possiblePaths[choosenPathIndex];
	}
}
