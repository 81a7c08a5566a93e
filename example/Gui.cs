using Fabric;
using UnityEngine;

// The GUI of the game scene, as the scene file holds it: the UI camera "Camera" with every panel
// (each a UIPanel faded in and out by its TransitionTween), their buttons and labels, the dialog,
// the age gate, the menu with the DwarfSelector, and the HUD. Panels are saved inactive: GUIManager
// switches them on as it wakes, so their scripts wake after the managers it needs. Lab makes the
// camera and the LabPanel early (the store fills it before the world is built); Build, called after
// the managers, makes the root "GUI" with GUIManager and InputManager and the rest of the panels.
public static class Gui
{
	/// <summary>
	/// Set by Lab, so it is ready before Build is called.
	/// </summary>
	public static Transform labPanel;
	public static DwarfSelector dwarfSelector;

	/// <summary>
	/// Set by Lab; Build and Panel both parent objects to it, so Lab must run before either.
	/// </summary>
	static Transform camera;
	static Transform fabric;
	static MissionHandler missions;
	static GUIManager manager;

	// The UI camera, not yet under the root, and the LabPanel in it.
	public static Transform Lab()
	{
		GameObject cam = Make.Object("Camera", null);
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		// This must be set before Panel below, which parents every panel to camera.
		camera = cam.transform;
		labPanel = Panel("LabPanel").transform;
		// A panel is named by its GameObject name, so this must match a Panel call; MenuPanel
		// itself is only made later, in Build.
		Button<MenuTransitionButton>("BackButton", labPanel, "Back").panel = "MenuPanel";
		labPanel.Find("BackButton").gameObject.AddComponent<SwitchMusic>();
		return labPanel;
	}

	// The root with the camera as its first child and every other panel; missions gets its labels
	// and panels here, and the shop buttons open the lab's "PackagesButton" tab.
	public static GUIManager Build(Transform audio, MissionHandler missionHandler)
	{
		fabric = audio;
		missions = missionHandler;
		manager = Make.Object("GUI", null).AddComponent<GUIManager>();
		// false keeps the camera's local position, rotation and scale, now read relative to the
		// root.
		camera.SetParent(manager.transform, false);
		manager.gameObject.AddComponent<InputManager>();
		manager.Set("startPanel", "MenuPanel");
		// The menu's carts (and the cutscene showing one) stand well above the track.
		manager.cutsceneAnimator = Make.Add<Animator>("Cutscene", camera);
		manager.cutsceneAnimator.transform.localPosition = new Vector3(0, 1000, 0);
		Make.Object("Dwarf_Node", manager.cutsceneAnimator.transform);
		// Order matters: Menu reads cutsceneAnimator, set above, and makes the MenuVideoButton
		// that Omni needs. Omni makes the VideoPlayer that Settings needs.
		Menu();
		Ingame();
		Pause();
		Omni();
		Settings();
		Parents();
		MissionPanels();
		Tutorial();
		AgeGate();
		GameObject popup = Panel("IAPPopupPanel");
		manager.shopBannerPanel = popup;
		manager.shopBannerTween = Tween<TweenPosition>(Make.Object("ShopBanner", popup.transform));
		Button<GoToIAPButton>("GoToIAPButton", manager.shopBannerTween.transform, "Get more in the shop!");
		// This runs after every panel, so it reaches the banner's button, the dialog's shop button
		// and any under the LabPanel. true is needed because all panels are inactive. With no
		// TabButton named PackagesButton, packagesButton is set to null.
		foreach (GoToIAPButton b in camera.GetComponentsInChildren<GoToIAPButton>(true))
		{
			b.packagesButton = System.Array.Find(camera.GetComponentsInChildren<TabButton>(true), tab => tab.name == "PackagesButton");
		}
		return manager;
	}

	/// <summary>
	/// The menu: its buttons, the game-over counters, the DwarfSelector and the mission menu.
	/// </summary>
	static void Menu()
	{
		Transform menu = Panel("MenuPanel").transform;
		UIWidget buttons = Make.Add<UIWidget>("Buttons", menu);
		Fade(buttons.gameObject);
		MenuVideoButton video = Button<MenuVideoButton>("VideoButton", buttons.transform, "Intro");
		video.introVideos = GameScene.Dwarfs;
		Button<StartGameButton>("StartGameButton", buttons.transform, "Play").video = video;
		Button<PlayGameButton>("PlayGameButton", buttons.transform, "Quick play");
		Button<QuitGameButton>("QuitButton", buttons.transform, "Quit").videoButton = video;
		Button<TabButton>("SettingsButton", buttons.transform, "Settings").panel = "SettingsPanel";
		Button<TabButton>("ParentsButton", buttons.transform, "Parents").panel = "ParentsPanel";
		MenuTransitionButton lab = Button<MenuTransitionButton>("LabButton", buttons.transform, "Shop");
		lab.panel = "LabPanel";
		lab.time = 0.3f;
		lab.gameObject.AddComponent<SwitchMusic>().Set("music", 1);

		manager.anim.menuTotalGemsCounter = Label("TotalGems", menu, "0").gameObject.AddComponent<GemCounter>();
		manager.anim.menuRecordLabel = Label("Record", menu, "").gameObject.AddComponent<RecordKeeper>();
		manager.anim.gameOverGemsLabel = Label("GameOverGems", menu, "");
		manager.anim.gameOverGemsLabel.gameObject.AddComponent<ScoreLabelSubscriber>().Set("prefix", "").Set("suffix", " gems");
		manager.anim.gameOverDistanceLabel = Make.Add<UIWidget>("GameOverDistance", menu);
		Label("LastDistance", manager.anim.gameOverDistanceLabel.transform, "").gameObject.AddComponent<DistanceLabelSubscriber>().Set("suffix", " m").Set("distanceFormat", "0");
		// Each key's tangents equal the slope between the keys, so both curves are straight lines:
		// rise(t) = t and fall(t) = 1 - t, e.g. 0.25 and 0.75 at t = 0.25.
		AnimationCurve rise = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
		AnimationCurve fall = new AnimationCurve(new Keyframe(0, 1, -1, -1), new Keyframe(1, 0, -1, -1));
		// These four fields share one AnimationCurve object, which is a reference type, so
		// changing its keys through one field changes them in all four.
		manager.anim.gemCounterAlphaIn = manager.anim.gemCounterScaleOut = manager.anim.gemCounterMoveSpeed = manager.anim.distanceCounterAlphaIn = rise;
		manager.anim.gemCounterAlphaOut = fall;
		// The 15 here and the 15 in the loop must agree; the sprites are GameOverGem0 to
		// GameOverGem14.
		manager.gameOverGemPrio = new UISprite[15];
		for (int i = 0; i < 15; i++)
		{
			manager.gameOverGemPrio[i] = Make.Add<UISprite>("GameOverGem" + i, menu);
		}
		manager.shopTween = Make.Add<UIWidget>("ShopTween", menu).gameObject;
		Fade(manager.shopTween);

		dwarfSelector = Make.Add<DwarfSelector>("DwarfSelector", menu);
		dwarfSelector.gameObject.AddComponent<BoxCollider>();
		// This is the same local height, 1000, as the cutscene in Build; change the two together.
		dwarfSelector.transform.localPosition = new Vector3(0, 1000, 0);
		dwarfSelector.scrollParent = Make.Object("Dwarfs", dwarfSelector.transform).transform;
		dwarfSelector.nameLabel = Label("DwarfName", menu, "");
		// Build sets cutsceneAnimator before calling Menu; if Menu were called earlier, this would
		// copy null.
		dwarfSelector.cutsceneAnimator = manager.cutsceneAnimator;
		dwarfSelector.wrap = true;
		dwarfSelector.itemSpacing = 3;
		dwarfSelector.cartScale = 1;
		dwarfSelector.speed = 1;
		dwarfSelector.minSpeed = 1;
		dwarfSelector.maxSpeed = 30;
		dwarfSelector.drag = 0.1f;
		dwarfSelector.forceSelectSpeed = 6;
		dwarfSelector.stuckSpeed = 2;

		missions.missionMenu = Make.Object("MissionMenu", menu);
		missions.missionMenu.AddComponent<UIWidget>();
		missions.clipboardCollider = missions.missionMenu.AddComponent<BoxCollider>();
		missions.missionMenu.AddComponent<ViewMissionsButton>();
		// Three slots, as in the Pause panel's loop; index i gets Mission i, Reward i and Icon i.
		missions.missionLabels = new UILabel[3];
		missions.rewardLabels = new UILabel[3];
		missions.iconLabels = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			missions.missionLabels[i] = Label("Mission" + i, missions.missionMenu.transform, "");
			missions.rewardLabels[i] = Label("Reward" + i, missions.missionMenu.transform, "");
			missions.iconLabels[i] = Make.Add<UISprite>("Icon" + i, missions.missionMenu.transform);
		}
		missions.indicator = Make.Object("Indicator", missions.missionMenu.transform).transform;
		// Keyframe(time, value) gives flat tangents, so the curve starts and ends at 1 and peaks
		// at 1.3 halfway.
		missions.indicatorCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.3f), new Keyframe(1, 1));
	}

	/// <summary>
	/// The in-game HUD: score, distance, multiplier, the special meter, the pause button and one
	/// button per consumable.
	/// </summary>
	static void Ingame()
	{
		Transform hud = Panel("IngamePanel").transform;
		Label("Score", hud, "").gameObject.AddComponent<ScoreLabelSubscriber>();
		Label("Distance", hud, "").gameObject.AddComponent<DistanceLabelSubscriber>().Set("suffix", " m").Set("distanceFormat", "0");
		MultiplierLabelSubscriber multiplier = Label("Multiplier", hud, "").gameObject.AddComponent<MultiplierLabelSubscriber>();
		multiplier.bumpDuration = 0.3f;
		multiplier.bumpCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.5f), new Keyframe(1, 1));
		Transform meter = Make.Add<Animator>("SpecialMeter", hud).transform;
		SpecialEnergySubscriber special = Make.Add<SpecialEnergySubscriber>("SpecialBar", meter);
		special.specialPowerReadyLabelOffset = Make.Object("SpecialReadyOffset", special.transform);
		Button<OnPressSpecial>("SpecialButton", hud, "Special");
		manager.specialActiveSprite = Make.Add<UISprite>("SpecialActive", hud).gameObject;
		Label("Label", manager.specialActiveSprite.transform, "Special ready!");
		manager.specialTutorialTween = Tween<TweenPosition>(Make.Object("SpecialTutorialArrow", hud));

		PauseButton pause = Button<PauseButton>("PauseButton", hud, "Pause");
		pause.pause = true;
		pause.gameObject.AddComponent<AndroidBackButton>();
		MenuTransitionButton toPause = pause.gameObject.AddComponent<MenuTransitionButton>();
		toPause.panel = "PausePanel";
		toPause.time = 0.3f;
		manager.pauseButton = pause.gameObject;

		// Each string is also the button's object name and its IapName, so renaming one changes
		// all three.
		foreach (string consumable in new string[] { "Double Gems", "Chest Opener", "Gloom Repellant", "Head Start" })
		{
			ConsumableButton button = Button<ConsumableButton>(consumable, Tween<TweenPosition>(Make.Object("ConsumableTray", hud)).transform, consumable);
			button.IapName = consumable;
			button.amountLabel = Label("Amount", button.transform, "");
		}
	}

	static void Pause()
	{
		Transform panel = Panel("PausePanel").transform;
		Label("Paused", panel, "Paused");
		PauseButton resume = Button<PauseButton>("ResumeButton", panel, "Resume");
		MenuTransitionButton back = resume.gameObject.AddComponent<MenuTransitionButton>();
		back.panel = "IngamePanel";
		back.time = 0.3f;
		Button<RestartGameButton>("RestartGameButton", panel, "Restart");
		Button<QuitToMenuButton>("QuitToMenuButton", panel, "Menu");
		// The current missions, shown only during a run, when every slot holds one.
		for (int i = 0; i < 3; i++)
		{
			MissionVisual visual = Make.Add<MissionVisual>("MissionVisual" + i, panel);
			visual.missionIndex = i;
			visual.missionDescription = Label("PauseMission" + i, visual.transform, "");
			visual.rewardLabel = Label("PauseReward" + i, visual.transform, "");
			visual.missionIcon = Make.Add<UISprite>("PauseIcon" + i, visual.transform);
			visual.completedIcon = Make.Add<UISprite>("PauseDone" + i, visual.transform);
			visual.completedIcon.spriteName = "Done";
		}
	}

	static void Settings()
	{
		Transform panel = Panel("SettingsPanel").transform;
		Button<TabButton>("CloseButton", panel, "Close");
		AudioCheckbox voice = null;
		foreach (string group in new string[] { "Music", "SFX", "VO" })
		{
			AudioCheckbox box = Button<AudioCheckbox>(group + "Toggle", panel, group);
			UIToggle toggle = box.gameObject.AddComponent<UIToggle>();
			toggle.onChange += box.Changed;
			// Build's audio transform must hold a child per group name with a GroupComponent. A
			// missing child makes Find return null and this line throw.
			box.Set("soundGroups", new GroupComponent[] { fabric.Find(group).GetComponent<GroupComponent>() });
			// This is overwritten on every pass, so after the loop it holds VO's box, the last
			// one; keep VO last.
			voice = box;
		}
		// This needs Omni to have made the VideoPlayer first; with none, [0] throws
		// IndexOutOfRangeException.
		camera.GetComponentsInChildren<VideoPlayer>(true)[0].voiceSettingsBoxes = new AudioCheckbox[] { voice };
		Button<RestoreTutorialsButton>("RestoreTutorialsButton", panel, "");
		Button<EraseDataButton>("EraseDataButton", panel, "Erase data").warning = "Are you SURE?";
		Button<PlaySoundButton>("PlaySoundButton", panel, "Test sound").Set("sound", "SFX/UI/SelectGeneral");

		GameObject debugPanel = Make.Object("DebugPanel", panel);
		DebugOutput output = debugPanel.AddComponent<DebugOutput>();
		Button<PurchaseGemsButton>("PurchaseGemsButton", debugPanel.transform, "+1000 gems").gemAmount = 1000;
		output.previousModLabel = Label("PreviousModule", debugPanel.transform, "");
		output.currentModLabel = Label("CurrentModule", debugPanel.transform, "");
		output.nextModLabel = Label("NextModule", debugPanel.transform, "");
		output.currentEnvLabel = Label("CurrentEnvironment", debugPanel.transform, "");
		output.nextEnvLabel = Label("NextEnvironment", debugPanel.transform, "");
		output.debugPanel = debugPanel;
		Button<DebugButton>("DebugButton", panel, "").debugPanel = debugPanel;

		// A template outside the GUI. It is switched off before its children get components, so
		// nothing on it wakes while it is built.
		GameObject achievement = Make.Object("Achievement", null);
		achievement.SetActive(false);
		Label("Description", achievement.transform, "");
		Make.Add<UISprite>("Checked", achievement.transform).spriteName = "Checked";
		Make.Add<UISprite>("TrophyIcon", achievement.transform);
		Host.MakePrefab(achievement);
		AchievementList list = Make.Add<AchievementList>("Achievements", panel);
		list.Set("defaultAchievement", achievement).Set("spacing", 40f);
	}

	static void Parents()
	{
		Transform panel = Panel("ParentsPanel").transform;
		Button<TabButton>("CloseButton", panel, "Close");
		Button<WebLinkButton>("WebLinkButton", panel, "Our website").Set("androidLink", "http://books.example/");
		Button<EmailCaptureButton>("EmailCaptureButton", panel, "Newsletter");
		Button<ReferralStoreButton>("ReferralStoreButton", panel, "More games");
	}

	static void MissionPanels()
	{
		Transform panel = Panel("MissionPanel").transform;
		Label("Title", panel, "Missions");
		Button<MissionsDoneButton>("MissionsDoneButton", panel, "Next");
		manager.missionsDoneButton = panel.GetComponentInChildren<MissionsDoneButton>();

		panel = Panel("MissionSuccessPanel").transform;
		Label("Title", panel, "Mission complete!");
		missions.completedMissionDescription = Label("CompletedDescription", panel, "");
		missions.completedMissionReward = Label("CompletedReward", panel, "");
		Make.Add<ParticleSystem>("Particles", missions.completedMissionReward.transform);
		missions.completedMissionSprite = Make.Add<UISprite>("CompletedSprite", panel);
		Button<MissionsDoneButton>("MissionsDoneButton", panel, "Next");
	}

	static void Tutorial()
	{
		Transform panel = Panel("TutorialPanel").transform;
		Label("Hint", panel, "Tap to jump!");
		Make.Add<Animator>("Hand", panel);
	}

	/// <summary>
	/// The age gate: three wheels, one per AgeGateSelectable.TimeType, plus OK and Cancel buttons.
	/// </summary>
	static void AgeGate()
	{
		Transform panel = Panel("AgeGatePanel").transform;
		panel.gameObject.AddComponent<Animator>();
		Label("Question", panel, "Please enter your date of birth");
		UICenterOnChild[] wheels = new UICenterOnChild[3];
		for (int i = 0; i < 3; i++)
		{
			AgeGateSelectable.TimeType type = (AgeGateSelectable.TimeType)i;
			// A wheel shows its centre entry through a panel clipped to one entry's height.
			UIPanel clip = Make.Add<UIPanel>(type + "Wheel", panel);
			// x and y are the clip's centre, z and w its size: 200 wide and 45 high, so y spans
			// -22.5 to 22.5.
			clip.baseClipRegion = new Vector4(0, 0, 200, 45);
			wheels[i] = Make.Add<UICenterOnChild>(type.ToString(), clip.transform);
			wheels[i].gameObject.AddComponent<BoxCollider>();
			AgeGateSelectable entry = Label("Label", wheels[i].transform, "").gameObject.AddComponent<AgeGateSelectable>();
			entry.type = type;
			entry.Clone();
		}
		// wheels[i] was built for (TimeType)i, so this takes TimeType values 0, 1 and 2 to be
		// year, month and day.
		manager.ageGateYear = wheels[0];
		manager.ageGateMonth = wheels[1];
		manager.ageGateDay = wheels[2];
		manager.ageGateOkButton = Button<DialogResponseButton>("AgeGateOk", panel, "OK").GetComponent<UIButton>();
		manager.ageGateCancelButton = Button<DialogResponseButton>("AgeGateCancel", panel, "Cancel").GetComponent<UIButton>();
		manager.ageGateCancelButton.GetComponent<DialogResponseButton>().cancel = true;
	}

	/// <summary>
	/// Holds the fade, the clouds, the dialog, the mission-complete notice and the video player.
	/// </summary>
	static void Omni()
	{
		Transform panel = Panel("OmniPanel").transform;
		GameObject fade = Make.Object("Fade", panel);
		fade.AddComponent<UISprite>().alpha = 0;
		manager.fadeTween = Fade(fade);
		manager.clouds = Make.Object("Clouds", panel);
		Tween<TweenPosition>(Make.Object("Cloud", manager.clouds.transform));

		Transform dialog = Make.Object("Dialog", panel).transform;
		manager.dialogWindow = Make.Add<UIWidget>("DialogWindow", dialog);
		manager.dialogText = Label("DialogText", manager.dialogWindow.transform, "");
		manager.dialogYesButton = Button<DialogResponseButton>("DialogYes", manager.dialogWindow.transform, "Yes").GetComponent<UIButton>();
		manager.dialogCancelButton = Button<DialogResponseButton>("DialogCancel", manager.dialogWindow.transform, "Cancel").GetComponent<UIButton>();
		manager.dialogCancelButton.GetComponent<DialogResponseButton>().cancel = true;
		manager.dialogOkButton = Button<DialogResponseButton>("DialogOk", manager.dialogWindow.transform, "OK").GetComponent<UIButton>();
		manager.dialogShopButton = Button<DialogResponseButton>("DialogShop", manager.dialogWindow.transform, "Shop").GetComponent<UIButton>();
		// Its packagesButton is filled by the loop at the end of Build.
		manager.dialogShopButton.gameObject.AddComponent<GoToIAPButton>();
		Make.Add<UISprite>("ExtraCart", dialog).gameObject.SetActive(false);

		missions.completedIcon = Make.Add<UISprite>("CompletedIcon", panel);
		missions.completedIcon.alpha = 0;
		missions.completedText = Label("CompletedText", missions.completedIcon.transform, "");
		Make.Object("HandMover", panel);
		Tween<TweenPosition>(Make.Object("TutButtonTween", panel));

		VideoPlayer player = Make.Add<VideoPlayer>("VideoPlayer", panel);
		player.gameObject.AddComponent<AudioSource>();
		player.stopVideoButton = Button<StopVideoButton>("StopVideoButton", panel, "");
		// This needs Menu to have run; with no MenuVideoButton, [0] throws
		// IndexOutOfRangeException.
		camera.GetComponentsInChildren<MenuVideoButton>(true)[0].videoPlayer = player;
	}

	// A panel under the camera, saved inactive, with the TransitionTween that fades it in and out.
	static GameObject Panel(string name)
	{
		GameObject panel = Make.Object(name, camera);
		// The panel is switched off before any component goes on, so nothing on it or under it
		// wakes here; GUIManager turns it on later.
		panel.SetActive(false);
		panel.AddComponent<UIPanel>();
		Fade(panel);
		return panel;
	}

	// A TransitionTween fading the object's widget (or panel) in, forward.
	static TweenAlpha Fade(GameObject go)
	{
		TweenAlpha tween = Tween<TweenAlpha>(go);
		tween.from = 0;
		go.AddComponent<TransitionTween>();
		return tween;
	}

	/// <summary>
	/// An NGUI tweener plays whenever it is enabled, so each one is added switched off until
	/// something starts it.
	/// </summary>
	static T Tween<T>(GameObject go) where T : UITweener
	{
		T tween = go.AddComponent<T>();
		tween.enabled = false;
		return tween;
	}

	static UILabel Label(string name, Transform parent, string text)
	{
		UILabel label = Make.Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	// A button: a sprite with a collider, a label, and the script T that takes its presses.
	static T Button<T>(string name, Transform parent, string text) where T : Component
	{
		GameObject go = Make.Object(name, parent);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UISprite>();
		go.AddComponent<UIButton>();
		Label("Label", go.transform, text);
		// T goes on last, so it finds the collider, sprite, UIButton and label when it wakes;
		// callers rely on the UIButton being there.
		return go.AddComponent<T>();
	}
}
