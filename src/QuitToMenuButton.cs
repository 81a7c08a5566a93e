/*
 * On press-down, runs a quit routine on the GUI manager. The routine freezes input, slides the
 * current panel out, abandons the game and loads menu art. It then spawns modules within a time
 * budget and brings in the menu panel before unfreezing.
 */
using UnityEngine;
using System.Collections;

public class QuitToMenuButton : MonoBehaviour
{
	GUIManager guiManager;
	
	void Start()
	{
		guiManager = GUIManager.instance;
	}
	void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}
		
		guiManager.StartCoroutine(QuitRoutine());
	}
	
	IEnumerator QuitRoutine()
	{
		guiManager.Freeze(true);

		guiManager.BringOutPanel(guiManager.CurrentPanel, 0.3f, true);

		float timer = 0;
		while(timer < 1)
		{
			// RealTime keeps this 0.3 s wait going even while the time scale is 0, as it is when
			// paused.
			timer += RealTime.deltaTime / 0.3f;
			yield return 0;
		}
		
		float startTime = Time.time;
		Time.timeScale = 1;
		yield return GameManager.instance.AbandonGame();
		yield return AssetManager.instance.LoadMenuArt(false);
		
		guiManager.BringInMissionsWithNextPanel();

		// Module spawning gets what is left of a 3 s budget, e.g. 1.8 s if abandoning and loading
		// took 1.2 s.
		float timeLeft = 3f - (Time.time - startTime);
		yield return ModuleManager.Instance.MassInstantiateModules(timeLeft);
		FlurryHandler.TrackNavigationEvent(gameObject.name, "MenuPanel");
		guiManager.BringInPanel("MenuPanel", .3f, false, true);
		
		yield return new WaitForSeconds(.3f);
		
		guiManager.Freeze(false);
	}
}
