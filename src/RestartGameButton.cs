/*
 * On press-down, runs a restart routine on the GUI manager. It freezes input, slides out the
 * current panel over 0.3 s of real time, abandons the game, spawns modules and starts a new game.
 */
using UnityEngine;
using System.Collections;

public class RestartGameButton : MonoBehaviour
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
		
		guiManager.StartCoroutine(RestartRoutine());
	}
	
	IEnumerator RestartRoutine()
	{
		FlurryHandler.TrackNavigationEvent("Restart button", "IngamePanel");
		guiManager.Freeze(true);
		
		guiManager.BringOutPanel(guiManager.CurrentPanel, .3f, true);

		float timer = 0;
		while(timer < 1)
		{
			timer += RealTime.deltaTime / .3f;
			yield return 0;
		}
		
		// Pausing sets the time scale to 0, so it is reset before the new run.
		Time.timeScale = 1;
		
		float startTime = Time.time;
		yield return GameManager.instance.AbandonGame();
		// Modules get what is left of a 2 s budget after abandoning.
		float timeLeft = 2 - (Time.time - startTime);
		yield return ModuleManager.Instance.MassInstantiateModules(timeLeft);
		
		GameManager.instance.DoStartGame(true);
	}
}
