using UnityEngine;
using Xunit;

// Missions, achievements and tutorials, as the player meets them from the menu.
public class MissionsTests
{
	// The scene on a save whose slots hold "Ride 5000 m in all" (4950 m done), "Collect 30 gems in one
	// run" and "Buy something in the store", the tutorial done.
	static void LoadWithMissions()
	{
		PlayerPrefs.SetInt("ModuleTutorialCompleted", 1);
		PlayerPrefs.SetInt("IssuedMissions", 3);
		PlayerPrefs.SetInt("Mission0", 3);
		PlayerPrefs.SetFloat("MissionProgress0", 4950);
		PlayerPrefs.SetInt("Mission1", 0);
		PlayerPrefs.SetInt("Mission2", 2);
		Play.Load(1);
		Host.Step(30);
	}

	static UISprite Toast
	{
		get { return GameObject.Find("CompletedIcon").GetComponent<UISprite>(); }
	}

	// J5: a saved mission completes during the run (toast, done mark in the pause panel); at game over its
	// success panel shows, its reward is cashed and the slot gets a new mission, all kept after a restart.
	[Fact]
	public void MissionCompletesInPlayAndIsCashedAndReplaced()
	{
		Play.Reset();
		LoadWithMissions();
		Assert.Equal("Ride 5000 m in all", Play.Text("MissionMenu/Mission0"));
		Assert.Equal("200", Play.Text("MissionMenu/Reward0"));
		Play.Run();
		Assert.True(Play.Until(() => Toast.alpha > 0, 600));
		Assert.Equal("Traveller", Toast.spriteName);
		Program.Command("press PauseButton");
		Assert.Equal("Ride 5000 m in all", Play.Text("PauseMission0"));
		Assert.NotNull(GameObject.Find("PauseDone0"));
		Assert.Null(GameObject.Find("PauseDone1"));
		Program.Command("press ResumeButton");

		Assert.True(Play.Until(() => GameObject.Find("MissionSuccessPanel") != null && !GUIManager.instance.isFrozen, 3000));
		Assert.Equal("Ride 5000 m in all", Play.Text("CompletedDescription"));
		Assert.Equal("+200", Play.Text("CompletedReward"));
		Assert.Equal(GameManager.instance.GetScore() + 200, SaveManager.instance.Gems);
		Program.Command("press MissionsDoneButton");
		Assert.True(Play.Until(() => GameObject.Find("MissionSuccessPanel") == null && !GUIManager.instance.isFrozen, 600));
		string next = Play.Text("MissionMenu/Mission0");
		Assert.NotEqual("Ride 5000 m in all", next);
		Assert.NotEqual("", next);
		Program.Command("press MissionsDoneButton");
		Assert.True(Play.Until(() => GameObject.Find("MissionPanel") == null, 600));

		int gems = SaveManager.instance.Gems;
		Play.Restart();
		Assert.Equal(next, Play.Text("MissionMenu/Mission0"));
		Assert.Equal(gems.ToString(), Play.Text("TotalGems"));
	}

	// J5: on a fresh start, with no mission yet, the greyed clipboard takes no press.
	[Fact]
	public void GreyedClipboardOpensNothing()
	{
		Play.Reset();
		Play.Load(1);
		Host.Step(30);
		Program.Command("press MissionMenu");
		Host.Step(60);
		Assert.Null(GameObject.Find("MissionPanel"));
		Assert.Equal("MenuPanel", GUIManager.instance.CurrentPanel);
	}

	// J5: the clipboard opens the missions view on its press only, so lifting the finger after Next
	// (Return) has closed it does not open it again.
	[Fact]
	public void ClipboardOpensTheMissionsViewOnPressOnly()
	{
		Play.Reset();
		LoadWithMissions();
		UICamera.Press(GameObject.Find("MissionMenu"), Vector2.zero);
		Assert.True(Play.Until(() => GameObject.Find("MissionPanel") != null && !GUIManager.instance.isFrozen, 60));
		Program.Command("key Return");
		Assert.True(Play.Until(() => GameObject.Find("MissionPanel") == null, 60));
		UICamera.Release();
		Host.Step(60);
		Assert.Null(GameObject.Find("MissionPanel"));
	}

	// J6: the last cart look a run adds completes "Ride every cart look" at the start of the run; the
	// settings list checks it, and after a restart it is loaded as done and never announced again.
	[Fact]
	public void AchievementUnlocksOnceAndStaysCheckedAfterRestart()
	{
		Play.Reset();
		PlayerPrefs.SetInt("ModuleTutorialCompleted", 1);
		for (int look = 0; look < 21; look++)
		{
			// Bashful's first look (15) is the one the run adds.
			PlayerPrefs.SetInt("Achievement13Ortho" + look, look == 15 ? 0 : 1);
		}
		Play.Load(1);
		Host.Step(30);
		Assert.False(MissionHandler.Instance.achievements[13].isCompleted);
		Play.Run();
		Assert.True(Play.Until(() => Toast.alpha > 0, 60));
		Assert.Equal("AllLooks", Toast.spriteName);
		Assert.Equal("Achievement Unlocked!", Play.Text("CompletedText"));
		Assert.True(Play.Until(() => GameManager.instance.CurrentState == GameManager.GameState.Menu && !GUIManager.instance.isFrozen, 3000));
		Assert.True(MissionHandler.Instance.achievements[13].isCompleted);

		Play.Restart();
		Assert.True(MissionHandler.Instance.achievements[13].isCompleted);
		Program.Command("press SettingsButton");
		Transform list = GameObject.Find("Achievements").transform;
		Assert.True(list.GetChild(13).Find("Checked").GetComponent<UISprite>().enabled);
		Assert.False(list.GetChild(12).Find("Checked").GetComponent<UISprite>().enabled);
		Assert.Equal("Ride every cart look", list.GetChild(13).GetComponentInChildren<UILabel>().text);
		Assert.Equal(0f, Toast.alpha);
		Assert.Equal("", Play.Text("CompletedText"));
		Program.Command("press CloseButton");
		Play.Run();
		Host.Step(60);
		Assert.Equal(0f, Toast.alpha);
	}

	// J18: the first run stops at the tutorial trigger with its hint until a tap, which jumps the gap;
	// the flag is saved and the next run goes without it, until the settings restore the tutorials (the
	// special's tutorial, which would stop a run that lasts until the meter is full, is done).
	[Fact]
	public void TutorialStopsTheFirstRunOnlyUntilRestored()
	{
		Play.Reset();
		PlayerPrefs.SetInt("SpecialTutorialCompleted", 1);
		Play.Load(1);
		Host.Step(30);
		Play.Run();
		Assert.True(Play.Until(() => GameObject.Find("TutorialPanel") != null, 1200));
		Host.Step(30);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Tap to jump!", Play.Text("TutorialPanel/Hint"));
		Program.Command("tap right");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Play.Until(() => SaveManager.instance.HasValue("ModuleTutorialCompleted"), 600));
		Assert.True(GameManager.instance.Playing);
		Assert.True(Play.Until(() => GameManager.instance.CurrentState == GameManager.GameState.Menu && !GUIManager.instance.isFrozen, 3000));

		// Without the tutorial's stop the run goes on to its end.
		Play.Run();
		Assert.True(Play.Until(() => GameManager.instance.CurrentState == GameManager.GameState.Menu && !GUIManager.instance.isFrozen, 3000));

		Program.Command("press SettingsButton");
		Assert.Equal("Reset Tutorials", Play.Text("RestoreTutorialsButton/Label"));
		Program.Command("press RestoreTutorialsButton");
		Assert.Equal("Hide Tutorials", Play.Text("RestoreTutorialsButton/Label"));
		Program.Command("press CloseButton");
		Play.Run();
		Assert.True(Play.Until(() => GameObject.Find("TutorialPanel") != null, 1200));
	}

	// Progress counts only for a mission in a slot; CompareProgress completes once the stored progress plus
	// the compared value reaches the goal, and then keeps the compared value.
	[Fact]
	public void ProgressCountsOnlyInASlotAndComparesOnTopOfTheStoredProgress()
	{
		Play.Reset();
		LoadWithMissions();
		MissionHandler handler = MissionHandler.Instance;
		MissionHandler.Mission[] missions = handler.Missions;
		handler.AddProgress(1, 1);
		handler.CompareProgress(6, 5000);
		handler.AddProgress(0, 5);
		Assert.Equal(0f, missions[1].CurrentProgress);
		Assert.False(missions[6].isCompleted);
		Assert.Equal(5f, missions[0].CurrentProgress);

		handler.CompareProgress(3, 40);
		Assert.False(missions[3].isCompleted);
		Assert.Equal(4950f, missions[3].CurrentProgress);
		handler.CompareProgress(3, 60);
		Assert.True(missions[3].isCompleted);
		Assert.Equal(60f, missions[3].CurrentProgress);
	}

	// Orthogonal progress completes only when every unit is set, and is announced; progress loaded with
	// ignoreIfCompleted (as the saved achievements are) completes silently.
	[Fact]
	public void OrthogonalProgressNeedsEveryUnitAndLoadingIsSilent()
	{
		Play.Reset();
		LoadWithMissions();
		MissionHandler handler = MissionHandler.Instance;
		handler.achievements[14].SetOrthogonalProgress(new bool[] { true, true, true, true, true }, true);
		handler.achievements[0].SetProgress(40, true);
		Host.Step(10);
		Assert.True(handler.achievements[14].isCompleted);
		Assert.True(handler.achievements[0].isCompleted);
		Assert.Equal(0f, Toast.alpha);

		for (int dwarf = 0; dwarf < 6; dwarf++)
		{
			handler.AddOrthogonalProgressA(12, dwarf);
		}
		handler.AddOrthogonalProgressA(12, 5);
		Host.Step(10);
		Assert.False(handler.achievements[12].isCompleted);
		Assert.Equal(0f, Toast.alpha);
		handler.AddOrthogonalProgressA(12, 6);
		Host.Step(10);
		Assert.True(handler.achievements[12].isCompleted);
		Assert.Equal("AllSpecials", Toast.spriteName);
		Assert.True(Toast.alpha > 0);
	}
}
