using UnityEngine;

public class DebugButton : MonoBehaviour {
	private UILabel label;
	public GameObject debugPanel;

	/// <summary>
	/// Only picks the first label text; the actual state lives in DebugOutput.showDebug.
	/// </summary>
	private bool showDebug = true;

	// Use this for initialization
	void Awake () {
		label = GetComponentInChildren<UILabel>();
		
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

        // The panel is set from the flag before it flips, so it shows when the flag turns false.
        debugPanel.SetActive(DebugOutput.showDebug);
        DebugOutput.showDebug = !DebugOutput.showDebug;

		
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
