using UnityEngine;

/// <summary>
/// Component with empty Start and Update methods.
/// </summary>
public class ReallyDummy : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void Update () {
	}
}
