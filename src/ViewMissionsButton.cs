/*
 * Opens the mission panel on press, waits until MissionHandler reports that watching is done, then
 * closes the panel, with GUI input frozen during each panel move.
 */
using UnityEngine;
using System.Collections;

public class ViewMissionsButton : MonoBehaviour {
	/// <summary>
	/// How long does it take to move camera to these views
	/// </summary>
	public float inTime = 0.2f;
	public float outTime = 0.2f;

	public void OnPress( bool isDown ) {
		// Only the press-down edge starts the coroutine, so a release does nothing.
		if(!isDown) return;
		StartCoroutine(ViewMissions());
    }

	IEnumerator ViewMissions() {
		MissionHandler.Instance.isDoneWatchingMissions = false;
		
		GUIManager.instance.Freeze(true);
		
		FlurryHandler.TrackNavigationEvent(gameObject.name, "MissionPanel");
		
		GUIManager.instance.BringInPanel("MissionPanel", inTime, true, false, true);
		
		yield return new WaitForSeconds(inTime);
		GUIManager.instance.Freeze(false);
		
		// Checked once per frame, so the coroutine only goes on once isDoneWatchingMissions
		// becomes true.
		while(!MissionHandler.Instance.isDoneWatchingMissions)
			yield return 0;
		
		GUIManager.instance.Freeze(true);
		
		FlurryHandler.TrackNavigationEvent(gameObject.name, "MenuPanel");
		
		GUIManager.instance.BringOutPanel("MissionPanel", outTime, false);
		
		yield return new WaitForSeconds(outTime);
		
		GUIManager.instance.Freeze(false);
	}
}
