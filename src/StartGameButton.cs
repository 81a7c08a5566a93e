/*
 * Starts a run from the menu, on press or on Space or Return when no dialog, freeze, open tab,
 * non-menu state or unwatched missions block it. The routine runs on the GUI manager: it waits for
 * the dwarf selector to settle and refuses a locked dwarf with a shop prompt. It then plays an
 * unseen intro video and shows missions when due. Finally it tweens the menu out, unloads menu
 * art, loads a start environment if none is current, spawns modules and starts the game unfrozen.
 */
using UnityEngine;
using System.Collections;

public class StartGameButton : MonoBehaviour
{
	GUIManager guiManager;
	
	/// <summary>
	/// Set in Awake, so it holds the most recently woken button.
	/// </summary>
	public static StartGameButton instance;
	
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		guiManager = GUIManager.instance;
	}

	bool firstRun = true;
	
	public MenuVideoButton video;
	
	public float outTime;
	public float inTime;
	
	public bool fade;
	public void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}
		Debug.Log("StarGame is run");
		Debug.Log("Current panel: " + GUIManager.instance.CurrentTab);
		
		guiManager.StartCoroutine(StartGame());
	}


	void Update()
	{
		// First a cheap test of the key and of the video and freeze; the menu-state conditions
		// below are read only once that passes.
		bool doStartGame = false;
		if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
		{
			if(!video.watchingVideo && !guiManager.isFrozen)
			{
				doStartGame = true;
			}
		}
		
		
		if(!doStartGame)
		{
			return;
		}
		
		bool showingDialog = GUIManager.instance.showingDialog;
		bool frozen = GUIManager.instance.isFrozen;
		string currentTab = GUIManager.instance.CurrentTab;
		GameManager.GameState currentState = GameManager.instance.CurrentState;
		bool missionsDone = MissionHandler.Instance.isDoneWatchingMissions;
		
		if(showingDialog ||
		frozen ||
		!string.IsNullOrEmpty(currentTab) ||
		currentState != GameManager.GameState.Menu ||
		!missionsDone)
		{
			return;
		}
		
		if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
		{
			if(!video.watchingVideo && !frozen)
			{
				OnPress(true);
			}
		}
	}

	IEnumerator StartGame()
	{
		// Only buttons are frozen while the selector settles; after that, the whole GUI.
		guiManager.FreezeOnlyButtons();
		yield return CartManager.instance.dwarfSelector.CalmDown();
		
		guiManager.Freeze(true);
		int selectedDwarf = CartManager.instance.dwarfSelector.GetSelectedIndex();
		
		// The unlocked count covers indices from 0, so with 2 unlocked, index 2 and above are
		// refused.
		if(CartManager.instance.DwarfsUnlocked <= selectedDwarf)
		{
			string message = string.Empty;

			// Indices 1 to 6 each have a message; any other locked index leaves it empty.
			switch(selectedDwarf)
			{
				case 1:
					message = "This character is not available. Check back on June 19! You can also unlock him in the shop!";
					break;
				case 2:
					message = "This character is not available. Check back on June 23! You can also unlock him in the shop!";
					break;
				case 3:
					message = "This character is not available. Check back on June 26! You can also unlock him in the shop!";
					break;
				case 4:
					message = "This character is not available. Check back on June 30! You can also unlock him in the shop!";
					break;
				case 5:
					message = "This character is not available. Check back on July 3! You can also unlock him in the shop!";
					break;
				case 6:
					message = "This character is not available. Check back on July 7! You can also unlock him in the shop!";
					break;
			}
			
			guiManager.ShowShopPrompt(message);
			
			yield break;
		}
		
		if(!SaveManager.instance.HasSeenDwarfIntro(selectedDwarf))
		{
			video.OnPress(true);
			// Yields one frame before polling the watching flag, then waits until the video ends.
			yield return 0;
			while(video.watchingVideo)
			{
				yield return 0;
			}
		}

		// Missions are shown when one is to be replaced or has not been seen recently; the tracked
		// panel name depends on whether one was completed.
		if(MissionHandler.Instance.MissionToReplace || (!MissionHandler.Instance.PlayerHasSeenMissionsRecently))
		{
			if (MissionHandler.Instance.MissionWasCompleted)
			{
				FlurryHandler.TrackNavigationEvent(gameObject.name, "MissionSuccessPanel");
			}
			else
			{
				FlurryHandler.TrackNavigationEvent(gameObject.name, "MissionPanel");
			}
			
			yield return MissionHandler.Instance.EvaluateMissions(true);

			// Leaving the mission screen this way ends the routine without starting a game.
			if(MissionHandler.Instance.isDoneWatchingMissionsEscape)
			{
				yield break;
			}
			FlurryHandler.TrackNavigationEvent("Mission Next Button", "IngamePanel");
			GUIManager.instance.Freeze(true);
		}
		else
		{
			FlurryHandler.TrackNavigationEvent(gameObject.name, "IngamePanel");
		}
		
		// Each transition tween under the menu buttons is tweened with false over 0.3 s.
		foreach(TransitionTween t in GUIManager.instance.MenuButtons.GetComponentsInChildren<TransitionTween>())
		{
			t.Tween(false, .3f);
		}

		yield return CartManager.instance.dwarfSelector.CalmDown();
		
		SoundManager.PlayDialog("Selected", CartManager.instance.SelectedCart, true);
		
		guiManager.PlayStartAnimation();
		SoundManager.PlaySoundEvent("SFX/General/StartGame");
		
		yield return new WaitForSeconds(0.5f);
		// The panel goes out 0.5 s into the start animation, and the routine waits outTime for it.
		guiManager.BringOutPanel(guiManager.CurrentPanel, outTime, fade);

		yield return new WaitForSeconds(outTime);

		float startTime = Time.time;

		yield return AssetManager.instance.UnloadMenuArt();

		// A start environment is loaded only when none is current, chosen by the module manager's
		// start index.
		if(AssetManager.instance.CurrentEnvironment == null)
		{
			yield return AssetManager.instance.LoadEnvironmentAsync(AssetManager.instance.sceneNames[ModuleManager.Instance.startEnvironmentIndex]);
		}


		// Module spawning gets what is left of a 5 s budget, e.g. 3.5 s if unloading and loading
		// took 1.5 s.
		float timeLeft = 5f - (Time.time - startTime);
		yield return ModuleManager.Instance.MassInstantiateModules(timeLeft);

		guiManager.Freeze(false);
		
		GameManager.instance.DoStartGame();
	}
}
