/*
 * Runs the menu and in-game interface as a single scene-wide instance. It finds the panels under
 * its Camera child, shows and hides them by name with transition tweens, and tracks the current
 * panel, the open tab and a remembered panel to return to later. Modal dialogs and the age gate
 * are coroutines that freeze the collected buttons, then wait until StopShowingDialog is called
 * before closing. The game-over sequence loads menu art, plays a cutscene with the final cart,
 * tallies gems and distance, saves results and returns to the menu state. Any left or right side
 * press sets a skip flag that cuts each of that sequence's timed phases short.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fabric;


public class GUIManager : MonoBehaviour
{
    /// <summary>
    /// Name of the panel left visible after Awake and tweened in two frames later; it becomes the
    /// first currentPanel. It must match a UIPanel child name under Camera, or the
    /// panels[startPanel] lookup throws.
    /// </summary>
    [SerializeField]
    string startPanel = "IngamePanel";

    /// <summary>
    /// Set by the first instance to wake; any later GUIManager destroys its own GameObject in
    /// Awake.
    /// </summary>
    static GUIManager mInstance;
    bool frozen;
    public MissionsDoneButton missionsDoneButton;

    public delegate void FreezeEvent(bool freeze);
    /// <summary>
    /// Raised by Freeze with the new state after the collected buttons have been toggled.
    /// </summary>
    public static event FreezeEvent onFreeze;

    /// <summary>
    /// Refilled from all children, inactive ones included, on each LoadSprites or UnloadSprites
    /// call.
    /// </summary>
    PooledArtObject[] pooledArtObjects;

    /// <summary>
    /// Stored by RememberPanel or RememberCurrentPanel and reopened by BringBackRememberedPanel.
    /// </summary>
    string rememberedPanel;
    /// <summary>
    /// Last panel brought in non-additively; BringOutCurrentPanel and AutoPause act on it.
    /// </summary>
    string currentPanel;
    /// <summary>
    /// Additive panel registered as the open tab; emptied when that panel finishes bringing out.
    /// </summary>
    string currentTab;
    /// <summary>
    /// Panel most recently brought in during the current frame; LateUpdate clears it, and
    /// BringOutRoutine stops early when it matches the panel being hidden.
    /// </summary>
    string latestPanel;
    int sessions;

    /// <summary>
    /// Set by Touched during the game-over sequence; each timed loop in GameOverRoutine ends early
    /// while it is true.
    /// </summary>
    bool skipGameOverScreen;
    /// <summary>
    /// One-shot flag consumed by the next BringInPanel call, which then runs mission evaluation if
    /// a mission was completed.
    /// </summary>
    bool bringInMissionsWithNextPanel;

    public static GUIManager instance
    {
        get { return mInstance; }
        private set { mInstance = value; }
    }

    public bool isFrozen
    {
        get { return frozen; }
    }
    
    /// <summary>
    /// Sets frozen, enables or disables every button in buttons, then raises onFreeze. Dialog and
    /// age-gate buttons are kept out of buttons in Awake, so a freeze leaves them usable.
    /// </summary>
    public void Freeze(bool freeze)
    {
        frozen = freeze;
        foreach (UIButton b in buttons)
        {
            b.isEnabled = !freeze;
        }
        onFreeze(freeze);
    }

    /// <summary>
    /// Disables the collected buttons without changing frozen or raising onFreeze, so isFrozen
    /// keeps its value and a later Freeze(false) is needed to re-enable them.
    /// </summary>
    public void FreezeOnlyButtons()
    {
        foreach (UIButton b in buttons)
        {
            b.isEnabled = false;
        }
    }

    /// <summary>
    /// Appends the UIButton of each given IAP button to the set Freeze toggles; null entries and
    /// objects without a UIButton are skipped. The array is rebuilt from buttons, so Awake must
    /// have filled it first.
    /// </summary>
    public void RegisterButtons(IAPButton[] bs)
    {
        List<UIButton> list = new List<UIButton>();
        list.AddRange(buttons);
        foreach (IAPButton b in bs)
        {
            if (b == null)
                continue;
            UIButton bn = b.GetComponent<UIButton>();
            if (bn)
                list.Add(bn);
        }
        buttons = list.ToArray();
    }

    void Awake()
    {
        if (mInstance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        // The snow system is looked up by its root path only when not already assigned.
        if (snowParticleSystem == null)
        {
            GameObject snow = GameObject.Find("/SnowSystemMenu");
            if (snow != null)
            {
                snowParticleSystem = snow.GetComponent<MenuSnowParticleSystem>();
            }
        }

        // These subscriptions are removed in OnDestroy.
        CartSleepy.onDreamEnd += HideClouds;
        CartSleepy.onDreamStart += ShowClouds;
        // Inactive cloud children are included so ShowClouds and HideClouds reach all of them.
        cloudTweens = clouds.GetComponentsInChildren<TweenPosition>(true);
        panels = new Dictionary<string, GameObject>();
        Transform content = transform.FindChild("Camera");
        // Each UIPanel under Camera is activated and keyed by its GameObject name; two panels with
        // the same name would make Dictionary.Add throw. Children without a UIPanel are skipped.
        for (int i = 0; i < content.childCount; ++i)
        {
            UIPanel p = content.GetChild(i).GetComponent<UIPanel>();
            if (!p)
            {
                continue;
            }
            p.gameObject.SetActive(true);
            panels.Add(p.gameObject.name, p.gameObject);
            // Panels other than the start panel and OmniPanel are hidden one frame later, so every
            // panel has been active once before being hidden.
            if (p.gameObject.name != startPanel && p.gameObject.name != "OmniPanel")
            {
                GameObject go = p.gameObject;
                Delayer.DelayOneFrame(()=> {
                    go.SetActive(false);
                });
            }
        }
        currentPanel = startPanel;

        // The dialog and age-gate buttons are switched off while buttons is gathered with
        // includeInactive false, which keeps them out of the array Freeze toggles; they are
        // switched back on right after.
        dialogOkButton.gameObject.SetActive(false);
        dialogYesButton.gameObject.SetActive(false);
        dialogCancelButton.gameObject.SetActive(false);
        ageGateOkButton.gameObject.SetActive(false);
        ageGateCancelButton.gameObject.SetActive(false);

        buttons = GetComponentsInChildren<UIButton>(false);
        dialogWindow.alpha = 0;

        dialogOkButton.gameObject.SetActive(true);
        dialogYesButton.gameObject.SetActive(true);
        dialogCancelButton.gameObject.SetActive(true);
        // The dialog buttons stay inert until ShowDialogRoutine enables the ones a dialog needs.
        dialogOkButton.isEnabled = false;
        dialogYesButton.isEnabled = false;
        dialogCancelButton.isEnabled = false;

        ageGateOkButton.gameObject.SetActive(true);
        ageGateCancelButton.gameObject.SetActive(true);

        // Requires the first child to hold MenuPanel/Buttons; this widget's alpha is set to 1 in
        // StartRoutine.
        menuButtons = transform.GetChild(0).FindChild("MenuPanel").FindChild("Buttons").GetComponent<UIWidget>();

        //hide the tweenable gems/distance counters
        anim.gameOverDistanceLabel.alpha = 0;
        anim.gameOverGemsLabel.alpha = 0;

        cutsceneAnimator.gameObject.SetActive(false);
        // Two frames later, after the deferred panel hiding has run, the start panel is tweened
        // and faded in, the splash audio player is destroyed, menu music starts and the start
        // flags are written to PlayerPrefs.
        Delayer.DelayFrames(2, ()=> 
        {
            Resources.UnloadUnusedAssets();
            FlurryHandler.TrackPageView(currentPanel, true);
            cutsceneAnimator.gameObject.SetActive(true);
            Tween(panels[startPanel], true, 0);
            FadeIn(0, .5f);
            Destroy(SplashScene.audioPlayer);
            SplashScene.audioPlayer = null;
            SoundManager.PlaySoundEvent("Music/MainMenu");
            ShowAudioWarning();
            cutsceneAnimator.enabled = true;
            FlurryHandler.TrackTimeEvent("loading", Time.time);
            PlayerPrefs.SetInt("Started v1.2", 1);
            PlayerPrefs.SetInt("HasStartedGame", 1);
        });
    }

    void OnDestroy()
    {
        // Clears the static reference only when it points here, so a destroyed duplicate does not
        // wipe the live instance.
        if (instance == this)
        {
            instance = null;
        }
        CartSleepy.onDreamEnd -= HideClouds;
        CartSleepy.onDreamStart -= ShowClouds;
    }

    public void BringBackRememberedPanel(float time)
    {
        BringInPanel(rememberedPanel, time);
    }

    /// <summary>
    /// Activates the named panel and plays its transition tweens forward over time. A non-additive
    /// call makes it the current panel; an additive one with registerTab true records it as the
    /// current tab, and with registerTab false leaves both untouched. Unknown names only log a
    /// warning, but the MenuPanel and mission checks below still run.
    /// </summary>
    public void BringInPanel(string panel, float time = 0, bool additive = false, bool fade = false, bool registerTab = true)
    {
        if (panels.ContainsKey(panel))
        {
            panels[panel].SetActive(true);
            // Lets a BringOutRoutine already running for this panel cancel its pending
            // deactivation.
            latestPanel = panel;
            Tween(panels[panel], true, time);
            if (fade)
            {
                FadeIn(0, time);
            }

            //fix transparency bug on shopping cart button
            Delayer.DelaySeconds(time, ()=>
            {
                panels[panel].GetComponent<UIPanel>().alpha = 0.99f;
            });

            if (!additive) {
                currentPanel = panel;
            } else if (registerTab) {
                currentTab = panel;
            }
        } else {
            Debug.LogWarning("Panel missing: " + panel);
        }
        // Entering the menu sets the game's menu state, hides the distance label and removes the
        // shop banner at once.
        if (panel == "MenuPanel") { 
            GameManager.instance.SetMenuState();
            anim.gameOverDistanceLabel.alpha = 0;
            StartCoroutine(HideShopBanner(true));
        }
        if (bringInMissionsWithNextPanel)
        {
            bringInMissionsWithNextPanel = false;
            if (MissionHandler.Instance.MissionWasCompleted)
            {
                FlurryHandler.TrackPageView("MissionSuccessPanel", true);
                MissionHandler.Instance.EvaluateMissions(true);
            }
        }
    }

    /// <summary>
    /// Plays the panel's tweens backward and deactivates it after time seconds of unscaled time. A
    /// null or empty name ends at once, which OpenTab relies on when no tab is open.
    /// </summary>
    public Coroutine BringOutPanel(string panel, float time = 0, bool fade = false)
    {
        return StartCoroutine(BringOutRoutine(panel, time, fade));
    }

    IEnumerator BringOutRoutine(string panel, float time, bool fade = false)
    {
        if (string.IsNullOrEmpty(panel)) {
            yield break;            
        }
        Tween(panels[panel], false, time);
        if (fade)
        {
            FadeOut(0, time);
        }

        // With time 0 the loop never runs and the panel is deactivated within this call.
        float timer = 0;
        while (timer < time)
        {
            timer += RealTime.deltaTime; //this works when the game is paused
            // If BringInPanel brought this panel back during the frame being checked, the panel
            // stays active and the tab record is kept.
            if (latestPanel == panel)
            {
                yield break;
            }
            yield return 0;
        }
        panels[panel].SetActive(false);
        if (!string.IsNullOrEmpty(currentTab) && currentTab.Equals(panel))
        {
            currentTab = string.Empty;
        }
    }

    public void Tween(GameObject panel, bool forward, float time)
    {
        // Includes inactive children, unlike TweenPanel.
        TransitionTween[] tweens = panel.GetComponentsInChildren<TransitionTween>(true);
        foreach (TransitionTween t in tweens)
        {
            t.Tween(forward, time);
        }
    }

    public void Tween(string panel, bool forward, float time)
    {
        // The name lookup throws if the panel is not registered.
        Tween(panels[panel], forward, time);
    }

    public void BringOutCurrentPanel(float time = 0)
    {
        BringOutPanel(currentPanel, time);
    }

    public void RememberPanel(string panel)
    {
        rememberedPanel = panel;
    }

    public void RememberCurrentPanel()
    {
        rememberedPanel = currentPanel;
    }
    public UIWidget MenuButtons
    {
        get { return menuButtons; }
    }
    UIWidget menuButtons;

    public string CurrentPanel
    {
        get { return currentPanel; }
    }

    public string CurrentTab
    {
        get { return currentTab; }
        set { currentTab = value; }
    }

    public MenuSnowParticleSystem SnowParticleSystem
    {
        get { return snowParticleSystem; }
    }

    public GameObject GetPanel(string panelName)
    {
        // Throws KeyNotFoundException for unregistered names.
        return panels[panelName];
    }

    public void ShowDwarfLockedMessage()
    {
        string message = string.Empty;
        // Indices 1 through 6 each have a text; any other index leaves the message empty, and the
        // shop prompt is still shown with it.
        switch (CartManager.instance.dwarfSelector.GetSelectedIndex())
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
        instance.ShowShopPrompt(message);
    }

    public UIButton dialogYesButton;
    public UIButton dialogCancelButton;
    public UIButton dialogOkButton;
    public UIButton dialogShopButton;
    public UIButton ageGateCancelButton;
    public UIButton ageGateOkButton;

    public ParticleSystem laurensBirthdayParticles;

    public UICenterOnChild ageGateYear;
    public UICenterOnChild ageGateDay;
    public UICenterOnChild ageGateMonth;

    /// <summary>
    /// Only the OK button is shown; ok just has to be non-empty for that.
    /// </summary>
    public Coroutine ShowError(string error, string ok = "OK", string image = "")
    {
        return StartCoroutine(ShowDialogRoutine(error, string.Empty, string.Empty, ok, image, string.Empty));
    }

    /// <summary>
    /// Shows a message with the yes and shop buttons.
    /// </summary>
    public Coroutine ShowShopPrompt(string message)
    {
        return StartCoroutine(ShowDialogRoutine(message, "yes", string.Empty, string.Empty, string.Empty, "shop"));
    }

    void ShowAudioWarning()
    {
    }

    /// <summary>
    /// Holds the cancelAction of the last StopShowingDialog call, or the age gate's outcome.
    /// </summary>
    bool warningHeeded;
    public static bool WarningHeeded
    {
        get { return instance.warningHeeded; }
    }

    bool watchingDialog;
    /// <summary>
    /// Ends the wait in ShowDialogRoutine or AgeGateRoutine; cancelAction becomes WarningHeeded.
    /// </summary>
    public void StopShowingDialog(bool cancelAction)
    {
        watchingDialog = false;
        warningHeeded = cancelAction;
    }

    /// <summary>
    /// Shows the yes and cancel buttons, each hidden when its string is empty.
    /// </summary>
    public Coroutine ShowWarning(string warning, string yes = "Yes", string cancel = "Cancel", string image = "")
    {
        return StartCoroutine(ShowDialogRoutine(warning, yes, cancel, string.Empty, image, string.Empty));
    }
    public bool showingDialog { get; set; }
    /// <summary>
    /// Shows a modal dialog. Only whether yes, cancel, ok and shop are empty matters: a non-empty
    /// one enables and reveals its button, an empty one disables and hides it, and the strings are
    /// not written to the buttons. image names a sibling of the dialog window shown while the
    /// dialog is open. Buttons are frozen, the window fades in, the routine waits for
    /// StopShowingDialog, then fades out and unfreezes.
    /// </summary>
    public IEnumerator ShowDialogRoutine(string text, string yes, string cancel, string ok, string image, string shop = "")
    {
        FlurryHandler.TrackErrorMessage(text);
        showingDialog = true;
        Transform imageObject = null;
        if (image != string.Empty) {
            imageObject = dialogWindow.transform.parent.FindChild(image);
        }
        if (imageObject) {
            imageObject.gameObject.SetActive(true);
        }
        warningHeeded = false;
        watchingDialog = true;
        Freeze(true);
        dialogText.text = text;
        if (string.IsNullOrEmpty(yes))
        {
            dialogYesButton.isEnabled = false;
            dialogYesButton.GetComponentInChildren<UISprite>().alpha = 0;
        } else
        {
            dialogYesButton.isEnabled = true;
            dialogYesButton.GetComponentInChildren<UISprite>().alpha = 1;
        }

        if (string.IsNullOrEmpty(cancel))
        {
            dialogCancelButton.isEnabled = false;
            dialogCancelButton.GetComponentInChildren<UISprite>().alpha = 0;
        } else
        {
            dialogCancelButton.isEnabled = true;
            dialogCancelButton.GetComponentInChildren<UISprite>().alpha = 1;
        }

        if (string.IsNullOrEmpty(ok)) {
            dialogOkButton.isEnabled = false;
            dialogOkButton.GetComponentInChildren<UISprite>().alpha = 0;
        } else {
            dialogOkButton.isEnabled = true;
            dialogOkButton.GetComponentInChildren<UISprite>().alpha = 1;
        }

        if (string.IsNullOrEmpty(shop)) {
            dialogShopButton.isEnabled = false;
            dialogShopButton.GetComponentInChildren<UISprite>().alpha = 0;
        } else {
            dialogShopButton.isEnabled = true;
            dialogShopButton.GetComponentInChildren<UISprite>().alpha = 1;
        }

        float timer = 0;
        float fadeDuration = 0.1f;
        // timer advances by deltaTime / 0.1, so each fade lasts about 0.1 seconds of unscaled
        // time, six frames at 60 fps; alpha is then forced to exactly 1.
        while (timer < 1)
        {
            timer += RealTime.deltaTime / fadeDuration;
            dialogWindow.alpha = timer;
            yield return 0;
        }
        dialogWindow.alpha = 1;

        // Polls each frame until StopShowingDialog clears watchingDialog.
        while (watchingDialog)
        {
            yield return 0;
        }

        if (imageObject) {
            imageObject.gameObject.SetActive(false);
        }
        timer = 0;
        while (timer < 1)
        {
            timer += RealTime.deltaTime / fadeDuration;
            dialogWindow.alpha = 1f - timer;
            yield return 0;
        }
        dialogWindow.alpha = 0;
        Freeze(false);
        showingDialog = false;
    }

    /// <summary>
    /// WarningHeeded holds the gate's outcome once the returned coroutine finishes.
    /// </summary>
    public Coroutine ShowAgeGate()
    {
        return StartCoroutine(AgeGateRoutine());
    }

    /// <summary>
    /// Opens the age-gate panel additively without registering it as a tab, then waits for
    /// StopShowingDialog. An age below 13 with cancelAction false counts a failure, shakes the
    /// panel, resets the three pickers and waits again; the third failure ends the loop with
    /// WarningHeeded true. A passing age, or a cancelAction of true, ends it at once.
    /// </summary>
    public IEnumerator AgeGateRoutine()
    {
        FlurryHandler.TrackPageView("AgeGatePanel", false);
        int fails = 0;
        warningHeeded = false;
        watchingDialog = true;
        Freeze(true);
        BringInPanel("AgeGatePanel", 0, true, false, false);

        bool stuck = true;
        // Each picker is centered on its child named Label before the first answer.
        ageGateDay.CenterOn(ageGateDay.transform.Find("Label"));
        ageGateMonth.CenterOn(ageGateMonth.transform.Find("Label"));
        ageGateYear.CenterOn(ageGateYear.transform.Find("Label"));
        while (stuck)
        {
            stuck = false;

            while (watchingDialog)
            {
                yield return 0;
            }

            if (!OldEnough())
            {
                if (!warningHeeded)
                {
                    ++fails;
                    panels["AgeGatePanel"].GetComponentInChildren<Animator>().Play("AgeGateShake");
                    ageGateDay.CenterOn(ageGateDay.transform.Find("Label"));
                    ageGateMonth.CenterOn(ageGateMonth.transform.Find("Label"));
                    ageGateYear.CenterOn(ageGateYear.transform.Find("Label"));
                    if (fails == 3)
                    {
                        warningHeeded = true;
                    } else {
                        stuck = true;
                        watchingDialog = true;
                    }
                }
            }
        }
        BringOutPanel("AgeGatePanel");
        Freeze(false);
    }

    /// <summary>
    /// Reads the centered entry of each picker, where -1 means nothing chosen. A day beyond the
    /// month's length, such as 31 in a 30-day month, is rejected before the DateTime constructor,
    /// which would otherwise throw.
    /// </summary>
    bool OldEnough()
    {
        int year = ageGateYear.centeredObject.GetComponent<AgeGateSelectable>().timeValue;
        int month = ageGateMonth.centeredObject.GetComponent<AgeGateSelectable>().timeValue;
        int day = ageGateDay.centeredObject.GetComponent<AgeGateSelectable>().timeValue;
        if (year == -1) {
            return false;
        }
        if (month == -1) {
            return false;
        }
        if (day == -1 || day > System.DateTime.DaysInMonth(year, month)) {
            return false;
        }
        System.DateTime selectedDate = new System.DateTime(year, month, day);
        System.DateTime currentDate = System.DateTime.Now;

        //age 13 or over
        if (currentDate.Year - selectedDate.Year > 13)
        {
            return true;
        }
        // Within the boundary year, month and day decide: someone whose 13th birthday is today
        // passes, and someone whose 13th birthday is tomorrow fails.
        if (currentDate.Year - selectedDate.Year == 13)
        {
            if (currentDate.Month > selectedDate.Month || (currentDate.Month == selectedDate.Month && currentDate.Day >= selectedDate.Day))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// FadeOut and FadeIn share one TweenAlpha, so the last call's delay and duration win; FadeOut
    /// plays it in reverse, FadeIn forward, and each tells the snow system the new GUI state when
    /// one exists.
    /// </summary>
    public void FadeOut(float delay, float time)
    {
        fadeTween.duration = time;
        fadeTween.delay = delay;
        if (snowParticleSystem != null)
        {
            snowParticleSystem.GUIStateChange(false);
        }
        fadeTween.PlayReverse();
    }

    public void FadeIn(float delay, float time)
    {
        fadeTween.duration = time;
        fadeTween.delay = delay;
        if (snowParticleSystem != null)
        {
            snowParticleSystem.GUIStateChange(true);
        }
        fadeTween.PlayForward();
    }

    public void LightSpecialButton()
    {
        if (!specialActiveSprite.activeSelf)
        {
            specialActiveSprite.SetActive(true);
        }
    }

    /// <summary>
    /// Toggles both the pause button's collider, which receives taps, and its Android back-button
    /// handler.
    /// </summary>
    public void ActivatePauseButton(bool activate)
    {
        pauseButton.collider.enabled = activate;
        pauseButton.GetComponent<AndroidBackButton>().enabled = activate;
    }

    /// <summary>
    /// Reverses the special tutorial tween and hides the highlight that LightSpecialButton turned
    /// on.
    /// </summary>
    public void KillSpecialButton()
    {
        specialTutorialTween.PlayReverse();
        specialActiveSprite.SetActive(false);
    }

    /// <summary>
    /// Mission results then appear with the next BringInPanel call.
    /// </summary>
    public void BringInMissionsWithNextPanel()
    {
        bringInMissionsWithNextPanel = true;
    }

    /// <summary>
    /// LoadSprites activates and UnloadSprites deactivates every PooledArtObject under this object,
    /// inactive ones included.
    /// </summary>
    public void LoadSprites()
    {
        pooledArtObjects = GetComponentsInChildren<PooledArtObject>(true);
        foreach (PooledArtObject p in pooledArtObjects)
        {
            p.Activate();
        }
    }

    public void UnloadSprites()
    {
        pooledArtObjects = GetComponentsInChildren<PooledArtObject>(true);
        foreach (PooledArtObject p in pooledArtObjects)
        {
            p.Deactivate(true);
        }
    }

    /// <summary>
    /// Collected in Awake; ShowClouds and HideClouds run on the CartSleepy dream start and end
    /// events.
    /// </summary>
    TweenPosition[] cloudTweens;
    public GameObject clouds;
    void ShowClouds()
    {
        foreach (TweenPosition tweenPosition in cloudTweens)
        {
            tweenPosition.Play(true);
            print("showing cloud " + tweenPosition);
        }
    }

    void HideClouds()
    {
        foreach (TweenPosition tweenPosition in cloudTweens)
        {
            tweenPosition.Play(false);
        }
    }

    /// <summary>
    /// Plays each cloud tween backward with duration 0 to jump to its start, then restores the
    /// duration for later plays.
    /// </summary>
    public void HideCloudsInstant()
    {
        foreach (TweenPosition tweenPosition in cloudTweens)
        {
            float d = tweenPosition.duration;
            tweenPosition.duration = 0;
            tweenPosition.Play(false);
            tweenPosition.duration = d;
        }
    }

    public TweenPosition specialTutorialTween;
    #region MenuTransitions

    public Coroutine PlayStartAnimation()
    {
        return StartCoroutine(StartRoutine());
    }

    /// <summary>
    /// Disables the dwarf selector and parents the selected cart under the cutscene's Dwarf_Node so
    /// the GameStart clip moves it. After 0.9 seconds of scaled time it shows the menu buttons and
    /// hands the cart back; the manual Update samples the animator once more after the cart is
    /// gone.
    /// </summary>
    IEnumerator StartRoutine()
    {
        
        CartManager.instance.dwarfSelector.Disable();
        Transform cart = CartManager.instance.GetSelectedCart();
        cart.parent = cutsceneAnimator.transform.FindChild("Dwarf_Node");
        cutsceneAnimator.Play("GameStart");
        yield return new WaitForSeconds(.9f);
        menuButtons.alpha = 1;

        CartManager.instance.dwarfSelector.Reclaim(cart);
        cutsceneAnimator.Update(Time.deltaTime);
    }

    public GameObject specialActiveSprite;
    public GameObject shopTween;

    /// <summary>
    /// The coroutine is not returned, so callers cannot wait on the sequence.
    /// </summary>
    public void GameOverTally(int gems, float distance)
    {
        StartCoroutine(GameOverRoutine(gems, distance));
    }

    IEnumerator GameOverRoutine(int gems, float distance)
    {
        FlurryHandler.TrackPageView("MenuPanel", true);
        // Menu art and modules are ready before any menu panel is brought in.
        yield return AssetManager.instance.LoadMenuArt(false);
        yield return ModuleManager.Instance.MassInstantiateModules(2);

        BringInPanel("MenuPanel");
        // MenuPanel's active tweens are reversed with time 0 so its contents start hidden; they
        // play forward near the end.
        TweenPanel("MenuPanel", false, 0);
        Tween(shopTween, true, 0);

        // One lit gem sprite per gemsPerGameOverGem gems, rounded up and capped at the sprite
        // count: 25 gems at 10 per sprite gives ceil(2.5) = 3, so sprites 0 to 2 are enabled and
        // the rest disabled.
        int gemsToShow = Mathf.CeilToInt((float)gems / (float)gemsPerGameOverGem);
        gemsToShow = Mathf.Clamp(gemsToShow, 0, gameOverGemPrio.Length);

        for (int i = 0; i < gameOverGemPrio.Length; ++i)
        {
            gameOverGemPrio[i].enabled = i < gemsToShow;
        }

        DwarfSelector dwarfSelector = CartManager.instance.dwarfSelector;

        // Wrapping is turned off for the sequence and restored from oldWrap at the end.
        bool oldWrap = dwarfSelector.wrap;
        dwarfSelector.wrap = false;
        dwarfSelector.HideUnselected();

        // Any side press during the sequence calls Touched; the handlers are removed near the end.
        InputManager.onLeftSidePress += Touched;
        InputManager.onRightSidePress += Touched;
        Freeze(true);

        // FinalCart is attached to the cutscene's Dwarf_Node at the node's origin with no
        // rotation.
        Transform cart = CartManager.instance.FinalCart;
        cart.parent = cutsceneAnimator.transform.FindChild("Dwarf_Node");
        cart.rotation = Quaternion.identity;
        cart.localPosition = Vector3.zero;

        yield return 0;
        yield return 0;

        cutsceneAnimator.Play("GameOver");
        cutsceneAnimator.Update(0); //update one frame to force a refresh on the material positions

        // 15 or more lit gems pick the high sound, 7 to 14 the medium one, fewer the low one.
        SoundManager.PlaySoundEvent(gemsToShow >= 15
                ? "SFX/General/EndGame/HighGemCount"
                : gemsToShow >= 7
                ? "SFX/General/EndGame/MediumGemCount"
                : "SFX/General/EndGame/LowGemCount");

        FadeIn(0f, 0.3f);

        anim.gameOverGemsLabel.transform.localPosition = new Vector3(0, 135, 0);
        anim.gameOverGemsLabel.transform.localScale = Vector3.one;

        anim.gameOverDistanceLabel.transform.position = Vector3.zero;
        anim.gameOverDistanceLabel.transform.localScale = Vector3.one;

        // Phase lengths in seconds of scaled time; each loop below advances timer by deltaTime /
        // duration from 0 to 1.
        float gemDuration = 1.3f;
        float cartLandDuration = 0.6f;
        float gemFlyDuration = 0.4f;
        float watchRecordDuration = 1.0f;
        float lampOnDuration = 0.5f;

        if (gems == 0)
        {
            anim.gameOverGemsLabel.text = "No gems found!";
        }

        float timer = 0;
        while (timer < 1 && !skipGameOverScreen)
        {
            timer += Time.deltaTime / gemDuration;
            anim.gameOverGemsLabel.alpha = Mathf.Lerp(0, 1, anim.gemCounterAlphaIn.Evaluate(timer));
            yield return 0;
        }
        // Holds the GameOver clip at 40% of its length by setting its speed to 0 while the gem
        // label flies.
        cutsceneAnimator.Play("GameOver", 0, 0.4f);
        cutsceneAnimator.speed = 0;
        timer = 0;
        while (timer < 1 && !skipGameOverScreen)
        {
            //no need to scale in the gem label, since you already do that instead when ceiling the score
            timer += Time.deltaTime / cartLandDuration;
            // startPos is read anew each frame, so each step lerps from the label's current
            // position toward the total gems counter.
            Vector3 startPos = anim.gameOverGemsLabel.transform.position;

            Vector3 goalPos = anim.menuTotalGemsCounter.transform.position;
            anim.gameOverGemsLabel.transform.position = Vector3.Lerp(startPos, goalPos, anim.gemCounterMoveSpeed.Evaluate(timer));
            anim.gameOverGemsLabel.transform.localScale = Vector3.one * Mathf.Lerp(1, 0.2f, anim.gemCounterScaleOut.Evaluate(timer));
            anim.gameOverGemsLabel.alpha = Mathf.Lerp(1, 0, anim.gemCounterAlphaOut.Evaluate(timer));
            yield return 0;
        }

        anim.gameOverGemsLabel.alpha = 0;

        // Saving the gems starts the total counter counting; the loop waits for it to finish.
        SaveManager.instance.SaveGems(gems);
        while (anim.menuTotalGemsCounter.IsCounting && !skipGameOverScreen)
        {
            yield return 0;
        }

        // Resumes the clip and plays the cart's Die state.
        cutsceneAnimator.speed = 1f;

        cart.localPosition = Vector3.zero;
        Animator cartAnim = cart.GetComponent<Animator>();
        
        cartAnim.Play("Die");
        timer = 0;
        while (timer < 1 && !skipGameOverScreen)
        {
            timer += Time.deltaTime / cartLandDuration;
            yield return 0;
        }

        // The dwarf whose niceName is Happy plays the Shield line, others play Impact; neither
        // plays when the sequence is skipped.
        CartBase c = cart.GetComponent<MenuDwarf>().connectedDwarf;
        if (!skipGameOverScreen)
        {
            if (c.niceName == "Happy")
            {
                SoundManager.PlayDialog("Shield", cart.GetComponent<MenuDwarf>().connectedDwarf, true);
            } else {
                SoundManager.PlayDialog("Impact", cart.GetComponent<MenuDwarf>().connectedDwarf, true);
            }
        }
        timer = 0;

        // The distance label jumps to its target and fades in over gemFlyDuration.
        anim.gameOverDistanceLabel.transform.position = anim.distanceCounterTargetPosition;

        while (timer < 1 && !skipGameOverScreen)
        {
            anim.gameOverDistanceLabel.alpha = Mathf.Lerp(0, 1, anim.distanceCounterAlphaIn.Evaluate(timer));
            timer += Time.deltaTime / gemFlyDuration;
            yield return 0;
        }
        if (!skipGameOverScreen)
        {
            cartAnim.CrossFade("Stationary", 0.5f);
        }

        timer = 0;
        while (timer < 1 && !skipGameOverScreen)
        {
            timer += Time.deltaTime / watchRecordDuration;
            yield return 0;
        }

        // Final values are set after the loops, so a skip still leaves the distance label fully
        // shown.
        anim.gameOverDistanceLabel.alpha = 1;
        anim.gameOverDistanceLabel.transform.position = anim.distanceCounterTargetPosition;
        anim.gameOverDistanceLabel.transform.localScale = Vector3.one;
        timer = 0;

        // The record is saved only when beaten.
        if (distance > SaveManager.instance.Record)
        {
            SaveManager.instance.SaveRecord(distance);
        }

        // Skipping cuts off whichever end-game sound was chosen.
        if (skipGameOverScreen)
        {
            SoundManager.StopSound("SFX/General/EndGame/HighGemCount");
            SoundManager.StopSound("SFX/General/EndGame/MediumGemCount");
            SoundManager.StopSound("SFX/General/EndGame/LowGemCount");
        }

        dwarfSelector.Reclaim(cart);

        dwarfSelector.Enable();

        // Cleared so that a fresh press is needed to skip the mission and lamp phases.
        skipGameOverScreen = false;
        yield return 0;
        yield return 0;
        cartAnim.Play("Stationary");
        cutsceneAnimator.Play("Idle");
        // Buttons are unfrozen only while missions are evaluated, then frozen again.
        Freeze(false);
        if (MissionHandler.Instance.MissionWasCompleted)
        {
            yield return MissionHandler.Instance.EvaluateMissions(true);
            skipGameOverScreen = false;
        }
        Freeze(true);

        //lamp on
        timer = 0;
        dwarfSelector.ShowUnselected(lampOnDuration);
        while (timer < 1 && !skipGameOverScreen)
        {
            timer += Time.deltaTime / lampOnDuration;
            yield return 0;
        }

        // Brings the menu panel's contents back in, sets the menu state, removes the touch
        // handlers and restores wrapping.
        TweenPanel("MenuPanel", true, 0.3f);
        skipGameOverScreen = false;
        GameManager.instance.SetState(GameManager.GameState.Menu);

        InputManager.onLeftSidePress -= Touched;
        InputManager.onRightSidePress -= Touched;

        dwarfSelector.wrap = oldWrap;
        Freeze(false);

        SaveManager.instance.SaveAchievementProgress();

        // The shop banner is offered after each game over until Candy Package is bought.
        if (!InAppPurchaseHandler.Instance.IsIAPPurchased("Candy Package"))
        {
            FlurryHandler.TrackPageView("IAPPopupPanel", true);
            StartCoroutine(ShowShopBanner());
        }
    }

    /// <summary>
    /// Set by ShowShopBanner and cleared by HideShopBanner, so each one's loop stops once the other
    /// starts.
    /// </summary>
    bool showingShopBanner;

    public TweenPosition shopBannerTween;
    public GameObject shopBannerPanel;
    float shopBannerDuration = 10f;

    /// <summary>
    /// Slides the banner in and keeps it up for shopBannerDuration seconds, 10 by default, unless
    /// hidden earlier, then starts hiding it.
    /// </summary>
    IEnumerator ShowShopBanner()
    {
        shopBannerTween.PlayForward();
        shopBannerPanel.SetActive(true);
        showingShopBanner = true;

        float t = 0;
        while (t < 1f && showingShopBanner)
        {
            t += Time.deltaTime / shopBannerDuration;
            yield return null;
        }
        StartCoroutine(HideShopBanner(false));
    }

    /// <summary>
    /// Slides the banner out. With instant true the wait is skipped and the panel is deactivated at
    /// once; otherwise it waits the tween's duration and leaves the panel active if ShowShopBanner
    /// began meanwhile.
    /// </summary>
    IEnumerator HideShopBanner(bool instant)
    {
        shopBannerTween.PlayReverse();
        float t = 0;

        if (instant)
        {
            t = 1f;
        }

        showingShopBanner = false;
        while (t < 1f && !showingShopBanner)
        {
            t += Time.deltaTime / shopBannerTween.duration;
            yield return null;
        }

        // to check for instant show
        if (!showingShopBanner)
        {
            shopBannerPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike Tween, only reaches tween components on active objects, and throws for unregistered
    /// names.
    /// </summary>
    void TweenPanel(string panel, bool forward, float time)
    {
        TransitionTween[] panelTweens = panels[panel].GetComponentsInChildren<TransitionTween>();
        foreach (TransitionTween t in panelTweens)
        {
            t.Tween(forward, time);
        }
    }

    public MenuAnimationData anim;
    
    
    /// <summary>
    /// Labels, counters and curves for the game-over tally; each curve is evaluated with a 0 to 1
    /// phase timer.
    /// </summary>
    [System.Serializable]
    public class MenuAnimationData
    {
        public UILabel gameOverGemsLabel;
        public UIWidget gameOverDistanceLabel;
        public GemCounter menuTotalGemsCounter;
        public RecordKeeper menuRecordLabel;
        public AnimationCurve gemCounterAlphaIn;
        public AnimationCurve gemCounterAlphaOut;
        public AnimationCurve gemCounterScaleOut;
        public AnimationCurve gemCounterMoveSpeed;

        public AnimationCurve distanceCounterScaleIn;
        public AnimationCurve distanceCounterMoveIn;
        public AnimationCurve distanceCounterAlphaIn;
        public AnimationCurve distanceCounterMoveOut;
        public Vector3 distanceCounterTargetPosition;
        
    }
    /// <summary>
    /// Gems represented by each lit sprite; see the calculation in GameOverRoutine.
    /// </summary>
    public int gemsPerGameOverGem = 10;

    /// <summary>
    /// Gem sprites in the order they light up.
    /// </summary>
    public UISprite[] gameOverGemPrio;

    #endregion

    /// <summary>
    /// Panel GameObjects keyed by name, filled in Awake.
    /// </summary>
    private Dictionary<string, GameObject> panels;

    /// <summary>
    /// Hooked to the input side-press events only during GameOverRoutine.
    /// </summary>
    public void Touched() { skipGameOverScreen = true; }

    /// <summary>
    /// Buttons Freeze toggles: the active ones found in Awake plus any added by RegisterButtons.
    /// </summary>
    UIButton[] buttons;

    /// <summary>
    /// Switches the additive tab: nothing happens if it is already open, otherwise the current tab
    /// is brought out over outTime and, after that delay, the new one is brought in as a registered
    /// tab. An empty name only closes the current tab.
    /// </summary>
    public void OpenTab(string panel, float inTime = 0, float outTime = 0, bool fade = false)
    {
        if (CurrentTab == panel)
        {
            return;
        }
        BringOutPanel(CurrentTab, outTime, fade);
        if (panel != string.Empty)
        {
            Delayer.DelaySeconds(outTime, () => { BringInPanel(panel, inTime, true); });
        } else
        {
            CurrentTab = string.Empty;
        }
    }

    public void RefreshCurrentTab(float openTime, float closeTime)
    {
        // The name is captured first, so a tab change during closeTime does not alter which panel
        // reopens.
        string tab = CurrentTab;
        BringOutPanel(tab, closeTime);
        Delayer.DelaySeconds(closeTime, () => { BringInPanel(tab, openTime, true); });
    }

    /// <summary>
    /// Only while the in-game panel is current and time is not already stopped, presses the pause
    /// button and its transition button on the next frame.
    /// </summary>
    public void AutoPause()
    {
        if (currentPanel == "IngamePanel" && Time.timeScale != 0)
        {
            PauseButton pause = panels[currentPanel].GetComponentInChildren<PauseButton>();
            MenuTransitionButton trans = pause.GetComponent<MenuTransitionButton>();

            Delayer.DelayOneFrame(()=> {
                pause.OnPress(true);
                trans.OnPress(true);
            });
        }
    }

    public GameObject pauseButton;

    public TweenAlpha fadeTween;

    MenuSnowParticleSystem snowParticleSystem;

    public UIWidget dialogWindow;
    public UILabel dialogText;

    public Animator cutsceneAnimator;

    /// <summary>
    /// Characters to keep rendered into each dynamic font's texture.
    /// </summary>
    public FontConstant[] fontConstants;

    [System.Serializable]
    public class FontConstant
    {
        public Font font;
        public string characters;
        public int size;
        public FontStyle style;
    }

    /// <summary>
    /// Requests the glyphs every frame so they stay in the font textures. Pressing S also toggles
    /// the shop banner.
    /// </summary>
    void Update()
    {
        foreach (FontConstant fontConst in fontConstants)
        {
            fontConst.font.RequestCharactersInTexture(fontConst.characters, fontConst.size, fontConst.style);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            if (!showingShopBanner)
            {
                StartCoroutine(ShowShopBanner());
            } else {
                StartCoroutine(HideShopBanner(false));
            }
        }
    }

    /// <summary>
    /// Runs at the end of each frame, so BringOutRoutine only sees bring-ins from the frame it
    /// checks.
    /// </summary>
    void LateUpdate()
    {
        latestPanel = string.Empty;
    }
}
