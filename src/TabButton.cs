/*
 * On press, logs a navigation event when the panel is set and differs from the last tracked
 * location, asks GUIManager to open the panel, and freezes the GUI. After outTime, the shared
 * static highlight moves to this button, and when showDwarfTab is set the current cart scroll is
 * shown, falling back to standardDwarfScroll. After outTime plus inTime, the GUI is unfrozen.
 */
using UnityEngine;

public class TabButton : MonoBehaviour {

	public string panel;
	[SerializeField]UISprite activeSprite;
	/// <summary>
	/// Static, so all tab buttons share one highlighted sprite and only the most recent stays
	/// active.
	/// </summary>
	public static UISprite currentActiveSprite;
	public bool standardButton;
	public bool showMissionsAfter;
	public bool showDwarfTab;
	public float inTime;
	public float outTime;
	public CartIAPSelector standardDwarfScroll;
	GUIManager guiManager;
	
	#region Methods

	void Start(){
		guiManager = GUIManager.instance;
		if(activeSprite)
			activeSprite.gameObject.SetActive(false);
	}

	public void OnPress(bool isDown)
	{
		if (!isDown)
			return;

		if (FlurryHandler.lastLocation != panel && panel != string.Empty)
		{
			if (showDwarfTab) 
				FlurryHandler.TrackNavigationEvent(name, panel + "-" + standardDwarfScroll.name);
			else 
				FlurryHandler.TrackNavigationEvent(name, panel);
		}
		guiManager.OpenTab(panel, inTime, outTime, false);
		guiManager.Freeze(true);
		Delayer.DelaySeconds(outTime, 
			delegate { 
				if(currentActiveSprite) currentActiveSprite.gameObject.SetActive(false);
				if(activeSprite){
					activeSprite.gameObject.SetActive(true);
					currentActiveSprite = activeSprite;
				}
				if(showDwarfTab)
				{
					if(CartTabButton.currentScroll == null)
						CartTabButton.currentScroll = standardDwarfScroll;
					CartTabButton.currentScroll.Show();
					CartTabButton.currentScroll.SetBackgroundColor();
				}
			});
		Delayer.DelaySeconds(outTime + inTime, 
			delegate {
				guiManager.Freeze(false);
			});
		
		if(showMissionsAfter)
			GUIManager.instance.BringInMissionsWithNextPanel();

	}

	#endregion
}
