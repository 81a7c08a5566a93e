using UnityEngine;

public class RestoreIAPsButton : MonoBehaviour
{
	public GameObject wheel;
	public IAPSelector packageScrollview;
	
	bool looking;
	
	// Don't show a messagebox telling the player that us purchases were restored if none were attempted to be restored.
	public static bool anyPurchasesRestored = false;
	
	void Awake()
	{
		// Every instance is deactivated in its first Awake and stays off until something activates
		// it.
		gameObject.SetActive(false);
	}
	
	void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}
	}
	
	void Finished()
	{
		GUIManager.instance.Freeze(false);
		wheel.SetActive(false);

		// The result message appears half a second after the wheel is hidden.
		Delayer.DelaySeconds(0.5f, delegate
		{
			if(anyPurchasesRestored)
			{
				GUIManager.instance.ShowError("Your purchases have been successfully restored.", "OK");
			}
			else
			{
				GUIManager.instance.ShowError("No previous purchases found.", "OK");
			}
			
			// Always reset this when we done restoring to prepare for another call. The static is only used to
			// calculate the correct message/behaviour on completion.
			anyPurchasesRestored = false;
		});
	}
	
	/// <summary>
	/// Unfreezes the GUI and hides the wheel just as Finished does, but shows the error at once.
	/// </summary>
	void Failed(string error)
	{
		GUIManager.instance.Freeze(false);
		wheel.SetActive(false);
		GUIManager.instance.ShowError("Failed to restore purchases: " + error, "OK");
	}
}
