using UnityEngine;

/// <summary>
/// This class managing the node creation and destruction and also the movement of the node creator
/// </summary>
[AddComponentMenu("")]
public class NodeCreator : MonoBehaviour {
	
	/// <summary>
	/// the spline to alter
	/// </summary>
	public Spline spline;
	
	/// <summary>
	/// the corresponding spline mesh for demonstrational purposes
	/// </summary>
	public SplineMesh splineMesh;
	
	/// <summary>
	/// Each node added here adds 3 to segmentCount and each removal takes 3 away, keeping mesh
	/// detail in step with node count.
	/// </summary>
	void Update () {
		
		Move();
		// Node generation is triggered when pressing space
		if (Input.GetKeyDown(KeyCode.Space)) {
			// instanciates a new node
			GameObject newNode = spline.AddSplineNode(); 
			//set it to the same position as the node creator
			newNode.transform.position = this.transform.position;				
			//changes segmentCount of the corresponding spline mesh accordingly
			splineMesh.segmentCount += 3;				
		}
		
		// Node deletion is triggered when pressing the X key
		if(Input.GetKeyDown(KeyCode.X)){
			// gets the Array of splineNodes
			SplineNode[] nodes = spline.SplineNodes;
			// if there are no nodes return
			if(nodes.Length<1){
				// With no nodes, segmentCount is left untouched. Move and node creation have
				// already run this frame.
				return;
			}
			// gets the first node out of the Array
			SplineNode toDelete = nodes[0];
			// deletes the node
			spline.RemoveSplineNode(toDelete);
			//changes segmentCount of the corresponding spline mesh accordingly			
			splineMesh.segmentCount -= 3;
		}
	}
	
	/// <summary>
	/// This Method controls the movement of the nodeCreator object using the WASD keys
	/// </summary>
	void Move(){
		// moving with WASD keys
		if (Input.GetKey(KeyCode.W)) {
			// Each key moves 4 units per second, and held keys add together. W plus D moves
			// diagonally at about 5.66 units per second.
			transform.position += Vector3.forward*Time.deltaTime*4;				
		}
		if (Input.GetKey(KeyCode.S)) {
			transform.position += Vector3.back*Time.deltaTime*4;				
		}
		if (Input.GetKey(KeyCode.A)) {
			transform.position += Vector3.left*Time.deltaTime*4;				
		}
		if (Input.GetKey(KeyCode.D)) {
			transform.position += Vector3.right*Time.deltaTime*4;				
		}	
	}
}
