/*
 * Toggle button that flips DebugOutput.showDebug, shows or hides the debug panel to match, and
 * sets its own label text.
 */
using UnityEngine;

public class DebugButton : MonoBehaviour {
	private UILabel label;
	public GameObject debugPanel;

	private bool showDebug = true;

	// Use this for initialization
	void Awake () {
		label = GetComponentInChildren<UILabel>();
		
		// The first label comes from this local flag rather than DebugOutput.showDebug; both start
		// true.
		if(showDebug)
		{
			label.text = "Hide Debug";
		}
		else
		{
			label.text = "Show Debug";
		}
	}
	
	
	void OnPress(bool isDown)
	{
		if(!isDown) return;

        DebugOutput.showDebug = !DebugOutput.showDebug;
        debugPanel.SetActive(DebugOutput.showDebug);

		
		if(DebugOutput.showDebug)
		{
			label.text = "Hide Debug";
        }
		else
		{
			label.text = "Show Debug";
        }
	}
}
