/*
 * A component holding a private fullscreen flag that starts false.
 */
using UnityEngine;

public class MacFullScreenManager : MonoBehaviour {
	private bool shouldBeFullscreen = false;
	void Start () {
	}
}
