using UnityEngine;

public class Rotate : MonoBehaviour {
	public Vector3 axis;
	public float speed;

	float lastRealTime;
	// Update is called once per frame
	void LateUpdate () {
		// Uses real time so the rotation keeps running while timeScale is zero. The first frame
		// measures from zero, which gives a one-time jump.
		transform.RotateAround(transform.position,axis,speed*(Time.realtimeSinceStartup-lastRealTime));
		lastRealTime = Time.realtimeSinceStartup;
	}
}
