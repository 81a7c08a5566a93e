/*
 * Runs a side-scrolling rail-cart game: each physics step follows the current spline at a speed
 * set by slope, friction and the minimum/maximum speed values, or moves the cart through the air
 * and checks the current module for a spline to land on. Touch and keyboard input only set flags
 * (jump, holdingJump) or call switch and special routines, and FixedUpdate reads those flags.
 * StartGame resets all run state, builds the cart chain and places the first two modules, and
 * PlaceModule then moves a previous/current/next module window forward whenever the player passes
 * the current module's end. Each tuning value is taken from the override fields first, then from
 * the double-cart settings while a following cart is attached, then from the serialized defaults.
 * A collision or a fall costs the active cart and promotes the following cart, and when no
 * following cart is left DeathRoutine ends the run.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Controller for the player.
/// </summary>
public class PlayerController: MonoBehaviour {
	[Serializable]
	public class DoubleCartSettings {
		/// <summary>
		/// When set, the matching curve below replaces the base speed curve. It is sampled at the
		/// time since the last cart was added, divided by secondsUntilMaximumSpeed.
		/// </summary>
		public bool useMinCurve;
		public bool useMaxCurve;
		public AnimationCurve minSpeedOverTime;
		public AnimationCurve maxSpeedOverTime;
		public float acceleration = -1;
		public float deceleration = -1;
		public float friction = -1;
		public float jumpStrength = -1;
		public float jumpExtendTime = -1;
		/// <summary>
		/// Gravity may be negative, so this uses -1000 as its "unset" marker, and Gravity only
		/// treats values of -500 or more as set.
		/// </summary>
		public float gravity = -1000;
		public float maxFallSpeed = -1;
	}

	[Serializable]
	public class SoundEvents {
		public string land;
		public string rail;
		public string stopRail;
		public string jump;
		public string attach;
		public string jelloJump;
		public string doubleJump;
		public string parachuteOpen;
		public string landingBoost;
		public string brakes;
		public string gemGrow;
		public string steamBoost;
		public string spikeWheels;
		public string gameOver;
		public string bullJump;
		public string bullLand;
		public string bullRail;
		public string bullAttack;

		//Dialog
		public string record = "Record";
		public string impact = "Impact";
		public string superJump = "SuperJump";
		public string shield = "Shield";
		public string noShield = "NoShield";
	}

	[Serializable]
	public class IAPData {
		public float parachuteFallSpeed;
		/// <summary>
		/// Applied per second in AirFriction. With 0.8 the horizontal air speed drops to 80% after
		/// one second under an open parachute, but never below MinimumSpeed.
		/// </summary>
		public float parachuteSlowdownSpeed = 0.8f;
		public LayerMask jewelMask;
		/// <summary>
		/// Horizontal offset ahead of the player of the 1-unit-wide, 30-unit-tall strip that the
		/// magic lens scans for a jewel to grow.
		/// </summary>
		public float jewelGrowDistance;
		/// <summary>
		/// Multiplied by the frame delta to give the chance of a scan in one step: 0.5 per second
		/// at a 0.02 s step is a 1% chance.
		/// </summary>
		public float jewelGrowChancePerSecond;
		public float jewelSize;
		public float jewelGrowTime;
		public float bigJewelValueMultiplier;
		/// <summary>
		/// Radius of the circle around the player in which unopened chests are opened every step
		/// once the chest opener is active.
		/// </summary>
		public float chestOpenDistance = 5;

		/// <summary>
		/// Shapes the launch when jumping. jumpNormalFactorX trades horizontal speed against the
		/// cart's nose height, and jumpNormalFactorY times jumpSpeedFactor turns slope and speed
		/// into extra upward strength.
		/// </summary>
		public float jumpNormalFactorX;
		public float jumpNormalFactorY;
		public float jumpSpeedFactor;
		public float jumpHeightDiff;
		public float jumpHeightDiff2;

		/// <summary>
		/// Replaces the clamped rail speed outright while the speed demon is active, sampled at the
		/// time since the run started divided by secondsUntilMaximumSpeed.
		/// </summary>
		public AnimationCurve speedDemonSpeed;

		public float steamEngineAcceleration;

		/// <summary>
		/// The boost needs more than landBoostMinTime in the air, and the speed added grows up to
		/// landBoostMaxTime, which is also the cap on the airborne timer.
		/// </summary>
		public float landBoostMinBoost = 3;
		public float landBoostMaxBoost = 6;
		public float landBoostMinTime = 1;
		public float landBoostMaxTime = 2;

		/// <summary>
		/// Seconds after landing on a rail during which a jump also gets jelloBoost.
		/// </summary>
		public float jelloWindow = 0.1f;
		public float jelloBoost = 3;

		/// <summary>
		/// Head-start flight: horizontal speed, rate at which height eases toward the module end,
		/// sine wobble size and rate, the x where boosted flight ends, and a vertical offset.
		/// </summary>
		public float flyingX;
		public float flyingYAdjust;
		public float flyingYTurbulenceDist;
		public float flyingYTurbulenceSpeed;
		public float flyingDistance;
		public float flyingYOffset;

		//Gameplay Prefabs
		public GameObject parachutePrefab;
		public GameObject magicJewelPrefab;
		public GameObject brakesPrefab;
		public GameObject doubleJumpPrefab;
		public GameObject jewelStickPrefab;
		public GameObject magicLensPrefab;
		public GameObject plowPrefab;
		public GameObject speedDemonPrefab;
		public GameObject spikeWheelsPrefab;
		public GameObject steamEnginePrefab;
		public GameObject landingBoostPrefab;
		public GameObject jelloJumpPrefab;

		//Sticker Prefabs
		public GameObject stickerPrefab1;
		public GameObject stickerPrefab2;
		public GameObject stickerPrefab3;
	}

	[SerializeField]
	private ModuleManager moduleManager;
	[SerializeField]
	private Transform followCartParent, activeCartParent;
	[SerializeField]
	private Transform[] extraCartParents;
	/// <summary>
	/// secondsUntilMaximumSpeed turns elapsed seconds into the curve input. debug_StartSeconds is
	/// added to startTime and shifts the speed-demon curve.
	/// </summary>
	[SerializeField]
	private float secondsUntilMaximumSpeed, debug_StartSeconds;
	[SerializeField]
	private float acceleration = 1, deceleration = 0.5f, friction = 0.95f;
	[SerializeField]
	private AnimationCurve minSpeedOverTime, maxSpeedOverTime;
	[SerializeField]
	private float absoluteMaxSpeed;
	[SerializeField]
	private float rotationSpeed = 14, airRotationSpeed = 8;
	[SerializeField]
	private float jumpStrength = 14;
	[SerializeField]
	private float jumpExtendTime = 0.5f;
	[SerializeField]
	private float gravity = 20;
	[SerializeField]
	private float maxFallSpeed = 10;
	/// <summary>
	/// Length in seconds of the window after a landing or an obstacle bounce in which a jump still
	/// counts as a grounded jump.
	/// </summary>
	[SerializeField]
	private float groundedThreshold = 0.5f;
	[SerializeField]
	private float collisionInvincibilityTime = 2;
	/// <summary>
	/// Launch velocity (x, y) used when the fall rescue finds no rail to fly to.
	/// </summary>
	[SerializeField]
	private Vector2 jumpFromAbyssStrength;
	/// <summary>
	/// How far below the current module's lowest point the cart may drop before the following cart
	/// takes over or the debug rescue starts.
	/// </summary>
	[SerializeField]
	private float followCartSnapOffDepth = 5;
	/// <summary>
	/// Depth below the module's lowest point at which a cart with no follower (or with fall rescue
	/// off) dies.
	/// </summary>
	[SerializeField]
	private float deathDepth = 10;
	[SerializeField]
	private bool fallRescue;
	[SerializeField]
	private bool blinkWhileInvincible;
	[SerializeField]
	private bool enableSwitching;
	[SerializeField]
	private AnimationCurve blinkCurve;

	public Transform speedShield;
	private TrailRenderer shieldTrail;
    /// <summary>
    /// The shield appears above gainShieldSpeedThreshold. Dropping below loseShieldSpeedThreshold
    /// starts a loseShieldDelay countdown that shrinks it away.
    /// </summary>
    public float gainShieldSpeedThreshold, loseShieldSpeedThreshold, loseShieldDelay;
	private float timeSpentShielded;
	
	[SerializeField]
	private Transform recordPost, multiplierPost;
	[SerializeField]
	private CameraShake landingBoostCameraShake;
	/// <summary>
	/// These scale how much vertical landing speed turns into rail speed, losing speed on uphill
	/// landings and gaining it on downhill ones.
	/// </summary>
	[SerializeField]
	private float landingSpeedFactorUphill;
	[SerializeField]
	private float landingSpeedFactorDownhill;
	/// <summary>
	/// Extra height added along the rescue path, sampled with the path progress from 0 to 1.
	/// </summary>
	[SerializeField]
	private AnimationCurve rescueCurve;

	/// <summary>
	/// The modules the record and multiplier posts sit on, so that releasing those modules also
	/// clears the posts.
	/// </summary>
	private Module recordPostModule, multiplierPostModule;

	private CartObstacleHandler coh;
	private CartPickupHandler pickupHandler;

	/// <summary>
	/// Null whenever the cart is not on a rail: in the air, flying, or under an override.
	/// </summary>
	private ModuleSpline currentSpline;
	private Module currentModule, previousModule, nextModule;
	/// <summary>
	/// Parameter along currentSpline, normally in [0,1]. CalculateMovement lets it go past 1 for a
	/// moment to move on to the next rail.
	/// </summary>
	private float passedTime;
	private Vector3 lastPosition;
	/// <summary>
	/// Horizontal and vertical air velocity, used only while currentSpline is null.
	/// </summary>
	private float jumpVelocityX, jumpingVelocity;
	private Vector3 lastVelocity;
	private float currentSpeed;
	/// <summary>
	/// passedTime wrapped into [0,1), used for the position and orientation on the rail.
	/// </summary>
	private float currentClampedParam;

	/// <summary>
	/// Scratch transform whose rotation is set to a spline orientation so its up and forward
	/// vectors can be read.
	/// </summary>
	private Transform referenceTransform;

	/// <summary>
	/// The special meter only fills while specialAvailable is set. A cooldown of infinity makes
	/// each fill step add zero until StartGame sets the cart's real cooldown.
	/// </summary>
	private bool specialAvailable = true;
	private float specialCooldown = float.PositiveInfinity;

	private bool wasGrounded;
	private float airTime;

	/// <summary>
	/// Up to five carts queued behind the following cart. They are filled only by the 7D cart and
	/// moved forward by ActivateFollowCart.
	/// </summary>
	private CartBase[] extraCarts = new CartBase[5];
	private bool canSwitch = true, parachuteOpen;

	[SerializeField]
	private Vector3 startPos;

	/// <summary>
	/// One-step jump request: set by DoJump and cleared at the end of FixedUpdate, so a press is
	/// handled in exactly one physics step.
	/// </summary>
	private bool jump;
	private bool wasSteaming;
	private bool doAirRotation, brakesDown;
	/// <summary>
	/// Last meter value from GameManager. DoSpecial needs it to reach 1.
	/// </summary>
	private float special;
	private float collisionInvincibilityTimer;
	/// <summary>
	/// Cap on upward air velocity, set from outside. It is applied after each move, so it limits
	/// the following step.
	/// </summary>
	private float maximumJumpVelocity = float.PositiveInfinity;
	private float loseShieldTimer;

	private bool isInFirstModule;

	private bool flying;
	public static string currentModuleID;
	private float flyStartTime, flySpeed, flyingTurbulenceDist, flyingOffset;

	/// <summary>
	/// When 0 or more, it replaces JumpStrength. ObstacleJump sets it, and the next real jump
	/// resets it to -1.
	/// </summary>
	private float bounceStrength = -1;

	/// <summary>
	/// Boosted launch strength that keeps lifting the cart while jump is held, shrinking each step
	/// until it reaches base strength.
	/// </summary>
	private float tempJumpStrength;
	
	//A bit more complicated than the others, because IAPs can be purchased during gameplay
	private bool spikeWheels, jewelStick, speedDemon, parachute, magicJewel, doubleJump, magicLens, landingBoost,
		steamEngine, plow, brakes, friendBox, jumpJello, chestOpener, gloomRepellant, train7D;

	/// <summary>
	/// Animator state hashes are computed once so gadget animations do not hash strings every
	/// frame.
	/// </summary>
	private int brakesUpID = Animator.StringToHash("Base Layer.Breaks_Up");
	private int brakesDownID = Animator.StringToHash("Base Layer.Breaks_Down");
	private int doubleJumpID = Animator.StringToHash("Base Layer.DoubleJump_Jump");
	private int parachuteOpenID = Animator.StringToHash("Base Layer.Parachute_Open");
	private int parachuteClosedID = Animator.StringToHash("Base Layer.Parachute_Closed");
	private int landingBoostID = Animator.StringToHash("Base Layer.LandingBoostAnim");
	private int useJelloID = Animator.StringToHash("Base Layer.Use");
	private bool hasDoubleJumped;
	private string sparksName = "Sparks1";

	private string speedString = "Speed";
	
	private bool speedShielded;
	private CartBase activeCart, followingCart;
	
	private float lastCartAddTime;
	
	/// <summary>
	/// isPlaying gates Update and FixedUpdate, and dead stays set from the real death until the
	/// next StartGame.
	/// </summary>
	private bool dead, playerControllerOverridden, invulnerable, specialActive, isPlaying, holdingJump, restoreJumpJuiceAfterThisJump;
	/// <summary>
	/// Airborne seconds since the last landing or bounce. It is compared with groundedThreshold to
	/// open the space-jump window.
	/// </summary>
	private float spaceJumpTimer;
	/// <summary>
	/// Seconds of held-jump lift left, refilled from JumpExtendTime on each jump.
	/// </summary>
	private float jumpJuice;
	private float startTime;
	
	private Transform t;

	private float lastJumpStartX;

	/// <summary>
	/// While true, jump and special input is ignored, Gravity returns 0 and the fall checks in
	/// Update are skipped. The rescue coroutine and the head start set it.
	/// </summary>
	public bool byProxy {get;set;}

	/// <summary>
	/// Absolute time, 30 to 60 seconds ahead, when the flying pickup shows up next.
	/// </summary>
	private float timeUntilNextFlyingPickup;

	private bool availableForNewCart = true;

	/// <summary>
	/// Speed granted by the landing boost above the normal maximum. MaximumSpeed clears it once
	/// rail speed falls below the normal cap.
	/// </summary>
	private float temporarySpeed;

	//dc
	public DoubleCartSettings doubleCartSettings;

	//sound
	public SoundEvents sounds;

	private InAppPurchaseHandler iapHandler;
	private bool newRecord;
	private static PlayerController instance;
	public IAPData iapData;

	/// <summary>
	/// Airborne time, capped at landBoostMaxTime, used for the landing boost.
	/// </summary>
	private float timeSinceGrounded;
	/// <summary>
	/// Time spent on the rail since the last landing, used for the jello window.
	/// </summary>
	private float timeSinceAirborne;
	private bool debugInvincible;

	/// <summary>
	/// A value of -1 means "unset": each speed and jump property uses an override only when it is 0
	/// or more.
	/// </summary>
	private float overrideMinimumSpeed = -1;
	private float overrideMaximumSpeed = -1;
	private float overrideAcceleration = -1;
	private float overrideDeceleration = -1;
	private float overrideFriction = -1;

	private float overrideJumpStrength = -1;
	private float overrideJumpExtendTime = -1;
	/// <summary>
	/// Gravity's "unset" marker is -1000 because Gravity accepts any value of -500 or more.
	/// </summary>
	private float overrideGravity = -1000;
	private float overrideMaxFallSpeed = -1;

	public delegate void PlayerStateChange();
	
	public event PlayerStateChange onJump, onLand, onFall, onCollision, onInvulnerable, onVulnerable, onDeath;

	/// <summary>
	/// Static events raised once per run, when the first module is left, with afterFirstModule
	/// raised before postAfterFirstModule.
	/// </summary>
	public static event PlayerStateChange afterFirstModule, postAfterFirstModule;

	/// <summary>
	/// CartObstacleHandler
	/// </summary>
	/// <value>COH</value>
	public CartObstacleHandler COH {
		get {
			return coh;
		}
	}

	public bool canJump { get; set;}

	public bool parachuteBlocked {get;set;}
	public bool jelloBlocked {get;set;}
	public bool doubleJumpBlocked {get;set;}
	public bool isBull {get;set;}

	public bool IsFlying {
		get {
			return flying;
		}
	}

	public bool SpeedDemonIAP {
		get {
			return speedDemon;
		}
	}

	/// <summary>
	/// The plow gadget flag counts as the shield, and outside code can clear or set it here.
	/// </summary>
	public bool Shielded {
		get {
			return plow;
		}
		set {
			plow = value;
		}
	}

	public float TravelSpeed {
		// On a rail this is the rail speed. In the air it is the horizontal part of the measured
		// velocity.
		get {
			if (currentSpline != null) {
				return currentSpeed;
			} else {
				return lastVelocity.x;
			}
		}
	}

	public CartBase ActiveCart {
		get {
			return activeCart;
		}
	}

	public bool AutoOpenChests {
		// The chest auto-opens under any protection: invulnerability, the debug flag, the plow or
		// the speed shield.
		get {
			return invulnerable || debugInvincible || plow || speedShielded;
		}
	}

	public bool AvailableForNewCart {
		get {
			return availableForNewCart;
		}
		set {
			availableForNewCart = value;
		}
	}

	#region Final values
	/// <summary>
	/// Gets the minimum speed.
	/// </summary>
	/// <value>The minimum speed.</value>
	public float MinimumSpeed {
		// Example: with a follower, useMinCurve set and no override, 10 s after the cart was added
		// with secondsUntilMaximumSpeed 20, the curve is read at 0.5. Otherwise the base curve is
		// read only at 0, giving its starting value.
		get {
			if(overrideMinimumSpeed >= 0) {
				return overrideMinimumSpeed;
			} else if(followingCart != null && doubleCartSettings.useMinCurve) {
				return doubleCartSettings.minSpeedOverTime.Evaluate((Time.time - lastCartAddTime) / secondsUntilMaximumSpeed);
			}
			return minSpeedOverTime.Evaluate(0);
		}
	}

	/// <summary>
	/// Gets the maximum speed.
	/// </summary>
	/// <value>The maximum speed.</value>
	public float MaximumSpeed {
		// Reading this property also changes state: temporarySpeed is cleared as soon as rail
		// speed falls below the normal cap. Example: cap 10, boost 14: it returns 14 until speed
		// reaches 9.5, then it clears and returns 10.
		get {
			float max = 0;
			if(overrideMaximumSpeed >= 0) {
				max = overrideMaximumSpeed;
			} else if(followingCart != null && doubleCartSettings.useMaxCurve) {
				max = doubleCartSettings.maxSpeedOverTime.Evaluate((Time.time - lastCartAddTime) / secondsUntilMaximumSpeed);
			} else {
				max = maxSpeedOverTime.Evaluate(0);
			}
			if(currentSpeed < max) temporarySpeed = 0;
			return Mathf.Max(max, temporarySpeed);
		}
	}

	/// <summary>
	/// Gets the acceleration.
	/// </summary>
	/// <value>The acceleration.</value>
	public float Acceleration {
		get {
			if(overrideAcceleration >= 0) {
				return overrideAcceleration;
			} else if(followingCart != null && doubleCartSettings.acceleration >= 0) {
				return doubleCartSettings.acceleration;
			}
			return acceleration;
		}
	}

	/// <summary>
	/// Gets the deceleration.
	/// </summary>
	/// <value>The deceleration.</value>
	public float Deceleration {
		get {
			if(overrideDeceleration >= 0) {
				return overrideDeceleration;
			} else if(followingCart != null && doubleCartSettings.deceleration >= 0) {
				return doubleCartSettings.deceleration;
			}
			return deceleration;
		}
	}

	/// <summary>
	/// Gets the friction.
	/// </summary>
	/// <value>The friction.</value>
	public float Friction {
		get {
			if(overrideFriction >= 0) {
				return overrideFriction;
			} else if(followingCart != null && doubleCartSettings.friction >= 0) {
				return doubleCartSettings.friction;
			}
			return friction;
		}
	}
	
	/// <summary>
	/// Gets the jump strength.
	/// </summary>
	/// <value>The jump strength.</value>
	public float JumpStrength {
		get {
			// An obstacle bounce outranks the overrides, the double-cart settings and the default
			// until the next real jump resets it.
			if(bounceStrength >= 0) {
				return bounceStrength;
			}
			if(overrideJumpStrength >= 0) {
				return overrideJumpStrength;
			} else if(followingCart != null && doubleCartSettings.jumpStrength >= 0) {
				return doubleCartSettings.jumpStrength;
			}
			return jumpStrength;
		}
	}
	
	/// <summary>
	/// Gets the juice of the jump.
	/// </summary>
	/// <value>The jump extend time.</value>
	public float JumpExtendTime {
		get {
			if(overrideJumpExtendTime >= 0) {
				return overrideJumpExtendTime;
			} else if(followingCart != null && doubleCartSettings.jumpExtendTime >= 0) {
				return doubleCartSettings.jumpExtendTime;
			}
			return jumpExtendTime;
		}
	}
	
	/// <summary>
	/// Gets the gravity.
	/// </summary>
	/// <value>The gravity.</value>
	public float Gravity {
		get {
			// Zero gravity while byProxy is set lets the rescue and the flight move the transform
			// without being pulled down.
			if(byProxy) return 0;
			if(overrideGravity >= -500) {
				return overrideGravity;
			} else if(followingCart != null && doubleCartSettings.gravity >= -500) {
				return doubleCartSettings.gravity;
			}
			return gravity;
		}
	}
	
	/// <summary>
	/// Gets the maximum fall speed.
	/// </summary>
	/// <value>The maximum fall speed.</value>
	public float MaxFallSpeed {
		get {
			// Returned as a negative number because it is used as the lower bound on vertical
			// velocity.
			if(overrideMaxFallSpeed >= 0) {
				return -overrideMaxFallSpeed;
			} else if(followingCart != null && doubleCartSettings.maxFallSpeed >= 0) {
				return -doubleCartSettings.maxFallSpeed;
			}
			return -maxFallSpeed;
		}
	}
	#endregion

	public DopeySpecialCharacter dopeyCompanion {get;set;}

	public bool CanAcceptNewCart {
		// A cart can only be added while a slot is free, new carts are allowed, and the 7D cart,
		// which fills the chain at start, is off.
		get {
			return (followingCart == null || activeCart == null) && availableForNewCart && !train7D;
		}
	}

	void Awake() {
		// Caches handlers and registers the static instance, then subscribes to input. With
		// switching on, the left side switches carts. Otherwise both sides jump.
		t = transform;
		iapHandler = InAppPurchaseHandler.Instance;
		pickupHandler = GetComponentInChildren<CartPickupHandler>();
		coh = GetComponentInChildren<CartObstacleHandler>();
		instance = this;

		//subscribe to all the input events
		InputManager.onRightSidePress += DoJump;
		InputManager.onRightSideRelease += StopJump;
		if(enableSwitching) {
			InputManager.onLeftSidePress += DoSwitch;
		} else {
			InputManager.onLeftSidePress += DoJump;
			InputManager.onLeftSideRelease += StopJump;
		}
		InputManager.onSpecialButtonPress += DoSpecial;
		GameManager.onSpecialUpdate += UpdateSpecial;
		GameManager.onStartGame += StartGame;
		GameManager.onGameEnd += Abandon;
	}

	void OnDestroy() {
		// Clears the static instance only if it still points here, and unsubscribes using the same
		// enableSwitching branch as Awake.
		if (instance == this)
			instance = null;
		InputManager.onRightSidePress -= DoJump;
		InputManager.onRightSideRelease -= StopJump;
		if(enableSwitching) {
			InputManager.onLeftSidePress -= DoSwitch;
		} else {
			InputManager.onLeftSidePress -= DoJump;
			InputManager.onLeftSideRelease -= StopJump;
		}
		InputManager.onSpecialButtonPress -= DoSpecial;
		GameManager.onSpecialUpdate -= UpdateSpecial;
		GameManager.onStartGame -= StartGame;
		GameManager.onGameEnd -= Abandon;
	}

	void Start () {
		// The scratch transform is created once and kept across runs, because StartGame does not
		// rebuild it.
		referenceTransform = new GameObject("ReferenceTransform").transform;

		shieldTrail = speedShield.GetComponentInChildren<TrailRenderer>();
	}

	public static PlayerController Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Resets all per-run state, so it has to run before the first FixedUpdate of a run. The order
	/// matters: carts before overrides and cooldown, modules before the position, and the rescue
	/// before clearing currentSpline.
	/// </summary>
	void StartGame () {
		SetWheelSounds();
		// The special meter fills only after either tutorial is done. Otherwise PlaceModule turns
		// it on when the tutorial module is left.
		specialAvailable = SaveManager.instance.HasValue("SpecialTutorialCompleted") || SaveManager.instance.HasValue("ModuleTutorialCompleted");
		startTime = Time.time + debug_StartSeconds;
		temporarySpeed = 0;
		speedShield.gameObject.SetActive(false);
		speedShielded = false;
		timeSpentShielded = 0;

		ResetTimeSinceGrounded();

		GUIManager.instance.KillSpecialButton();

		//Reset all gameplay factors
		parachuteBlocked = false;
		doubleJumpBlocked = false;
		jelloBlocked = false;
        isBull = false;
		canSwitch = true;
		byProxy = false;
		dead = false;
		flying = false;
		newRecord = false;
        canJump = true;
		// The first flying pickup shows up a random 30 to 60 seconds into the run.
		timeUntilNextFlyingPickup = Time.time + Mathf.Lerp(30, 60, UnityEngine.Random.value);
		FlyingPickup.instance.Deactivate();
		playerControllerOverridden = false;
		invulnerable = false;
		specialActive = false;
		COH.enabled = true;



		//Shut off posts
		if(recordPost) {
			recordPost.parent = null;
			recordPost.position = Constants.AWAY;
		}
		if (multiplierPost) {
			multiplierPost.parent = null;
			multiplierPost.position = Constants.AWAY;
		}

		//Reset game-specific values
		GameManager.instance.ResetSpecial();
		GameManager.instance.ResetScore();
		GameManager.instance.ResetDistance();

		//Set up carts
		if(followingCart != null) {
			followingCart = null;
		}
		if(activeCart != null) {
			activeCart = null;
		}
		for(int i = 0; i < extraCarts.Length; i++) {
			extraCarts[i] = null;
		}
		activeCart = CartManager.instance.GetSelectedCart(activeCartParent, Vector3.zero, Vector3.zero);
		SoundManager.PlayDialog("Start", activeCart, true);
		activeCart.BecomePlayable(this);

		//Set up values
		ResetOverrideValues();
		OverridePlayerController(false);
		// The cooldown comes from the cart chosen just above. It is reloaded in SpecialRoutine,
		// because switching carts changes which cart is active.
		specialCooldown = activeCart.specialCooldown;
		previousModule = null;
		currentSpline = null;
		passedTime = 0;
		currentClampedParam = 0;


		//Place the first module and positon the player
		currentModule = moduleManager.GetStartModule();
		// The first module sits at the origin and the player starts at startPos. The rescue
		// coroutine then drops the cart onto its first rail.
		currentModule.PlaceModule(Vector3.zero);
		collisionInvincibilityTimer = 0;

		//Set position
		t.position = lastPosition = startPos;

		//Spawn abyss jumper
		StartCoroutine("JumpFromAbyss");
		currentSpline = null; //Because in the above coroutine it might set it

		//Place second module
		if(SaveManager.instance.HasValue("ModuleTutorialCompleted")) {
			nextModule = moduleManager.GetModule();
		} else {
			nextModule = moduleManager.tutorialModule;
		}
		nextModule.PlaceModule(currentModule.GetEndPosition());
		isInFirstModule = true;

		isPlaying = true;

		//IAPs
		spikeWheels 	= iapHandler.GetIAP("Spike Wheels").Active;
		jewelStick 		= iapHandler.GetIAP("Jewel Stick").Active;
		speedDemon		= iapHandler.GetIAP("Speed Demon").Active;
		parachute		= iapHandler.GetIAP("Parachute").Active;
		magicJewel		= iapHandler.GetIAP("Magic Jewel").Active;
		doubleJump		= iapHandler.GetIAP("Double Jump").Active;
		magicLens		= iapHandler.GetIAP("Magic Lens").Active;
		landingBoost	= iapHandler.GetIAP("Landing Boost").Active;
		steamEngine		= iapHandler.GetIAP("Steam Engine").Active;
		plow			= iapHandler.GetIAP("Plow").Active;
		brakes			= iapHandler.GetIAP("Brakes").Active;
		jumpJello		= iapHandler.GetIAP("Jumping Jello").Active;
		friendBox		= iapHandler.GetIAP("Friend Box").Active;
		train7D			= iapHandler.GetIAP("7D Cart").Active;

		if(spikeWheels) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 0, true);
		}
		if(jewelStick) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 1, true);
		}
		if(parachute) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 2, true);
		}
		if(doubleJump) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 3, true);
		}
		if(magicLens) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 4, true);
		}
		if(landingBoost) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 5, true);
		}
		if(steamEngine) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 6, true);
		}
		if(brakes) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 7, true);
		}
		if(jumpJello) {
			MissionHandler.Instance.AddOrthogonalProgressA(2, 8, true);
		}

		//Pickup handler change
		pickupHandler.Box.size = new Vector2(1, jewelStick ? 4 : 1.5f);
		pickupHandler.Box.center = new Vector2(0, jewelStick ? 2 : 0.75f);

		//Friend Box
		if(friendBox) {
			// With canSwitch off, AddCart attaches the new cart as follower and keeps the selected
			// cart active.
			canSwitch = false;
			AddCart(CartManager.instance.GetCart(followCartParent, Vector3.zero, Vector3.zero));
			DeactivateCartPickups();
			canSwitch = true;
		}

		if(train7D) {
			canSwitch = false;
			// The follower is the cart after the selected one, and five extra carts follow it.
			// Indices wrap over 0..6: selected 5 gives follower 6 and extras 0 to 4.
			int selectedIndex = CartManager.instance.GetSelectedCartIndex();
			selectedIndex = (int)WrapValue(selectedIndex + 1, 0, 7);
			AddCart(CartManager.instance.AvailableCarts[selectedIndex]);
			for(int i = 0; i < 5; i++) {
				selectedIndex = (int)WrapValue(selectedIndex + 1, 0, 7);
				AddExtraCart(CartManager.instance.AvailableCarts[selectedIndex], i);
			}
			canSwitch = true;
		}
	}

	void FixedUpdate () {
		// Each step handles the record and the pickup timer, then takes one path: overridden,
		// flying, or rail and/or air. Gadgets, rotation and the shield are handled last.
		if(dead || !isPlaying) return;
		
		//Record
		if(transform.position.x > SaveManager.instance.Record) {
			// Fires once per run, and only when an earlier record above zero exists to beat.
			if(transform.position.x > recordPost.position.x && !newRecord) {
				if(SaveManager.instance.Record > 0) {
					newRecord = true;
					FlurryHandler.TrackGameEvent("ingame", "new_highscore");
					recordPost.FindChild("Particles").gameObject.SetActive(true);
					SoundManager.PlayDialog(sounds.record, activeCart, true);
				}	
			}
		}
		
		if(Time.time > timeUntilNextFlyingPickup) {
			FlyingPickup.instance.gameObject.SetActive(true);
			timeUntilNextFlyingPickup = Time.time + Mathf.Lerp(30, 60, UnityEngine.Random.value);
		}

		if(playerControllerOverridden) {
			// While a special drives the transform, this branch only measures velocity, moves
			// modules forward and pushes the pickup deadline back by the same time.
			if(Time.fixedDeltaTime > 0) {
				timeUntilNextFlyingPickup += Time.fixedDeltaTime;
				lastVelocity = (t.position - lastPosition) / Time.fixedDeltaTime;
			}

			if(t.position.x > currentModule.GetEndPosition().x) {
				PlaceModule();
			}

			lastPosition = t.position;
			GameManager.instance.SetDistance(t.position.x);
			return;
		}

		//flying
		if(flying) {
			//Apply the speed for that segment of the ride only.
			//Otherwise, it will be equally fast until death
			//So at first it's boosted speed, afterwards it's normal, dependant speed
			if(transform.position.x < iapData.flyingDistance) {
				// Until flyingDistance the flight uses the full boosted values. Beyond it, speed
				// eases toward MaximumSpeed and the wobble fades out.
				flySpeed				= iapData.flyingX;
				flyingTurbulenceDist 	= iapData.flyingYTurbulenceDist;
				flyingOffset 			= iapData.flyingYOffset;
			} else {
				flySpeed = Mathf.Lerp(flySpeed, MaximumSpeed, Time.fixedDeltaTime * 0.2f);
				flyingTurbulenceDist = Mathf.Lerp(flyingTurbulenceDist, 0, Time.fixedDeltaTime * 0.2f);
				flyingOffset = Mathf.Lerp(flyingOffset, 0.2f, Time.fixedDeltaTime * 0.2f);
			}
			
			// x moves forward at flySpeed. y eases toward the module's end height, plus a sine
			// wobble and the offset. z is pinned to 0.
			t.position = new Vector3(
				lastPosition.x + flySpeed * Time.fixedDeltaTime,
				Mathf.Lerp(t.position.y, currentModule.GetEndPosition().y,
					Time.fixedDeltaTime * iapData.flyingYAdjust) + Mathf.Sin((Time.time -
							flyStartTime) * iapData.flyingYTurbulenceSpeed) * flyingTurbulenceDist + flyingOffset,
				0
				);
			
			if(Time.fixedDeltaTime > 0) {
				lastVelocity = (t.position - lastPosition) / Time.fixedDeltaTime;
			}

			if(transform.position.x > currentModule.GetEndPosition().x) {
				PlaceModule();
			}

			lastPosition = t.position;
			HandleRotation();
			GameManager.instance.SetDistance(t.position.x);
			return;
		}

		//Player controller stuff starts here
		if(currentSpline != null) {
			// On the rail the orientation at passedTime is loaded into the scratch transform so
			// its up vector gives the slope.
			timeSinceAirborne += Time.fixedDeltaTime;
			referenceTransform.rotation = currentSpline.GetSpline().GetOrientationOnSpline(passedTime);

			// Leaving the rail here is not the launch itself: jump stays set, so the airborne
			// branch below launches in this same step with wasGrounded true.
			if(jump && canJump) {
				wasGrounded = true;
				currentSpline = null;
				bounceStrength = -1;
				jumpJuice = JumpExtendTime;
                if (isBull) SoundManager.PlaySoundEvent(sounds.bullJump);
                else SoundManager.PlaySoundEvent(sounds.jump);
				StopRailSound();
			} else {
				airTime = 0;
				
				// The x part of the rail's up vector: positive on a downhill to the right,
				// negative uphill. A 30 degree downhill gives about 0.5.
				float slope = Vector3.Dot(referenceTransform.up, Vector3.right);
				
				if(slope > 0) { //Only let it speed up when *going down*
					// Brakes replace downhill acceleration entirely. The sound and animation start
					// only once the slope passes 0.2 and run once until released.
					if(brakes) {
						if(slope > 0.2f && !brakesDown && !isBull) {
							SoundManager.PlaySoundEvent(sounds.brakes);
							activeCart.GadgetAnimation(brakesDownID, 0.1f);
							activeCart.ActivateGadgetNode(sparksName, true);
							if(followingCart) {
								followingCart.GadgetAnimation(brakesDownID, 0.1f);
								followingCart.ActivateGadgetNode(sparksName, true);
							}
							brakesDown = true;
						}
					} else {
						currentSpeed += Time.deltaTime * Acceleration * slope;
					}

					if(steamEngine) {
						activeCart.StopGadgetParticle();
						if(followingCart) {
							followingCart.StopGadgetParticle();
						}
					}
				} else { //Only *go down* when no speedup (So going up)
					if(brakes && brakesDown) {
						brakesDown = false;
						SoundManager.StopSound(sounds.brakes);
						activeCart.GadgetAnimation(brakesUpID, 0.3f);
						activeCart.ActivateGadgetNode(sparksName, false);
						if(followingCart) {
							followingCart.GadgetAnimation(brakesUpID, 0.3f);
							followingCart.ActivateGadgetNode(sparksName, false);
						}
					}

					if(steamEngine) {	//magic train stuff
						if(slope < -0.2f) {
							if(!wasSteaming && !isBull) {
								SoundManager.PlaySoundEvent(sounds.steamBoost);
								wasSteaming = true;
							}
							activeCart.PlayGadgetParticle();
							if(followingCart) {
								followingCart.PlayGadgetParticle();
							}
							// slope is negative here, so the negated steam acceleration adds
							// speed while climbing.
							currentSpeed += Time.deltaTime * -iapData.steamEngineAcceleration * slope;
						} else if(wasSteaming) {
							wasSteaming = false;
							SoundManager.StopSound(sounds.steamBoost);
						}
					} else {
						// slope is negative here, so this takes speed away on climbs.
						currentSpeed += Time.deltaTime * Deceleration * slope;
					}
				}
				// Raising friction to the frame delta makes the loss depend on elapsed time, not
				// on frame count.
				currentSpeed *= Mathf.Pow(Friction, Time.deltaTime);
				// The upper bound can include landing-boost speed through temporarySpeed.
				currentSpeed = Mathf.Clamp(currentSpeed, MinimumSpeed, MaximumSpeed);
			
				if(speedDemon) {
					// The speed demon ignores slope and friction entirely and follows its own
					// curve.
					currentSpeed = iapData.speedDemonSpeed.Evaluate((Time.time - startTime) / secondsUntilMaximumSpeed);
				}
				
				jumpingVelocity = 0;
				
				// Moves passedTime forward and may clear currentSpline when the rail ends without
				// continuing into the next module.
				CalculateMovement();
				
				//If spline is still not null, player is still grounded
				if(currentSpline != null) {
					currentClampedParam = WrapValue(passedTime, 0, 1);
					transform.position = currentSpline.GetSpline().GetPositionOnSpline(currentClampedParam);
					
					wasGrounded = true;
				}

				// Rail sound pitch input: speed mapped to 0..1 between the bounds. Bounds 8 and 12
				// at speed 10 give 0.5.
				Fabric.EventManager.Instance.SetParameter(sounds.rail, speedString, (currentSpeed - MinimumSpeed) / (MaximumSpeed - MinimumSpeed));

				//Rotate the wheels
				activeCart.RotateWheels(currentSpeed);
				if(followingCart != null) followingCart.RotateWheels(currentSpeed);
				foreach(CartBase cart in extraCarts) {
					if(cart != null) cart.RotateWheels(currentSpeed);
				}
			}
		}

		// Airborne: brakes and steam are switched off every step, and the landing-boost timer
		// runs.
		if(currentSpline == null) {
			if(steamEngine) {
				SoundManager.StopSound(sounds.steamBoost);
				activeCart.StopGadgetParticle();
				if(followingCart) {
					followingCart.StopGadgetParticle();
				}
			}
			if(brakes) {
				brakesDown = false;
				SoundManager.StopSound(sounds.brakes);
				activeCart.GadgetAnimation(brakesUpID, 0.3f);
				activeCart.ActivateGadgetNode(sparksName, false);
				if(followingCart) {
					followingCart.GadgetAnimation(brakesUpID, 0.3f);
					followingCart.ActivateGadgetNode(sparksName, false);
				}
			}
			timeSinceGrounded += Time.fixedDeltaTime;
			// Capping the timer keeps the landing-boost interpolation at or below 1.
			timeSinceGrounded = Mathf.Min(timeSinceGrounded, iapData.landBoostMaxTime);

			//Check for double jump
			if(jump) {
				// A jump counts if it is grounded, inside the space-jump window, or a purchased
				// double jump not yet used. Only the last case marks hasDoubleJumped.
				if(wasGrounded || SpaceJumpAvailable || (!wasGrounded && !hasDoubleJumped && doubleJump && !doubleJumpBlocked)) {
					if(!wasGrounded && !SpaceJumpAvailable) {
						hasDoubleJumped = true;
						SoundManager.PlayDialog(sounds.superJump, activeCart);
						SoundManager.PlaySoundEvent(sounds.doubleJump);
						activeCart.GadgetAnimation(doubleJumpID, 0);
					}
					// Tipping the nose up (positive forward.y) lowers the horizontal launch speed.
					jumpVelocityX = currentSpeed + -t.forward.y * iapData.jumpNormalFactorX;
					// Example: base 14, forward.y 0.5, factorY 2, speed 10, speedFactor 0.1 gives
					// 14 + 0.5 × 2 × 1 = 15 for the launch.
					tempJumpStrength = JumpStrength + t.forward.y * iapData.jumpNormalFactorY * (currentSpeed * iapData.jumpSpeedFactor);
					jumpingVelocity = Mathf.Max(tempJumpStrength, JumpStrength);
					if(jumpJello && !jelloBlocked && timeSinceAirborne < iapData.jelloWindow) {
						tempJumpStrength = Mathf.Max(JumpStrength, tempJumpStrength + iapData.jelloBoost);
						activeCart.GadgetAnimation(useJelloID, 0);
						SoundManager.PlayDialog(sounds.superJump, activeCart);
						SoundManager.PlaySoundEvent(sounds.jelloJump);
					}

					//On usage of a space-jump
					if(SpaceJumpAvailable || hasDoubleJumped) {
						// A window or double jump restarts lift from scratch, and dismissing the
						// window stops it from being used twice.
						bounceStrength = -1;
						jumpJuice = JumpExtendTime;
						if(SpaceJumpAvailable && !wasGrounded) {
							if(isBull) SoundManager.PlaySoundEvent(sounds.bullJump);
							else SoundManager.PlaySoundEvent(sounds.jump);
							MissionHandler.Instance.AddProgress(19, 1);
						}
						DismissSpaceJump();
					}

					if(onJump != null) onJump();
					wasGrounded = false;
					lastJumpStartX = t.position.x;
					currentSpline = null;
				}
			}

			// While held, the boosted strength sets the vertical speed and shrinks each step.
			// Otherwise jump juice holds the base strength, but not after a double jump.
			if(tempJumpStrength > JumpStrength && holdingJump) {
				jumpingVelocity = tempJumpStrength;
				tempJumpStrength -= gravity * Time.fixedDeltaTime;
				if(tempJumpStrength <= JumpStrength) {
					tempJumpStrength = 0;
				}
			} else if(jumpJuice > 0 && !hasDoubleJumped) {
				jumpJuice -= Time.deltaTime;
				jumpingVelocity = JumpStrength;
			}

			// Gravity is applied after the lift, and the result is floored at the negative fall
			// limit.
			jumpingVelocity -= Gravity * Time.deltaTime;
			jumpingVelocity = Mathf.Max(jumpingVelocity, MaxFallSpeed);

			//Do parachute things
			if(parachute) {
				// The open parachute caps the fall at parachuteFallSpeed. Air friction and the
				// open animation apply only while falling.
				if(holdingJump && !parachuteBlocked) { //Open the parachute
					jumpingVelocity = Mathf.Max(jumpingVelocity, -iapData.parachuteFallSpeed);
					if(jumpingVelocity < 0) {
						AirFriction();
						if(!parachuteOpen) { //Open animation (only once)
							parachuteOpen = true;
							SoundManager.PlaySoundEvent(sounds.parachuteOpen);
							activeCart.GadgetAnimation(parachuteOpenID, 0.1f);
							if(followingCart) {
								followingCart.GadgetAnimation(parachuteOpenID, 0.1f);
							}
						}
					} else if(parachuteOpen) { //Parachute down
						parachuteOpen = false;
						activeCart.GadgetAnimation(parachuteClosedID, 0.1f);
						if(followingCart) {
							followingCart.GadgetAnimation(parachuteClosedID, 0.1f);
						}
					}
				} else {
					parachuteOpen = false;
					activeCart.GadgetAnimation(parachuteClosedID, 0.1f);
					if(followingCart) {
						followingCart.GadgetAnimation(parachuteClosedID, 0.1f);
					}
				}
			}

			// Vertical speed is set before the module check and the rail search, so a landing
			// found below sees this step's movement.
			transform.position += ((Vector3.right * jumpVelocityX) + (Vector3.up) * jumpingVelocity) * Time.deltaTime;

			if(transform.position.x > currentModule.GetEndPosition().x) {
				PlaceModule();
			}

			if(jumpingVelocity > maximumJumpVelocity) jumpingVelocity = maximumJumpVelocity;

			//check if any spline is beneath the player
			bool foundRail = false;
			// Looks for a rail crossed between last and current position. The landing parameter
			// comes back through passedTime.
			currentSpline = currentModule.GetSpline(transform.position, lastPosition, ref passedTime);
			if(currentSpline) {
				foundRail = true;
				Land();
			} else {
				// The window timer runs only while no rail is found, and Land restarts it.
				spaceJumpTimer += Time.fixedDeltaTime;
			}

			if(!foundRail) {
				airTime += Time.deltaTime;
				// onFall fires once, after 0.1 s without a rail, so short gaps do not count as
				// falls.
				if(wasGrounded && airTime >= 0.1f) {
					if(onFall != null) onFall();
					wasGrounded = false;
				}
			}
		}

		if(Time.fixedDeltaTime > 0) {
			// Velocity comes from actual movement. Landing speed, air rotation and rail exits read
			// it.
			lastVelocity = (t.position - lastPosition) / Time.fixedDeltaTime;
		}
		lastPosition = t.position;
		jump = false;

		if(magicLens && (UnityEngine.Random.value < iapData.jewelGrowChancePerSecond * Time.deltaTime)) {
			// The magic lens checks a random step for a jewel ahead and grows the first one found.
			Vector2 pos = transform.position;
			Collider2D col = Physics2D.OverlapArea(pos + new Vector2(iapData.jewelGrowDistance, 15), pos + new Vector2(iapData.jewelGrowDistance + 1, -15), iapData.jewelMask);
			if(col) {
				TriggerPickupScore jewel = col.GetComponent<TriggerPickupScore>();
				if(jewel) {
					jewel.Grow(iapData.jewelSize, iapData.jewelGrowTime, iapData.bigJewelValueMultiplier);
					SoundManager.PlaySoundEvent(sounds.gemGrow);
				}
			}
		}

		if(chestOpener) {
			Vector2 pos = transform.position;
			// Scans the chest layer mask around the player and opens each chest not yet opened.
			Collider2D[] all = Physics2D.OverlapCircleAll(pos, iapData.chestOpenDistance, 512);
			foreach(Collider2D col in all) {
				ObstacleTreasureChest chest = col.GetComponent<ObstacleTreasureChest>();
				if(chest && !chest.HasBeenOpened) {
					chest.Open();
				}
			}
		}

		GameManager.instance.SetDistance(t.position.x);
		HandleRotation();


		//speed shield
		if(TravelSpeed > gainShieldSpeedThreshold) {
			// Going back above the gain threshold cancels any shrink countdown under way.
			loseShieldTimer = 0;
			if(!speedShielded) {
				speedShielded = true;
				speedShield.gameObject.SetActive(true);
				SoundManager.PlayDialog(sounds.shield, activeCart);
			}
		}


		if(speedShielded) {
			timeSpentShielded += Time.fixedDeltaTime;
			MissionHandler.Instance.CompareProgress(20, timeSpentShielded);
			// The countdown starts only once per drop below the lose threshold.
			if(loseShieldTimer == 0 && TravelSpeed < loseShieldSpeedThreshold) {
				loseShieldTimer = loseShieldDelay;
			}
		}
		
		if(loseShieldTimer > 0) {
			loseShieldTimer -= Time.fixedDeltaTime;
			// Shield height and trail width shrink with the countdown: delay 2, timer 1.5 gives t
			// 0.25, so height 0.75.
			speedShield.localScale = new Vector3(1, Mathf.Lerp(1, 0, 1 - loseShieldTimer / loseShieldDelay), 1);

			//trail width
			shieldTrail.startWidth = Mathf.Lerp(0.8f, 0, 1 - loseShieldTimer / loseShieldDelay);

			if(loseShieldTimer <= 0) {
				SoundManager.PlayDialog(sounds.noShield, activeCart);
				speedShielded = false;
				timeSpentShielded = 0;
				loseShieldTimer = 0;
				speedShield.gameObject.SetActive(false);
			}
		} else if(speedShielded) {
			// While shielded and not counting down, height and trail grow back toward full size.
			speedShield.localScale = new Vector3(1, Mathf.Lerp(speedShield.localScale.y, 1, Time.fixedDeltaTime * 5), 1);

			//trail width
			shieldTrail.startWidth = Mathf.Lerp(shieldTrail.startWidth, 0.8f, Time.fixedDeltaTime * 5);
		}
	}

	private void Land() {
		// Called when a rail is found, either by the air search or by the rescue. It sets the rail
		// parameter, opens the space-jump window, clears the air flags, then adjusts speed from
		// the landing slope and vertical speed.
		currentClampedParam = WrapValue(passedTime, 0, 1);

		StartSpaceJumpWindow();
		wasGrounded = true;
		airTime = 0;
		hasDoubleJumped = false;

        if(isBull) SoundManager.PlaySoundEvent(sounds.bullLand); else SoundManager.PlaySoundEvent(sounds.land);
		StartRailSound();
		referenceTransform.rotation = currentSpline.GetSpline().GetOrientationOnSpline(currentClampedParam);

		//Check the slope of the rail at the landing point
		float yDiff = referenceTransform.up.x;

		// The landing boost needs airtime past landBoostMinTime. yDiff, the rail's up.x, is
		// negative uphill and positive downhill.
		if(timeSinceGrounded > iapData.landBoostMinTime && landingBoost) {
			CartCamera.Instance.ShakeCam(landingBoostCameraShake);
			activeCart.GadgetAnimation(landingBoostID, 0);
			SoundManager.PlaySoundEvent(sounds.landingBoost);
			if(followingCart) {
				followingCart.GadgetAnimation(landingBoostID, 0);
			}
			// The boost grows with time in the air past landBoostMinTime, from the minimum boost to
			// the maximum at landBoostMaxTime (the longest time counted).
			currentSpeed += Mathf.Lerp(iapData.landBoostMinBoost, iapData.landBoostMaxBoost, (timeSinceGrounded - iapData.landBoostMinTime)/(iapData.landBoostMaxTime - iapData.landBoostMinTime));
			currentSpeed = Mathf.Clamp(currentSpeed, 0, absoluteMaxSpeed);
			temporarySpeed = currentSpeed;
		} else {
			// An uphill landing while falling slows the cart: yDiff -0.3, factor 0.5, vertical -10
			// takes off 1.5.
			if(yDiff < 0) {
				currentSpeed += yDiff * landingSpeedFactorUphill * -lastVelocity.y;
			}
		}
		// A downhill landing adds speed even after a landing boost.
		if(yDiff > 0) {
			currentSpeed += yDiff * landingSpeedFactorDownhill * -lastVelocity.y;
		}

		ResetTimeSinceGrounded();
		ResetTimeSinceAirborne();
		MissionHandler.Instance.ResetProgress(MissionHandler.TaskType.OpenChests);
		MissionHandler.Instance.ResetProgress(16);
		MissionHandler.Instance.ResetProgressA((int) MetricType.SleepyAssist);
		if(activeCart is CartSneezy) {
			MissionHandler.Instance.CompareProgress(17, (t.position.x - lastJumpStartX));
		}
		if(activeCart is CartDoc) {
			MissionHandler.Instance.CompareProgressA(8, (t.position.x - lastJumpStartX));
		}
		if(onLand != null) {
			onLand();
		}

		SoundManager.PlayDialog(sounds.impact, activeCart, false);

		if(parachuteOpen) {
			parachuteOpen = false;
			activeCart.GadgetAnimation(parachuteClosedID, 0.1f);
			if(followingCart) {
				followingCart.GadgetAnimation(parachuteClosedID, 0.1f);
			}
		}
	}

	void Update () {
		// Frame-rate work: fill the special meter, blink while invincible, read keys, then run the
		// fall-depth checks.
		if(dead || !isPlaying) {
			return;
		}
		
		if(!specialActive && specialAvailable) {
			// Adds deltaTime/cooldown per frame, so a 20 s cooldown fills the meter in 20 s.
			GameManager.instance.AddSpecial(Time.deltaTime / specialCooldown);
		}

		if(collisionInvincibilityTimer > 0) {
			collisionInvincibilityTimer -= Time.deltaTime;
			activeCart.BlinkSprites(blinkCurve);
			if(followingCart) {
				followingCart.BlinkSprites(blinkCurve);
			}
			if(collisionInvincibilityTimer <= 0) {
				activeCart.StopBlinkingSprites();
				if(followingCart) {
					followingCart.StopBlinkingSprites();
				}
			}
		}

		if(Input.GetKeyDown(KeyCode.Space)) {
			DoJump();
		}
		if(Input.GetKeyUp(KeyCode.Space)) {
			StopJump();
		}

		if(Input.GetKeyDown(KeyCode.LeftControl) && enableSwitching) {
			DoSwitch();
		}

		if(Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)) {
			DoSpecial();
		}

		if(currentModule != null && !flying) {
			// Debug mode rescues the cart past the snap-off depth. Otherwise, with fall rescue and
			// a follower, the fall costs the active cart instead of the run.
			if(debugInvincible && t.position.y < currentModule.GetMinYPosition() - followCartSnapOffDepth) {
				StartCoroutine("JumpFromAbyss");
				SoundManager.PlaySoundEvent("SFX/General/Character/ExtraLife");
			} else if(fallRescue && followingCart != null) {
				if(t.position.y < currentModule.GetMinYPosition() - followCartSnapOffDepth && !byProxy) {
					// The falling cart is dropped and the follower takes over at once, then it is
					// flown back to a rail with invincibility.
					invulnerable = false;
					dopeyCompanion = null;
					ModuleManager.Instance.SneakyPreload();
					activeCart.Death(true);
					ActivateFollowCart();
					StartCoroutine("JumpFromAbyss");
					SoundManager.PlayDialog("TakeOver", activeCart, true);
					collisionInvincibilityTimer = collisionInvincibilityTime;

					FlurryHandler.TrackGameEvent("ingame", "damage_fall");
				}
			}
			// Death by falling is checked only when no follower can take over.
			if((followingCart == null || !fallRescue)) {
				if(t.position.y < currentModule.GetMinYPosition() - deathDepth && !debugInvincible && !byProxy) {
					Death();
					SoundManager.PlaySoundEvent("SFX/General/Character/Fall");
					FlurryHandler.TrackGameEvent("ingame", "damage_fall");
				}
			}
		}
	}

	private IEnumerator JumpFromAbyss() {
		// byProxy is set first so gravity and input stop right away. The search then waits for one
		// fixed step.
		byProxy = true;
		
		yield return new WaitForFixedUpdate();
		
		bool foundRail = false;
		int tries = 0;
		// Searches columns from 6 units ahead, one unit apart, up to 35 of them: from x = 100 the
		// first ray is at 106 and the last at 140.
		float distance = transform.position.x + 5;
		float bottom = transform.position.y;
		int maxTries = 35; //to be safe
		ModuleSpline foundSpline = null;
		Vector3 hitPoint = Vector3.zero;
		while(foundSpline == null && tries < maxTries) {
			tries ++;
			distance ++;
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(distance, bottom), Vector2.up, 100, 2048);

			if(hit.collider != null) {
				// A second hit 3 units further on is required, so the cart only aims at a rail
				// that keeps going.
				RaycastHit2D hit2 = Physics2D.Raycast(new Vector2(distance + 3, bottom), Vector2.up, 100, 2048);
				if(hit2.collider != null) {
					foundSpline = hit.collider.transform.GetComponent<ModuleSpline>();
					hitPoint = hit.point;
				}
			}
		}

		if(foundSpline != null) {
			float timer = 0;
			Vector3 startPosition = transform.position;
			float duration = 1;
			// Moves over one second from the start to the hit point with rescueCurve height added.
			// It stops early if a rail has been found some other way.
			while(timer < 1 && currentSpline == null) {
				timer += Time.fixedDeltaTime/duration;
				transform.position = Vector3.Lerp(startPosition, hitPoint, timer) + new Vector3(0, rescueCurve.Evaluate(timer), 0);
				yield return new WaitForFixedUpdate();
			}
			byProxy = false;
			if(currentSpline == null) {
				currentSpline = foundSpline;
				// Snaps onto the found rail at the closest parameter and lands as if it had fallen
				// there.
				passedTime = WrapValue(currentSpline.GetSpline().GetClosestPointParam(transform.position, 5, 0, 1, 0.01f), 0, 1);
				Land();
			}
		} else {
			Debug.LogWarning("Not enough tries, didn't find a rail! Improvising...");
			// No rail in range: the cart is launched instead, and byProxy stays set.
			jumpVelocityX = jumpFromAbyssStrength.x;
			jumpingVelocity = jumpFromAbyssStrength.y;
		}
		
		CartCamera.Instance.SetAlwaysGrounded(false);
	}
	
	void Abandon() {
		// Stops the rescue when the run ends. Stopping by name works because it was started by
		// name.
		StopCoroutine("JumpFromAbyss");
	}

	void HandleRotation() {
		// On a rail the cart eases toward the rail's orientation. In the air it points along its
		// motion, with velocity y scaled by 0.1: falling at -10 gives a 45 degree nose-down.
		if(playerControllerOverridden) return;

		if(currentSpline != null && !doAirRotation) { //following a spline
			transform.rotation = Quaternion.Lerp(transform.rotation, currentSpline.GetSpline().GetOrientationOnSpline(currentClampedParam), Time.deltaTime * rotationSpeed);
		} else if(!wasGrounded || doAirRotation || flying) {
			// The scratch transform's rotation is restored afterwards, because the rail code reads
			// it.
			Quaternion original = referenceTransform.rotation;
			referenceTransform.forward = Vector3.right + (Vector3.up * (lastVelocity.y * 0.1f));
			transform.rotation = Quaternion.Lerp(transform.rotation, referenceTransform.rotation, Time.deltaTime * airRotationSpeed);
			referenceTransform.rotation = original;
		}
		// A forced air rotation lasts for one update only.
		doAirRotation = false;
	}
	
	/**
	 * This method aligns the player's movement to follow a spline
	 */
	private void CalculateMovement() {
		// Moves the parameter forward by distance over length: speed 10, length 50, step 0.02
		// gives +0.004 per step.
		float len = currentSpline.GetSpline().Length;
		passedTime = passedTime + (currentSpeed / currentSpline.GetSpline().Length * Time.fixedDeltaTime);

		while(passedTime > 1) {
			Vector3 last= lastVelocity;
			// Leaving a rail keeps the measured velocity, capped at absoluteMaxSpeed, as the air
			// velocity.
			if(last.magnitude > absoluteMaxSpeed) {
				last = last.normalized * absoluteMaxSpeed;
			}
			jumpingVelocity = last.y;
			jumpVelocityX = last.x;

			currentSpline.Deactivate();

			// If the rail ends before the module's end, the cart flies off it. Otherwise it
			// carries on into the next module.
			if(currentSpline.GetSpline().GetPositionOnSpline(1) != currentModule.GetEndPosition()) {
				currentSpline = null;
				wasGrounded = false;
				lastJumpStartX = t.position.x;
				StopRailSound();
				break;
			} else {
				// The leftover past 1 keeps its distance on the new rail: 0.1 of a 50-length rail
				// is 5 units, which is 0.05 of a 100-length rail.
				passedTime --;
				PlaceModule();
				if(passedTime > 0 && currentSpline != null) {
					passedTime *= len;
					passedTime /= currentSpline.GetSpline().Length;
				}
			}
		}
	}

	private float WrapValue(float v, float start, float end) {
		return Mathf.Repeat(v, end - start) + start;
	}



	/// <summary>
	/// This method decides which module to place next.
	/// </summary>
	public void PlaceModule() {
		//THIS IS WHERE MODULES ARE PLACED!!!!
		if(isInFirstModule) {
			// On leaving the first module: raise the static events, read late gadget flags, and
			// start head-start flight if it is active.
			isInFirstModule = false;
			if(afterFirstModule != null) {
				afterFirstModule();
			}
			if(postAfterFirstModule != null) {
				postAfterFirstModule();
			}

			chestOpener = InAppPurchaseHandler.Instance.IsIAPActive("Chest Opener");
			gloomRepellant = InAppPurchaseHandler.Instance.IsIAPActive("Gloom Repellant");

			if(InAppPurchaseHandler.Instance.IsIAPActive("Head Start")) {
				SoundManager.PlayDialog("HeadStart", activeCart, true);
				currentSpline = null;
				byProxy = true;
				flying = true;
				speedShielded = true;
				speedShield.gameObject.SetActive(true);
				speedShield.transform.localScale = Vector3.one;
				flyStartTime = Time.time;
				MissionHandler.Instance.AddOrthogonalProgressA(14, 0, true);
			}
			if(chestOpener) {
				MissionHandler.Instance.AddOrthogonalProgressA(14, 1, true);
			}
			if(gloomRepellant) {
				MissionHandler.Instance.AddOrthogonalProgressA(14, 2, true);
			}
		} else if(currentModule == moduleManager.tutorialModule) {
			// Leaving the tutorial module records it as done and starts filling the special meter.
			SaveManager.instance.CompleteTutorial("ModuleTutorialCompleted");
			specialAvailable = true;
		}

		//Releases the ending module to free space
		//and moves the next one forwards to the end of this module
		//then fills the previous module in.

		Module goner = previousModule;

		// The window moves forward: the previous module is released, current becomes previous, and
		// next becomes current.
		previousModule = currentModule;

		if(goner != null) {
			goner.ReleaseModule();
			if(goner == recordPostModule) {
				recordPostModule = null;
				recordPost.parent = null;
				recordPost.position = Constants.AWAY;
			}
			if(goner == multiplierPostModule) {
				multiplierPostModule = null;
				multiplierPost.parent = null;
				multiplierPost.position = Constants.AWAY;
			}
		}

		currentModule = nextModule;

		//Carry the current rail over into the new current module
		if(currentSpline != null) {
			// Finds the matching rail in the new module. If there is none, the cart leaves the
			// rail.
			ModuleSpline s = currentModule.FindIntersectingSpline(currentSpline);
			if(!s) {
				s = currentModule.GetSpline(transform.position, lastPosition, ref passedTime, false, 0);
			}
			if(s != null) {
				currentSpline = s;
			} else {
				currentSpline = null;
				wasGrounded = false;
				lastJumpStartX = t.position.x;
				StopRailSound();
			}
		}

		currentModuleID = currentModule.id;
		nextModule= moduleManager.GetModule();
		nextModule.PlaceModule(currentModule.GetEndPosition()); //Keep this after the current/next/prev stuff

		// Posts are placed after the new next module exists, so a mark inside it can be found.
		PlacePost(recordPost, SaveManager.instance.Record);
		if(GameManager.instance.GemMultiplierActive) {
			PlacePost(multiplierPost, GameManager.instance.doublerDistance);
			PlacePost(multiplierPost, GameManager.instance.triplerDistance);
		}
	}
	
	void PlacePost(Transform post, float distance) {
		// Places a post only when its distance lies inside the next module. It then steps forward
		// one unit at a time, for up to 50 upward rays, from just below the module's lowest point.
		float yPos = currentModule.GetMinYPosition() - 1;

		// Distances past doublerDistance show the larger sign on the multiplier post.
		bool big = distance > GameManager.instance.doublerDistance;
		
		if(nextModule.GetEndPosition().x > distance) { //If the distance mark is within the next module
			if(currentModule.GetEndPosition().x > distance || distance == 0) { //And not within the current one (the case when distance = 0, feel free to alter)

			} else {
				bool foundPlacement = false;
				int maxTries = 50;
				int tries = 0;
				while(!foundPlacement && tries < maxTries) {
					tries ++;
					distance ++;

					if(distance > currentModule.GetEndPosition().x) {
						yPos = nextModule.GetMinYPosition() - 1;
					}

					RaycastHit2D hit = Physics2D.Raycast(new Vector2(distance, yPos), Vector2.up, 100, 2048);
					if(hit.collider != null) {
						post.position = hit.point;

						if(post == recordPost) {
							recordPostModule = nextModule;
						} else if(post == multiplierPost) {
							multiplierPost.FindChild("Dist_2000").gameObject.SetActive(big);
							multiplierPost.FindChild("Dist_1000").gameObject.SetActive(!big);
							multiplierPostModule = nextModule;
						}
						// The post is parented to the hit collider so it moves and releases with
						// that module's rail.
						post.parent = hit.collider.transform;

						Transform part = post.FindChild("Particles");
						if(part != null) {
							part.gameObject.SetActive(false);
						}

						foundPlacement = true;
					}
				}
				if(!foundPlacement) {
					Debug.LogWarning("Failed to place post " + post + " - too many tries! Last attempt was at " + distance);
				}
			}
		}
	}
	
	public void AddCart(CartBase cart) {
		// Ignored with no active cart, a follower already present, no run going, the speed demon
		// on, or flying.
		if(activeCart == null || followingCart != null
                || !isPlaying || speedDemon || flying) return;
        lastCartAddTime = Time.time;
        SoundManager.PlaySoundEvent(sounds.attach);

		// With switching blocked, the new cart follows. Otherwise it becomes active and the old
		// active cart follows.
		if(!canSwitch) {
			followingCart = cart;
			followingCart.LerpToParent(followCartParent);
		} else {
			activeCart.StopBeingPlayable();
			activeCart.LerpToParent(followCartParent);
			followingCart = activeCart;

			activeCart = cart;

			activeCart.BecomePlayable(this);
			activeCart.LerpToParent(activeCartParent);
		}
	}

	public void AddExtraCart(CartBase cart, int order) {
		// order indexes extraCarts and extraCartParents together.
		extraCarts[order] = cart;
		cart.LerpToParent(extraCartParents[order]);
	}
	
	private void SwitchCarts() {
		// Swaps the active and following carts, handing playable control to the new active cart.
		if(activeCart == null || followingCart == null || !isPlaying) return;

		//Switching carts.
		CartBase newActive = followingCart;
		activeCart.StopBeingPlayable();
		activeCart.LerpToParent(followCartParent);
		followingCart = activeCart;

		activeCart = newActive;
		activeCart.BecomePlayable(this);
		activeCart.LerpToParent(activeCartParent);
	}

	public bool WasGrounded() {
		return wasGrounded;
	}
	
	public void SetGrounded(bool b) {
		wasGrounded = b;
	}

	public Module GetPreviousModule() {
		return previousModule;
	}
	
	public Module GetCurrentModule() {
		return currentModule;
	}
	
	public Module GetNextModule() {
		return nextModule;
	}
	
	public void HandleCollision(ObstacleBase other) {
		// The checks run in order: spikes crush while falling, shields and invulnerability absorb
		// the hit, gloom repellant absorbs moving obstacles, and a repeat hit while invincible
		// only refreshes the timer.
		if(dead || !isPlaying) {
			return;
		}
        if (spikeWheels && jumpingVelocity < 0) {
			SoundManager.PlayDialog("Crush", activeCart);
			return;
        }

        if (isBull) SoundManager.PlaySoundEvent(sounds.bullAttack);

        if (speedShielded || invulnerable || debugInvincible) {
			SoundManager.PlayDialog("Crush", activeCart);
			return;
		}

		if(other is ObstacleSplineMovement && gloomRepellant) { //Gloom Repellant IAP
			SoundManager.PlayDialog("Crush", activeCart);
			return;
		}

		bool wasInvincible = (collisionInvincibilityTimer > 0);

		collisionInvincibilityTimer = collisionInvincibilityTime;

		if(onCollision != null) onCollision();

		if(wasInvincible) {
			return;
		}

		FlurryHandler.TrackGameEvent("ingame", other is ObstacleSplineMovement ? "damage_gloom" : "damage_obstacle");

		SoundManager.PlayDialog("Hit", activeCart);
		SoundManager.StopSound(sounds.brakes);

		CartBase oldCart = activeCart;

		// A hit costs the active cart when a follower exists. Otherwise the run dies.
		if(followingCart != null) {
			activeCart.Death(false);
			ActivateFollowCart();
		} else {
			Death();
		}

		// oldCart is captured so the delayed dialog comes from the cart that was hit.
		Delayer.DelaySeconds(0.5f, () => {
			SoundManager.PlayDialog("Fall", oldCart);
			SoundManager.PlayDialog("TakeOver", activeCart);
		});
	}

    private bool DropPlow() {
        if (plow) {
            plow = false;
            return true;
        }
        return false;
    }

	private void ActivateFollowCart() {
		// Promotes the follower and moves the extra queue forward one slot. Example: extras
		// [A,B,C,-,-] give follower A and extras [B,C,-,-,-].
		activeCart = followingCart;
		followingCart = null;
		
		for(int i = 0; i < extraCarts.Length; i++) {
			if(extraCarts[i] != null) {

				if(followingCart == null) {
					followingCart = extraCarts[i];
					followingCart.gameObject.SetActive(true);
					followingCart.LerpToParent(followCartParent);
				} else {
					extraCarts[i - 1] = extraCarts[i];
					extraCarts[i - 1].gameObject.SetActive(true);
					extraCarts[i - 1].LerpToParent(extraCartParents[i - 1]);
				}

				// The slot is cleared only when it is the last filled one, so each cart stays in
				// exactly one slot.
				if(i == extraCarts.Length - 1 || extraCarts[i + 1] == null) {
					extraCarts[i] = null;
				}
			}
		}

		//Do this late in the process to make sure it overwrites everything
		activeCart.BecomePlayable(this);
		activeCart.gameObject.SetActive(true);
		activeCart.LerpToParent(activeCartParent);

		SetWheelSounds();
	}
	
	private void Death() {
		// Clearing isPlaying at once blocks more hits and falls while the routine waits.
		if(dead || !isPlaying) {
			return;
		}

		isPlaying = false;

		StartCoroutine(DeathRoutine());
	}

	private IEnumerator DeathRoutine() {
		//Wait until game is no longer frozen
		while(Time.timeScale == 0 || GUIManager.instance.isFrozen) {
			yield return 0;
		}


		// Offers the extra life first. When WarningHeeded is false, one is used and the run goes
		// on.
		Consumable iap = (Consumable)InAppPurchaseHandler.Instance.GetIAP("Extra Life");
		if(iap && (bool)iap.Purchased) {
			yield return GUIManager.instance.ShowWarning("Use one extra cart?", "yes", "no", "ExtraCart");

			if(!GUIManager.WarningHeeded) {
				InAppPurchaseHandler.Instance.ConsumeConsumable(iap);
				MissionHandler.Instance.AddOrthogonalProgressA(14, 4, true);
				FlurryHandler.TrackGameEvent("ingame", "usedConsumable_ExtraLife");
				// A fall below the death line is raised to that line and rescued, so the restored
				// cart is not judged dead again.
				float deathPos = currentModule.GetMinYPosition() - deathDepth;
				if(t.position.y < deathPos) {
					t.position = new Vector3(t.position.x, deathPos, t.position.z);
					StartCoroutine("JumpFromAbyss");
					SoundManager.PlayDialog("TakeOver", activeCart, true);
					SoundManager.PlaySoundEvent("SFX/General/Character/ExtraLife");
				}
				isPlaying = true;
				collisionInvincibilityTimer = collisionInvincibilityTime;
				yield break;
			}
		}

		//Actual death
		dead = true;

		// The real death: sounds stop, the cart is handed to CartManager as the final cart,
		// listeners are told, and GameManager ends the run after one second.
		StopRailSound();
		
		activeCart.Death(false);
		CartManager.instance.SetFinalCart(activeCart);
		activeCart = null;
		
		if(onDeath != null) onDeath();
		isPlaying = false;

		SoundManager.PlaySoundEvent(sounds.gameOver);
		GUIManager.instance.BringOutCurrentPanel();
		
		yield return new WaitForSeconds(1);
		
		GameManager.instance.Death();
	}	
	
	/// <summary>
	/// Determines whether this instance is dead.
	/// </summary>
	/// <returns><c>true</c> if this instance is dead; otherwise, <c>false</c>.</returns>
	public bool IsDead() {
		return dead;
	}

	private void SetWheelSounds() {
		// Switch events choose the sound variants for jump, land and rail based on the active cart
		// type.
		if(activeCart is CartDopey) {
			SoundManager.PlaySwitchEvent(sounds.jump, "DopeyCartJump");
			SoundManager.PlaySwitchEvent(sounds.land, "DopeyCartLand");
			SoundManager.PlaySwitchEvent(sounds.rail, "sfx_7D_General_Dopey_cart_lp");
		} else {
			SoundManager.PlaySwitchEvent(sounds.jump, "GeneralCartJump");
			SoundManager.PlaySwitchEvent(sounds.land, "GeneralCartLand");
			SoundManager.PlaySwitchEvent(sounds.rail, "sfx_7D_General_cart_lp");
		}
	}

	public void StopRailSound() {
        if (isBull) SoundManager.StopSound(sounds.bullRail); else {
            SoundManager.StopSound(sounds.rail);
            if (spikeWheels) SoundManager.StopSound(sounds.spikeWheels);
        }
	}

	public void StartRailSound() {
        // If the game is paused when the rail sound starts, the loops are paused at once.
        if (isBull) SoundManager.PlaySoundEvent(sounds.bullRail); else {
            SoundManager.PlaySoundEvent(sounds.rail);
            if (spikeWheels) SoundManager.PlaySoundEvent(sounds.spikeWheels);
        }
		if(Time.timeScale == 0) {
			SoundManager.PauseSound(sounds.bullRail, true);
			SoundManager.PauseSound(sounds.rail, true);
			SoundManager.PauseSound(sounds.spikeWheels, true);
		}
	}

	private void DoJump() {
		// Only records the request. FixedUpdate carries out the jump in its next step.
		if(byProxy || dead || playerControllerOverridden || !isPlaying) {
			return;
		}
		
		jump = true;
		holdingJump = true;
	}

	private void StopJump() {
        // Releasing jump ends the boosted lift and the juice, and restores the juice override that
        // ObstacleJump set.
        holdingJump = false;
		tempJumpStrength = 0;
		if(restoreJumpJuiceAfterThisJump) {
			restoreJumpJuiceAfterThisJump = false;
			overrideJumpExtendTime = -1;
		}
		jumpJuice = 0;
	}

	private void DoSwitch() {
		if(dead || !canSwitch || playerControllerOverridden || !isPlaying) {
			return;
		}

		SwitchCarts();
	}

	private void DoSpecial() {
		// Needs a full meter and no running special. It resumes time when paused, but not while
		// assets load.
		if(byProxy || dead || playerControllerOverridden || specialActive || !isPlaying || 
		(special < 1 || (Time.timeScale == 0 && AssetManager.instance.Loading))) {
			return;
		}
		if(Time.timeScale == 0) {
			Time.timeScale = 1;
		}

		SaveManager.instance.CompleteTutorial("SpecialTutorialCompleted");
		GUIManager.instance.BringOutPanel("TutorialPanel", 0, false);

		GUIManager.instance.KillSpecialButton();
		GUIManager.instance.ActivatePauseButton(true);

		ModuleManager.Instance.SneakyPreload();

		GameManager.instance.ResetSpecial();
		StartCoroutine(SpecialRoutine());
	}

	private IEnumerator SpecialRoutine() {
		// Switching is blocked while the active cart's special coroutine runs.
		canSwitch = false;
		specialActive = true;
		specialCooldown = activeCart.specialCooldown;
		yield return activeCart.ActivateSpecial();
		canSwitch = true;
		specialActive = false;
	}

	/// <summary>
	/// Sets invulnerable and raises onInvulnerable or onVulnerable to match.
	/// </summary>
	public void SetInvincibleState(bool state) {
		invulnerable = state;
		
		if(state) {
			if(onInvulnerable != null) onInvulnerable();
		} else {
			if(onVulnerable != null) onVulnerable();
		}
	}

	public void SetOverrideValues(float minimumSpeed, float maximumSpeed, float acceleration,
			float deceleration, float friction, float jumpStrength, float gravity, float maxFallSpeed, float jumpExtendTime) {
		// Negative values, or values below -500 for gravity, leave that tuning at its normal
		// source.
		overrideMinimumSpeed = minimumSpeed;
		overrideMaximumSpeed = maximumSpeed;
		overrideAcceleration = acceleration;
		overrideDeceleration = deceleration;
		
		overrideFriction = friction;
		
		overrideJumpStrength = jumpStrength;
		overrideGravity = gravity;
		overrideMaxFallSpeed = maxFallSpeed;
		overrideJumpExtendTime = jumpExtendTime;
	}

	public void ResetOverrideValues() {
		overrideMinimumSpeed = -1;
		overrideMaximumSpeed = -1;
		overrideAcceleration = -1;
		overrideDeceleration = -1;
		
		overrideFriction = -1;
		
		overrideJumpStrength = -1;
		overrideGravity = -1000;
		overrideMaxFallSpeed = -1;
		overrideJumpExtendTime = -1;
	}

	public void OverridePlayerController(bool state, bool abandonSpline = true) {
		// When on, FixedUpdate only tracks position. When off, the cart either drops its rail so
		// it falls instead of jumping, or resumes the rail sound. lastPosition is reset so the
		// move made during the override does not count as velocity.
		if(state) {
			StopRailSound();
		}
		else {	//this prevents the player from jumping when you use a special
			if(abandonSpline) {
				currentSpline = null;
				wasGrounded = false;
			} else {
				if(currentSpline != null) {
					StartRailSound();
				}
			}
			lastPosition = t.position;
		}
		playerControllerOverridden = state;
	}

	public void SetCurrentSpeed(float speed) {
		// Sets the horizontal air speed only. The rail speed is left alone.
		jumpVelocityX = speed;
	}

	public void SetOverrideVelocity(Vector3 vel) {
		jumpVelocityX = vel.x;
		jumpingVelocity = vel.y;
	}

	public void HideFollowCart(bool hide) {
		// Hides or shows the follower and extra carts, and turns off cart pickups in the current
		// and next modules except the follower's own.
		if(followingCart) {
			followingCart.gameObject.SetActive(!hide);
		}

		foreach(CartBase cart in extraCarts) {
			if(cart != null) {
				cart.gameObject.SetActive(!hide);
			}
		}
		DeactivateCartPickups(followingCart);
	}

	public void DeactivateCartPickups(CartBase exception = null) {
		currentModule.DeactivateGetCartPickups(exception);
		nextModule.DeactivateGetCartPickups(exception);
	}

	private void UpdateSpecial(float special) {
		this.special = special;
		// The button lights only at a full meter.
		if(special == 1) {
			GUIManager.instance.LightSpecialButton();
		}
	}

	/// <summary>
	/// Newly revised obstacle jumping.
	/// Called from obstacles or anywhere that needs it.
	/// The properties inputStrength, juice, and minStrength are for obstacles only; they're not required
	/// </summary>
	/// <param name="inputStrength">The (default) jump strength for the obstacle bounce.</param> 
	/// <param name="minStrength">The minimum obstacle bounce - even without holding the jump button</param>
	/// <param name="juice">The amount of time that the obstacle's jumping velocity can last when you're holding the jump button.</param>
	public void ObstacleJump(float inputStrength = -1, float minStrength = -1, float juice = -1) {
		// Opens the space-jump window, so a press soon after the bounce uses bounceStrength. The
		// juice override applies only when none is set, and StopJump undoes it.
		StartSpaceJumpWindow();
		ResetTimeSinceGrounded();
		if (juice != -1 && overrideJumpExtendTime == -1) {
			overrideJumpExtendTime = juice;
			restoreJumpJuiceAfterThisJump = true;
			hasDoubleJumped = false;
		}
		if (inputStrength != -1) {
			bounceStrength = inputStrength;
			// Not holding gives minStrength, holding gives inputStrength, and an
			// overrideJumpStrength of 0 or more beats both: 20/10 while not holding gives 10.
			if (minStrength != -1 && !holdingJump) {
				jumpingVelocity = overrideJumpStrength < 0 ? minStrength : overrideJumpStrength;
			} else {
				jumpingVelocity = overrideJumpStrength < 0 ? inputStrength : overrideJumpStrength;
			}
		} else {
			jumpingVelocity = JumpStrength;
		}
		wasGrounded = false;
		if (holdingJump) ResetJumpJuice();
		if (onJump != null) onJump();
	}

	public float GetJumpingVelocity() {
		return jumpingVelocity;
	}
	
	public Vector3 GetPosition() {
		return t.position;
	}
	
	public Vector3 GetVelocity() {
		return lastVelocity;
	}
	
	public void SetMaximumJumpVelocity(float maximumJumpVelocity) {
		this.maximumJumpVelocity = maximumJumpVelocity;
	}

	/// <summary>
	/// Determines whether the PlayerController is currently playing
	/// </summary>
	/// <returns><c>true</c> if this instance is playing; otherwise, <c>false</c>.</returns>
	public bool IsPlaying() {
		return isPlaying;
	}
	public void StopPlaying() {
		isPlaying = false;
	}

	public void SetCollisionRadius(float height, float width) {
		coh.SetCollisionRadius(height, width);
	}

	public void ResetCollisionRadius() {
		coh.ResetCollisionRadius();
	}

	/// <summary>
	/// 'Juice' meaning the ability to jump higher when pressing jump. All reset, 
	/// but if you don't let go of jump, you don't get as much as a boost.
	/// </summary>
	public void ResetJumpJuice() {
		jumpJuice = JumpExtendTime;
	}

	/// <summary>
	/// Forces the air rotation on the next rotation update.
	/// </summary>
	public void DoAirRotation() {
		doAirRotation = true;
	}

	public ModuleSpline GetCurrentSpline() {
		return currentSpline;
	}

	public void PlaceOnSpline(ModuleSpline spline, float time, bool forceGrounded = false) {
		// Waits for a fixed step. Then it snaps onto the rail if grounded or forced, otherwise it
		// moves only x to match.
		StartCoroutine(PlaceOnSplineRoutine(spline, time, forceGrounded));
	}

	private IEnumerator PlaceOnSplineRoutine(ModuleSpline spline, float time, bool forceGrounded = false) {
		yield return new WaitForFixedUpdate();
		if(currentSpline != null || forceGrounded) {
			currentSpline = spline;
			wasGrounded = true;
			passedTime = time;
			transform.position = spline.GetSpline().GetPositionOnSpline(time);
		} else {
			transform.position = new Vector3(spline.GetSpline().GetPositionOnSpline(time).x, transform.position.y, transform.position.z);
		}

		if(dopeyCompanion) {
			// The companion is placed slightly ahead, capped at 0.8: 0.3 gives 0.5 and 0.7 gives
			// 0.8.
			dopeyCompanion.PlaceOnSpline(spline, Mathf.Min(time + 0.2f, 0.8f));
		}
	}

	public void AirFriction() {
		// Called each falling step with the parachute open: the speed decays per second and is
		// floored at MinimumSpeed.
		jumpVelocityX *= Mathf.Pow(iapData.parachuteSlowdownSpeed, Time.fixedDeltaTime);
		if(jumpVelocityX < MinimumSpeed) jumpVelocityX = MinimumSpeed;
	}

	/// <summary>
	/// Releases the previous module.
	/// </summary>
	public void ReleaseLastModule() {
		previousModule.ReleaseModule();
	}

	private bool SpaceJumpAvailable {
		// The window is open while airborne time since the last landing or bounce is under
		// groundedThreshold. Setting the timer to the threshold closes it.
		get {
			return spaceJumpTimer < groundedThreshold;
		}
	}

	public void DismissSpaceJump() {
		spaceJumpTimer = groundedThreshold;
	}

	public void StartSpaceJumpWindow() {
		spaceJumpTimer = 0;
	}

	public void ResetTimeSinceGrounded() {
		timeSinceGrounded = 0;
	}

	public void ResetTimeSinceAirborne() {
		timeSinceAirborne = 0;
	}

	public void ConsiderNotFlyingAnymore() {
		// Flight ends only past flyingDistance. The cart is then dropped 3 units above the start
		// module's top so the air search can find a rail.
		if(flying) {
			if(transform.position.x > iapData.flyingDistance) {
				transform.position = new Vector3(transform.position.x, ModuleManager.Instance.CurrentEnvironment.startModule.GetMaxYPosition() + 3, 0);
				flying = false;
				byProxy = false;
			}
		}
	}

	public void StopSpeedShield() {
		// Turns the shield off at once, without the shrink countdown.
		timeSpentShielded = 0;
		speedShielded = false;
		speedShield.gameObject.SetActive(false);
	}
}
