using System;
using Fabric;
using UnityEngine;
using Xunit;

// The menu side: the dwarf carousel and tabs, dialogs and the age gate, settings, pause and quit, links
// and sound, as the program plays them.
public class MenuTests
{
	// The game scene with its menu in.
	static GUIManager Menu()
	{
		Play.Reset();
		Play.Load(1);
		Host.Step(30);
		return GUIManager.instance;
	}

	// A run started from the menu, past the missions screen.
	static void Run()
	{
		Program.Command("press StartGameButton");
		Assert.True(Play.Until(() => GameObject.Find("MissionPanel") != null && !GUIManager.instance.isFrozen, 300));
		Program.Command("press MissionsDoneButton");
		Assert.True(Play.Until(() => PlayerController.Instance.IsPlaying() && !GUIManager.instance.isFrozen, 600));
	}

	// The modules shared by every environment that are placed on the track.
	static Module[] Shared()
	{
		return Array.FindAll(UnityEngine.Object.FindObjectsOfType<Module>(), m => m.name.EndsWith("_Any") && m.IsActive());
	}

	// Until the carousel rests on the named dwarf and takes drags again.
	static bool Selected(string dwarf)
	{
		return Play.Until(() => Play.Text("DwarfName") == dwarf && CartManager.instance.dwarfSelector.IsStuck && CartManager.instance.dwarfSelector.GetComponent<Collider>().enabled, 600);
	}

	// The age gate's wheels turned to a date (each entry is 45 high; the first is the placeholder).
	static void Birthday(DateTime date)
	{
		Program.Command("drag Year 0 " + 45 * (DateTime.Today.Year - date.Year + 1));
		Program.Command("drag Month 0 " + 45 * date.Month);
		Program.Command("drag Day 0 " + 45 * date.Day);
	}

	// The dialog once faded in, with the buttons it offers.
	static string Dialog(GUIManager gui)
	{
		Assert.True(Play.Until(() => gui.dialogWindow.alpha == 1, 120));
		return gui.dialogText.text + " [" + (gui.dialogYesButton.isEnabled ? " Yes" : "") + (gui.dialogCancelButton.isEnabled ? " Cancel" : "")
			+ (gui.dialogOkButton.isEnabled ? " OK" : "") + (gui.dialogShopButton.isEnabled ? " Shop" : "") + " ]";
	}

	static void Answer(GUIManager gui, string button)
	{
		Program.Command("press " + button);
		Assert.True(Play.Until(() => !gui.showingDialog, 60));
	}

	// J3: the arrow key, a drag and a tap turn the carousel, its label names the dwarf, and the run
	// rides that dwarf's cart (the carousel takes drags again after the arrow's slow select).
	[Fact]
	public void CarouselChoosesTheDwarfThatRides()
	{
		Menu();
		Program.Command("key RightArrow");
		Assert.True(Selected("Doc"));
		Program.Command("drag DwarfSelector -300 0");
		Assert.True(Play.Until(() => Play.Text("DwarfName") != "Doc" && CartManager.instance.dwarfSelector.IsStuck, 600));
		Program.Command("press CartSneezy(Clone)");
		Assert.True(Selected("Sneezy"));
		Run();
		Assert.Equal("Sneezy", PlayerController.Instance.ActiveCart.niceName);
	}

	// J3: a tab button opens its panel beside the menu; in the store's carts tab a dwarf's tab
	// switches the looks list to that dwarf's.
	[Fact]
	public void TabsOpenTheirPanelAndDwarfTabsSwitchTheLooks()
	{
		GUIManager gui = Menu();
		Program.Command("press SettingsButton");
		Host.Step(30);
		Assert.Equal("SettingsPanel", gui.CurrentTab);
		Assert.True(gui.GetPanel("SettingsPanel").activeSelf);
		Program.Command("press CloseButton");
		Program.Command("press LabButton");
		Host.Step(30);
		Program.Command("press CartsButton");
		Host.Step(60);
		Assert.Equal("BashfulCartSelector", CartTabButton.currentScroll.name);
		Program.Command("press DocTabButton");
		Host.Step(60);
		Assert.Equal("DocCartSelector", CartTabButton.currentScroll.name);
		Assert.True(CartTabButton.currentScroll.GetComponent<Collider>().enabled);
		Assert.False(GameObject.Find("BashfulCartSelector").GetComponent<Collider>().enabled);
	}

	// J7: each kind of dialog shows its text and buttons, and the answer reaches the caller: a locked
	// dwarf's shop prompt, the quit warning cancelled (the program goes on), an error.
	[Fact]
	public void DialogsShowTheirButtonsAndTheAnswerReachesTheCaller()
	{
		GUIManager gui = Menu();
		CartManager.instance.DwarfsUnlocked = 1;
		Program.Command("key RightArrow");
		Assert.True(Selected("???"));
		Program.Command("press StartGameButton");
		Assert.Equal("This character is not available. Check back on June 19! You can also unlock him in the shop! [ Yes Shop ]", Dialog(gui));
		Answer(gui, "DialogYes");
		Assert.False(GUIManager.WarningHeeded);
		Program.Command("press QuitButton");
		Assert.Equal("Do you want to quit the game? [ Yes Cancel ]", Dialog(gui));
		Answer(gui, "DialogCancel");
		Assert.True(GUIManager.WarningHeeded);
		Host.Step(10);
		Assert.False(Host.QuitRequested);
		gui.ShowError("Not enough gems!");
		Assert.Equal("Not enough gems! [ OK ]", Dialog(gui));
		Answer(gui, "DialogOk");
		Assert.Equal(GameManager.GameState.Menu, GameManager.instance.CurrentState);
		Assert.False(gui.isFrozen);
	}

	// J7: the age gate refuses a child, turning its wheels back; the third refusal closes it with the
	// refusal as the answer, so the data stays.
	[Fact]
	public void AgeGateClosesAfterThreeRefusals()
	{
		GUIManager gui = Menu();
		SaveManager.instance.SaveGems(50);
		Program.Command("press SettingsButton");
		Program.Command("press EraseDataButton");
		for (int i = 0; i < 3; i++)
		{
			Assert.True(gui.GetPanel("AgeGatePanel").activeSelf);
			Birthday(DateTime.Today.AddYears(-5));
			Assert.Equal(DateTime.Today.Year - 5, gui.ageGateYear.centeredObject.GetComponent<AgeGateSelectable>().timeValue);
			Program.Command("press AgeGateOk");
			Assert.Equal("YYYY", gui.ageGateYear.centeredObject.GetComponent<UILabel>().text);
		}
		Assert.False(gui.GetPanel("AgeGatePanel").activeSelf);
		Assert.True(GUIManager.WarningHeeded);
		Host.Step(30);
		Assert.False(gui.showingDialog);
		Assert.Equal(50, SaveManager.instance.Gems);
	}

	// The age check at its edge: thirteen today is old enough, thirteen tomorrow is not.
	[Theory]
	[InlineData(0, true)]
	[InlineData(1, false)]
	public void AgeGateLetsThirteenYearOldsThrough(int days, bool through)
	{
		GUIManager gui = Menu();
		gui.ShowAgeGate();
		Host.Step();
		Birthday(DateTime.Today.AddYears(-13).AddDays(days));
		Program.Command("press AgeGateOk");
		Assert.Equal(through, !gui.GetPanel("AgeGatePanel").activeSelf);
	}

	// J8: a sound checkbox mutes its group and saves the setting, which the splash music and the
	// checkbox read at the next start; the shop button switches the music, the test button sounds.
	[Fact]
	public void SoundSettingsAreSavedForTheNextStart()
	{
		Menu();
		Program.Command("press SettingsButton");
		Program.Command("press MusicToggle");
		Assert.True(GameObject.Find("Audio/Music").GetComponent<GroupComponent>().Mute);
		Program.Command("press PlaySoundButton");
		Assert.Equal("SFX/UI/SelectGeneral", EventManager.Instance.Posted[EventManager.Instance.Posted.Count - 1]);
		Program.Command("press CloseButton");
		Program.Command("press LabButton");
		Assert.True(EventManager.Instance.IsPlaying("Music/LabinfoParentsScreen"));
		Assert.False(EventManager.Instance.IsPlaying("Music/MainMenu"));

		string saved = Host.PersistentDataPath;
		Host.Reset();
		Host.PersistentDataPath = saved;
		Program.Register();
		Play.Load(0);
		Host.Step();
		Assert.False(GameObject.Find("SplashAudio").GetComponent<AudioSource>().isPlaying);
		Assert.True(Play.Until(() => GameObject.Find("MusicToggle") != null, 600));
		Assert.True(GameObject.Find("Audio/Music").GetComponent<GroupComponent>().Mute);
		Assert.False(GameObject.Find("Audio/SFX").GetComponent<GroupComponent>().Mute);
	}

	// J8: erasing data asks the age gate, then a warning; an adult who says yes finds the gems and the
	// record gone from the menu and from the save.
	[Fact]
	public void EraseDataAfterTheAgeGateAndTheWarning()
	{
		GUIManager gui = Menu();
		SaveManager.instance.SaveGems(120);
		SaveManager.instance.SaveRecord(345);
		Assert.True(Play.Until(() => Play.Text("TotalGems") == "120" && Play.Text("Record") == "345", 300));
		Program.Command("press SettingsButton");
		Program.Command("press EraseDataButton");
		Birthday(DateTime.Today.AddYears(-30));
		Program.Command("press AgeGateOk");
		Assert.Equal("Are you SURE? [ Yes Cancel ]", Dialog(gui));
		Answer(gui, "DialogYes");
		Assert.True(Play.Until(() => Play.Text("TotalGems") == "0", 300));
		Assert.Equal("No record!", Play.Text("Record"));
		Assert.False(PlayerPrefs.HasKey("Gems"));
	}

	// J8: the debug button shows the debug panel when its label turns to "Hide Debug" and hides it
	// with "Show Debug" (the slip did the reverse); the tutorials button hides the tutorials, then
	// restores them.
	[Fact]
	public void DebugAndTutorialButtonsDoWhatTheirLabelsSay()
	{
		Menu();
		Program.Command("press SettingsButton");
		GameObject debug = GameObject.Find("DebugPanel");
		for (int i = 0; i < 2; i++)
		{
			bool shown = debug.activeSelf;
			Program.Command("press DebugButton");
			Assert.Equal(!shown, debug.activeSelf);
			Assert.Equal(shown ? "Show Debug" : "Hide Debug", Play.Text("DebugButton/Label"));
		}
		Assert.Equal("Hide Tutorials", Play.Text("RestoreTutorialsButton/Label"));
		Program.Command("press RestoreTutorialsButton");
		Assert.Equal("Reset Tutorials", Play.Text("RestoreTutorialsButton/Label"));
		Assert.True(SaveManager.instance.HasValue("ModuleTutorialCompleted"));
		Program.Command("press RestoreTutorialsButton");
		Assert.Equal("Hide Tutorials", Play.Text("RestoreTutorialsButton/Label"));
		Assert.False(SaveManager.instance.HasValue("ModuleTutorialCompleted"));
	}

	// The S debug key brings the shop banner in, and out again (the slip did the reverse).
	[Fact]
	public void SKeyTogglesTheShopBanner()
	{
		GUIManager gui = Menu();
		Program.Command("key S");
		Assert.True(gui.shopBannerPanel.activeSelf);
		Program.Command("key S");
		Assert.True(Play.Until(() => !gui.shopBannerPanel.activeSelf, 120));
	}

	// J9: the pause button (or Escape) stops time and the audio and brings in the pause panel; resume
	// goes on; restart starts a new run; the menu button ends it, takes its modules off the track and
	// brings the menu back.
	[Fact]
	public void PauseResumeRestartAndBackToTheMenu()
	{
		GUIManager gui = Menu();
		Run();
		Host.Step(120);
		Program.Command("press PauseButton");
		Host.Step(30);
		Assert.Equal(0, Time.timeScale);
		Assert.True(EventManager.Instance.IsPaused("Music/Game"));
		Assert.True(EventManager.Instance.IsPaused("SFX/General/Rail"));
		Assert.Equal("PausePanel", gui.CurrentPanel);
		Program.Command("press ResumeButton");
		Host.Step(30);
		Assert.Equal(1, Time.timeScale);
		Assert.True(EventManager.Instance.IsPlaying("Music/Game"));
		Assert.Equal("IngamePanel", gui.CurrentPanel);
		int distance = Play.Number("IngamePanel/Distance");
		Program.Command("key Escape");
		Host.Step(30);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("PausePanel", gui.CurrentPanel);
		Program.Command("press RestartGameButton");
		Assert.True(Play.Until(() => gui.CurrentPanel == "IngamePanel" && !gui.isFrozen, 600));
		Assert.True(PlayerController.Instance.IsPlaying());
		Assert.True(Play.Number("IngamePanel/Distance") < distance);
		Assert.True(EventManager.Instance.IsPlaying("Music/Game"));
		Assert.True(Play.Until(() => Shared().Length > 0, 1200));
		Program.Command("press PauseButton");
		Program.Command("press QuitToMenuButton");
		Assert.True(Play.Until(() => gui.CurrentPanel == "MenuPanel" && !gui.isFrozen, 600));
		Assert.Empty(Shared());
		Assert.Equal(GameManager.GameState.Menu, GameManager.instance.CurrentState);
		Assert.Equal(1, Time.timeScale);
		Assert.True(EventManager.Instance.IsPlaying("Music/MainMenu"));
		Assert.False(PauseButton.paused);
	}

	// J9: Escape in the menu asks, and the program ends on Yes.
	[Fact]
	public void EscapeInTheMenuAsksAndQuitsOnYes()
	{
		GUIManager gui = Menu();
		Program.Command("key Escape");
		Assert.Equal("Do you want to quit the game? [ Yes Cancel ]", Dialog(gui));
		Program.Command("press DialogYes");
		Assert.True(Play.Until(() => Host.QuitRequested, 60));
	}

	// Pausing is ignored outside a run: the pause button's press (as GUIManager.AutoPause sends it) in
	// the menu leaves time running.
	[Fact]
	public void PauseIsIgnoredOutsideARun()
	{
		GUIManager gui = Menu();
		gui.pauseButton.GetComponent<PauseButton>().OnPress(true);
		Host.Step();
		Assert.Equal(1, Time.timeScale);
		Assert.False(PauseButton.paused);
	}

	// A first start's quick play has no missions yet: the pause panel shows its empty slots without an
	// error.
	[Fact]
	public void PauseAfterAFirstQuickPlayShowsNoMissions()
	{
		GUIManager gui = Menu();
		Program.Command("press PlayGameButton");
		Assert.True(Play.Until(() => PlayerController.Instance.IsPlaying() && !gui.isFrozen, 600));
		string output = Play.Printed(() => Program.Command("press PauseButton"));
		Assert.Equal("PausePanel", gui.CurrentPanel);
		Assert.Equal("", Play.Text("PauseMission0"));
		Assert.DoesNotContain("Exception", output);
		Program.Command("press ResumeButton");
		Assert.False(PauseButton.paused);
	}

	// Escape does not ask to quit while a dialog or a listed panel is open.
	[Theory]
	[InlineData("press SettingsButton")]
	[InlineData("press ParentsButton")]
	[InlineData("press StartGameButton")]
	[InlineData("dialog")]
	public void EscapeIsIgnoredWhileADialogOrPanelIsOpen(string open)
	{
		GUIManager gui = Menu();
		if (open == "dialog")
		{
			gui.ShowError("Not enough gems!");
		}
		else
		{
			Program.Command(open);
		}
		Assert.True(Play.Until(() => !gui.isFrozen || gui.showingDialog, 300));
		Host.Step(10);
		Program.Command("key Escape");
		Host.Step(30);
		Assert.NotEqual("Do you want to quit the game?", gui.dialogText.text);
	}

	// J10: the parents' page opens the web site, the newsletter page after a warning, and the referral
	// store's activity on the device; the e-mail capture closes at once with an empty message.
	[Fact]
	public void LinksOpenTheirAddresses()
	{
		GUIManager gui = Menu();
		Program.Command("press ParentsButton");
		string closed = null;
		string output = Play.Printed(() =>
		{
			Program.Command("press WebLinkButton");
			Program.Command("press EmailCaptureButton");
			Assert.EndsWith(" app. OK? [ Yes Cancel ]", Dialog(gui));
			Answer(gui, "DialogYes");
			Host.Step();
			Program.Command("press ReferralStoreButton");
			GIEmailCapture.OpenEmailCapturePopup(message => closed = message);
		});
		Assert.Contains("OpenURL: http://books.example/" + Environment.NewLine, output);
		Assert.Contains("OpenURL: http://books.example/email/default.html", output);
		Assert.Contains("Android: com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)", output);
		Assert.Equal("", closed);
		Host.Step();
		Assert.Null(GameObject.Find("GIEmailCapture"));
	}

	// J24: the menu music; with a run the game music, the chosen dwarf's lines on his own dialog group
	// (a line is not cut by another), the cart's sound switches, and the music source turned down.
	[Fact]
	public void SoundFollowsTheGame()
	{
		Menu();
		AudioSource music = GameObject.Find("Audio/Music").GetComponent<AudioSource>();
		Assert.True(EventManager.Instance.IsPlaying("Music/MainMenu"));
		Assert.Equal(1, music.volume);
		Program.Command("press CartDoc(Clone)");
		Assert.True(Selected("Doc"));
		Run();
		Host.Step();
		Assert.True(EventManager.Instance.IsPlaying("Music/Game"));
		Assert.False(EventManager.Instance.IsPlaying("Music/MainMenu"));
		Assert.Contains("Dialog/Doc/Selected", EventManager.Instance.Posted);
		Assert.True(EventManager.Instance.IsPlaying("Dialog/Doc/Start"));
		Assert.True(GameObject.Find("GamePlayDialog/Doc").GetComponentInChildren<RandomComponent>().IsPlaying());
		Assert.False(GameObject.Find("GamePlayDialog/Dopey").GetComponentInChildren<RandomComponent>().IsPlaying());
		SoundManager.PlayDialog("Record", PlayerController.Instance.ActiveCart);
		Assert.DoesNotContain("Dialog/Doc/Record", EventManager.Instance.Posted);
		Assert.Equal("GeneralCartJump", EventManager.Instance.GetSwitch("SFX/General/Jump"));
		Assert.Equal(0.5f, music.volume);
	}
}
