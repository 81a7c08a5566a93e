using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Corresponds holding any game-persistent data that needs to be accessed easily. Created to run on Awake, so that classes its referencing
/// can store that reference in start.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// A second copy destroys its own GameObject and returns, so the first instance stays the only
    /// one and the event subscription below is never doubled.
    /// </summary>
    void Awake()
    {
        if(mInstance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        
        instance = this;
        Application.targetFrameRate = 60;

        // Paired with the unsubscribe in OnDestroy; without it the static event would keep a
        // destroyed manager alive and call into it.
        PlayerController.postAfterFirstModule += ConsumablesSelected;
        
        Shader.WarmupAllShaders();   
    }

    //---------------------------------------------------------    SINGLETON    ---------------------------------------------------------

    private static GameManager mInstance = null;
    public static GameManager instance
    {
        get
        {
            // Lazy creation from the "GameManager" prefab in Resources, so any caller reaching
            // this before Awake still gets an instance.
            if (mInstance == null)
            {
                GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("GameManager"), Vector3.zero, Quaternion.identity);
                mInstance = go.GetComponent<GameManager>();
                go.name = "GameManager";
            }
            return mInstance;
        }
        private set
        {
            mInstance = value;
        }
    }
    
    //---------------------------------------------------------    DELEGATES    ---------------------------------------------------------
    public static event ScoreUpdate onScoreUpdate;
    public static event ScoreUpdate onMultiplierUpdate;
    public static event DistanceUpdate onDistanceUpdate;
    public static event SpecialUpdate onSpecialUpdate;
    public static event GameManagerEvent onPreStartGame;
    public static event GameManagerEvent onStartGame;
    public static event GameManagerEvent onPostStartGame;
    public static event GameManagerEvent onGameEnd;
    public static event GameManagerEvent onOpenMenu;
    
    public delegate void ScoreUpdate(int score);
    public delegate void DistanceUpdate(int score);
    public delegate void SpecialUpdate(float specialPower);
    public delegate void GameManagerEvent();
    
    //---------------------------------------------------------    MEMBERS    ---------------------------------------------------------

    public enum GameState
    {
        Ingame,
        Menu,
        GameOver
    }
    
    // these are read-only from the outside but read/write from within this class
    float shoutMeter = 0f;
    /// <summary>
    /// Exponential decay per second: with 0.5 the meter halves every second, so 20 gems drops to 10
    /// after one second and to 5 after two.
    /// </summary>
    float shoutDissolve = 0.5f;     // percentage per second
    float shoutRequired = 15f;      // coin amount required to trigger Shields' comment
    
    bool doubleGems = false;

    GameState currentState = GameState.Menu;

    float lastStartTime = 0f;

    int score = 0;
    float distance = 0;
    float special = 0;
    int gemMultiplier = 0;

    public float doublerDistance;
    public float triplerDistance;

    bool scheduleTriumphVA = false;

    //---------------------------------------------------------    VALUES    ---------------------------------------------------------
    
    public bool DoubleGems
    {
        get
        {
            return doubleGems;
        }
    }

    public bool GemMultiplierActive
    {
        get
        {
            return (gemMultiplier != 0);
        }
    }
    
    //---------------------------------------------------------    METHODS    ---------------------------------------------------------
    
    // when destroyed, reset instance
    void OnDestroy()
    {
        PlayerController.postAfterFirstModule -= ConsumablesSelected;
        
        if (instance == this)
        {        
            instance = null;
        }
    }

    /// <summary>
    /// Update loop.
    /// </summary>
    void Update()
    {
        // Frame-rate independent decay, since Pow(0.5, dt) multiplied over a second's worth of
        // frames gives 0.5 whatever the frame rate.
        shoutMeter *= Mathf.Pow(shoutDissolve, Time.deltaTime);

        if (shoutMeter >= shoutRequired)
        {
            shoutMeter = 0;
            SoundManager.PlayDialog("Gems", PlayerController.Instance.ActiveCart, false);
        }
    }
    
    // Methods

    /// <summary>
    /// Add Score
    /// </summary>
    /// <param name="score">
    /// A <see cref="System.Int32"/>
    /// </param>
    public void AddScore(int score)
    {
        // The dialog meter counts raw gems before doubling, so Double Gems does not make the
        // comment trigger more often.
        shoutMeter += (float)score;

        if (doubleGems)
            score *= 2;
                                                
        // Mission progress is fed the doubled amount.
        if (MissionHandler.Instance)
        {
            MissionHandler.Instance.AddProgress(0, score);
        }
        
        this.score += score;
        if (onScoreUpdate != null) onScoreUpdate(this.score); // invoke the event
    }
    
    /// <summary>
    /// Resets the score.
    /// </summary>
    public void ResetScore()
    {
        score = 0;
        if (onScoreUpdate != null) onScoreUpdate(score); // invoke the event
    }

    /// <summary>
    /// Sets the distance that's displayed ingame, and raises the Gem Multiplier if active.
    /// </summary>
    /// <param name="distance">
    /// A <see cref="System.Single"/>
    /// </param>
    public void SetDistance(float distance)
    {
        // Only forward progress counts; a smaller or equal distance is ignored entirely, so no
        // events fire and missions see no decrease.
        if (distance > this.distance)
        {
            if (GemMultiplierActive)
            {
                // Checked before the doubler so a single large jump past both thresholds goes
                // straight to x3; the "!= 3" and "< 2" checks keep the sound and event from
                // repeating every frame.
                if (distance >= triplerDistance && gemMultiplier != 3)
                {
                    gemMultiplier = 3;
                    SoundManager.PlaySoundEvent("SFX/General/MultiplierIncrease");
                    if (onMultiplierUpdate != null) onMultiplierUpdate(3);
                }
                else if (distance >= doublerDistance && gemMultiplier < 2)
                {
                    gemMultiplier = 2;
                    SoundManager.PlaySoundEvent("SFX/General/MultiplierIncrease");
                    if (onMultiplierUpdate != null) onMultiplierUpdate(2);
                }
            }
            
            if (MissionHandler.Instance)       // track total distance in this session via Mission Progress
            {
                MissionHandler.Instance.CompareProgress(3, distance);      
                MissionHandler.Instance.CompareProgress(6, distance);
                
                // Mission 11 only advances while no gems have been scored in this run.
                if (score == 0)
                    MissionHandler.Instance.CompareProgress(11, distance);
                
                if (noKills)
                    MissionHandler.Instance.CompareProgress(13, distance);
            }
            
            this.distance = distance;
            if (onDistanceUpdate != null) onDistanceUpdate((int)this.distance); // invoke the event
        }        
    }
    
    /// <summary>
    /// Resets the distance.
    /// </summary>
    public void ResetDistance()
    {
        distance = 0;
        if (onDistanceUpdate != null) onDistanceUpdate((int)distance);         // invoke the event
    }

    //---------------------------------------------------------    SPECIAL    ---------------------------------------------------------
    
    /// <summary>
    /// Add to the special bar
    /// </summary>
    public void AddSpecial(float special)
    {
        // Kept within 0 to 1; while flying it is further capped at 0.9, so the bar can never read
        // full in that state.
        this.special = Mathf.Clamp01(this.special + special);
        
        // Prevents the level from filling up when flying with Samm
        if (PlayerController.Instance.IsFlying)
            this.special = Mathf.Clamp(this.special, 0f, 0.9f);
        
        if (onSpecialUpdate != null) onSpecialUpdate(this.special); // invoke the event
    }
    
    public void ResetSpecial()
    {
        special = 0f;
        if (onSpecialUpdate != null) onSpecialUpdate(special); // invoke the event
    }
    
    public void Death()
    {
        // Stopping first means a second Death call restarts the routine rather than running two
        // overlapping copies; the string form is needed for StopCoroutine to find it.
        StopCoroutine("DeathRoutine");
        StartCoroutine("DeathRoutine");
    }
    
    /// <summary>
    /// Run the Death and transition out from ingame
    /// </summary>
    public IEnumerator DeathRoutine()
    {
        if(MissionHandler.Instance && distance < 300)
            MissionHandler.Instance.AddProgress(4, 1); // if the player died within the first 300m, track the event
        
        // Set before onGameEnd fires so listeners already see Playing as false.
        currentState = GameState.GameOver;
        
        if (onGameEnd != null) onGameEnd(); // invoke the event
        
        ModuleManager.Instance.CurrentEnvironmentIndex = -1;
        
        MissionHandler.Instance.AddProgress(3, distance);
        
        MissionHandler.Instance.SaveProgress();         
        GUIManager.instance.BringOutPanel(GUIManager.instance.CurrentPanel, 0.3f, true);
        
        // Environments are unloaded only after the ingame UI has had time to leave.
        yield return new WaitForSeconds(0.3f); // buffer for the ingame UI to go out 
        
        AssetManager.instance.UnloadCurrentEnvironment();
        AssetManager.instance.UnloadPreloadedEnvironment();
        AssetManager.instance.UnloadOldEnvironment();
        
        yield return new WaitForSeconds(0.3f); // buffer for the environment to be assigned 
        
        // The multiplier is applied once, to the final score, after gameplay ends; e.g. 120 gems
        // at x3 tallies as 360.
        if (GemMultiplierActive)
        {
            score *= gemMultiplier;
            if (onScoreUpdate != null) onScoreUpdate(score); // invoke the event
        }                
        
        // Runs after the multiplier so mission progress receives the multiplied score.
        MissionHandler.Instance.AddProgressA(0, score);
        
        // Track the session-length at the end of the game
        FlurryHandler.TrackTimeEvent("session", Time.time - lastStartTime);
        
        GUIManager.instance.GameOverTally(score, distance);
        CartCamera.Instance.ResetPosition();
        
        if (GUIManager.instance.SnowParticleSystem != null)
            GUIManager.instance.SnowParticleSystem.GameStateChange(false);
        
        yield return 0;
    }
        
    /// <summary>
    /// Run this routine to abandon the game
    /// </summary>
    public Coroutine AbandonGame()
    {
        return StartCoroutine(AbandonRoutine());
    }
    
    /// <summary>
    /// Each unload is yielded in turn, so they run one after another, and progress is saved only
    /// after all three finish.
    /// </summary>
    IEnumerator AbandonRoutine()
    {
        if (onGameEnd != null) onGameEnd(); // invoke the event
        
        PauseButton.paused = false;
        PlayerController.Instance.ActiveCart.CancelSpecial();
        
        SaveManager.instance.SaveAchievementProgress();
        
        GUIManager.instance.HideCloudsInstant();
        PlayerController.Instance.StopPlaying();
        
        ModuleManager.Instance.ReleaseAllModules();
                
        yield return AssetManager.instance.UnloadCurrentEnvironment();
        ModuleManager.Instance.CurrentEnvironmentIndex = -1;
        
        yield return AssetManager.instance.UnloadOldEnvironment();
        yield return AssetManager.instance.UnloadPreloadedEnvironment();
        
        MissionHandler.Instance.SaveProgress();
    }
    
    /// <summary>
    /// Sets the current game state to mainmenu
    /// </summary>
    public void SetMenuState()
    {
        // Music changes and onOpenMenu fire only when arriving from another state, so repeated
        // calls while already in the menu don't restart the music.
        if (currentState != GameState.Menu)
        {
            if (onOpenMenu != null) onOpenMenu(); // invoke the event
            
            Delayer.DelayOneFrame(delegate() { // finish some setup before proceeding
                
                // audio
                SoundManager.PlaySoundEvent("Music/MainMenu");
                SoundManager.StopSound("Music/Game");
                SoundManager.StopSound("Music/HappySpecial");
            });
        }        

        // During game over the state is left unchanged here.
        if (currentState != GameState.GameOver) // during game over this is set (also) in GameOverTally() 
        {
            currentState = GameState.Menu;
            CartManager.instance.dwarfSelector.Enable();
        }
		
		FlurryHandler.ReportToServer();
    }

    public void SetState(GameState state)
    {
        currentState = state;
    }    
    
    /// <summary>
    /// Turn the menus off, set it to gameplay mode, turn the ingame menus on and run the gamestart routine
    /// </summary>
    public Coroutine DoStartGame(bool quickLoadEnvironment = false)
    {
        // audio
        SoundManager.PlaySoundEvent("Music/Game");        
        SoundManager.StopSound("Music/MainMenu");
             
        MissionHandler.Instance.PlayerHasSeenMissionsRecently = false;
             
        return StartCoroutine(StartRoutine(quickLoadEnvironment));
    }
    
    /// <summary>
    /// The game start sequence (gui + environment start). This will also load the first environment while Samm is still in the station.
    /// </summary>
    IEnumerator StartRoutine(bool quickLoadEnvironment)
    {
        // GUI input is frozen for the whole start sequence and released only after the ingame
        // panel is brought in.
        GUIManager.instance.Freeze(true);
        
        if (quickLoadEnvironment)
        {
            AssetManager.instance.LoadEnvironment(ModuleManager.Instance.startEnvironmentIndex);
            yield return null;
        }

        currentState = GameState.Ingame;
        
        // A saved value of 0 means no multiplier; any nonzero value only enables it and is
        // replaced by 1 below, with SetDistance raising it to 2 and 3.
        gemMultiplier = SaveManager.instance.GetGemMultiplier(); // fetch the multiplier from save
        // Reset per run so mission 13 in SetDistance only counts runs without kills.
        noKills = true;
        
        lastStartTime = Time.time;
        Time.timeScale = 1.0f;
        
        if (GemMultiplierActive)
        {
            gemMultiplier = 1; // start at the default multiplier (x1)
            if (onMultiplierUpdate != null) onMultiplierUpdate(1); // invoke the event
        }
                
        FlurryHandler.TrackGameEvent("ingame", "game_Started","n/a");
        
        // invoke the events
        if (onPreStartGame != null) onPreStartGame();
        if (onStartGame != null) onStartGame();
        if (onPostStartGame != null) onPostStartGame();
        
        GUIManager.instance.BringInPanel("IngamePanel", 0.5f, false, true, true);
        GUIManager.instance.Freeze(false);
    }
    //-------------------    GETTERS    ------------------- //

    public bool Playing
    {
        get
        {
            return (currentState == GameState.Ingame);
        }
    }
    
    /// <summary>
    /// Runs when the player passes the first module; Double Gems is re-read then, so it applies
    /// from that point of each run.
    /// </summary>
    void ConsumablesSelected()
    {
        doubleGems = InAppPurchaseHandler.Instance.IsIAPActive("Double Gems");
        
        if (doubleGems)
            MissionHandler.Instance.AddOrthogonalProgressA(14, 3, true);
    }
    
    public int GetScore()
    {
        return score;
    }
    
    public GameState CurrentState
    {
        get
        {
            return currentState;
        }
    }
    
    public bool noKills { get; set; }
}
