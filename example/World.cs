using UnityEngine;

// The game scene's world as the scene file would hold it: the seven cart prefabs and CartManager, the
// player with its cart parents, handlers and posts, the main camera, AssetManager with the environment
// and menu-art scenes, ModuleManager with the environments' module kits, the pools and the flying
// pickup. Art is a blank placeholder.
public static class World
{
	// The environments: kit name, store item and scene name; their scenes have build indices 2, 3, ...
	// and the menu art comes after them.
	public static readonly string[] environments = { "Mines", "Forest" };
	const string MenuArt = "MenuArt";

	// The cart prefabs in CartManager's order, the dwarf indices the code uses.
	public static CartBase[] carts;

	public static CartManager cartManager;
	public static PlayerController player;
	public static ModuleManager moduleManager;
	public static CartCamera cartCamera;

	// The gadgets: prefab (and gadget position) name, and the PlayerController.IAPData field holding it.
	static readonly string[,] gadgets =
	{
		{ "Double Jump", "doubleJumpPrefab" }, { "Brakes", "brakesPrefab" }, { "Jewel Stick", "jewelStickPrefab" },
		{ "Jumping Jello", "jelloJumpPrefab" }, { "Landing Boost", "landingBoostPrefab" }, { "Magic Jewel", "magicJewelPrefab" },
		{ "Magic Lens", "magicLensPrefab" }, { "Parachute", "parachutePrefab" }, { "Plow", "plowPrefab" },
		{ "Speed Demon", "speedDemonPrefab" }, { "Spike Wheels", "spikeWheelsPrefab" }, { "Steam Engine", "steamEnginePrefab" }
	};

	public static void Register()
	{
		for (int i = 0; i < environments.Length; i++)
		{
			string name = environments[i];
			Host.RegisterScene(2 + i, name, () => Environment(name));
		}
		Host.RegisterScene(2 + environments.Length, MenuArt, () => Make.Add<EnvironmentScene>(MenuArt, null).isMenu = true);
		Host.RegisterResource("PoolManager", Pools());
		carts = Carts();
	}

	public static void Build()
	{
		AssetManager assets = Make.Add<AssetManager>("AssetManager", null);
		assets.sceneNames = environments;
		assets.menuSceneName = MenuArt;

		// The carts (made in CartManager's Awake) take GameManager.onStartGame ahead of the player, so a
		// cart has its look when the player makes it playable.
		cartManager = Make.Add<CartManager>("CartManager", null).Set("cartPrefabs", carts);
		moduleManager = Modules();
		player = Player();
		cartCamera = MainCamera();

		GameObject flying = Make.Object("FlyingPickup", null);
		flying.AddComponent<BoxCollider2D>().isTrigger = true;
		flying.AddComponent<SpriteRenderer>();
		flying.AddComponent<FlyingPickup>();
	}

	// An inactive object to build a prefab under; Host.MakePrefab makes it one.
	public static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameObject Child(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject go = Make.Object(name, parent);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static GameObject Sprite(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject go = Child(name, parent, x, y);
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	static AnimationCurve Curve(params float[] timesAndValues)
	{
		AnimationCurve curve = new AnimationCurve();
		for (int i = 0; i < timesAndValues.Length; i += 2)
		{
			curve.AddKey(new Keyframe(timesAndValues[i], timesAndValues[i + 1]));
		}
		return curve;
	}

	static CameraShake Shake(float power)
	{
		CameraShake shake = new CameraShake();
		shake.power = new Vector2(power, power);
		shake.speed = 40;
		shake.drag = 0.01f;
		shake.buildupDuration = 0.05f;
		return shake;
	}

	static GameObject Particles(string name, Transform parent)
	{
		GameObject go = parent == null ? Prefab(name) : Make.Object(name, parent);
		go.AddComponent<ParticleSystem>();
		return go;
	}

	// The seven carts, each with its animator, wheels, the parts the menu and the store hide, a gadget
	// position for every gadget, and the parts its special uses.
	static CartBase[] Carts()
	{
		GameObject puff = Host.MakePrefab(Particles("Puff", null));

		// Bashful's bull: five seconds, faster and invincible, alarms two and one second before the end.
		CartBashful bashful = Cart<CartBashful>("Bashful");
		GameObject bull = Sprite("SpecialRoot", bashful.transform);
		bull.AddComponent<Animator>();
		bashful.Set("normalRoot", bashful.transform.Find("Body")).Set("specialRoot", bull.transform).Set("specialAnimator", bull.GetComponent<Animator>())
			.Set("softAlarmObject", Sprite("SoftAlarm", bashful.transform)).Set("hardAlarmObject", Sprite("HardAlarm", bashful.transform))
			.Set("softAlarmTime", 2f).Set("hardAlarmTime", 1f).Set("bullLandCameraShake", Shake(0.2f)).Set("bullRunCameraShake", Shake(0.05f))
			.Set("duration", 5f).Set("overrideMinimumSpeed", 16f).Set("overrideMaximumSpeed", 20f);
		bashful.sounds = new CartBashful.Sounds
		{
			bullSpawn = "SFX/Bashful/BullSpawn", bullLoop = "SFX/Bashful/BullLoop", bullWarning = "SFX/Bashful/BullWarning",
			stopBullWarning = "SFX/Bashful/StopBullWarning", bullEnd = "SFX/Bashful/BullEnd", stopBullLoop = "SFX/Bashful/StopBullLoop"
		};

		// Doc's helicopter: holding rises at up to 4 units a second (gravity turned upward), letting go
		// falls at half gravity; after six seconds holding only glides down at 3 units a second.
		CartDoc doc = Cart<CartDoc>("Doc");
		doc.Set("sputterParticles", Particles("Sputter", doc.transform).GetComponent<ParticleSystem>()).Set("useFreeFlight", true).Set("duration", 6f)
			.Set("overrideFlyGravity", -20f).Set("overrideGravity", 15f).Set("overrideMaxFallSpeed", 3f);
		doc.sounds = new CartDoc.Sounds
		{
			helicopterBegins = "SFX/Doc/HelicopterBegins", helicopterUp = "SFX/Doc/HelicopterUp", helicopterDown = "SFX/Doc/HelicopterDown",
			sputter = "SFX/Doc/Sputter", helicopterEnds = "SFX/Doc/HelicopterEnds"
		};

		// Dopey's companion rides ahead of the cart, fast enough to keep up; its collider takes the gems,
		// rocks and chests it meets.
		CartDopey dopey = Cart<CartDopey>("Dopey");
		DopeySpecialCharacter companion = Make.Add<DopeySpecialCharacter>("DopeyCompanion", dopey.transform);
		Sprite("Companion", companion.transform).AddComponent<Animator>();
		companion.gameObject.AddComponent<BoxCollider2D>().center = new Vector2(0, 0.5f);
		companion.gameObject.AddComponent<Rigidbody2D>();
		companion.Set("landCameraShake", Shake(0.1f)).Set("deathCameraShake", Shake(0.3f)).Set("maximumSpeed", 30f).Set("jumpStrength", 12f).Set("gravity", 30f);
		companion.sounds = new DopeySpecialCharacter.Sounds
		{
			jump = "SFX/Dopey/CompanionJump", land = "SFX/Dopey/CompanionLand", death = "SFX/Dopey/CompanionDeath", skate = "SFX/Dopey/CompanionSkate"
		};
		// Out of play until the special sends it out (copies without the cart would ride on their own).
		companion.gameObject.SetActive(false);
		dopey.Set("dopeySpecialCharacter", companion);
		dopey.sounds = new CartDopey.Sounds { spawnElephant = "SFX/Dopey/SpawnElephant" };

		// Grumpy's goat hops a twentieth of a second a unit to each thing on screen and eats it.
		CartGrumpy grumpy = Cart<CartGrumpy>("Grumpy");
		GameObject goat = Sprite("Goat", grumpy.transform);
		goat.AddComponent<Animator>();
		grumpy.Set("goat", goat).Set("chestMask", (LayerMask)512).Set("burpCameraShake", Shake(0.3f))
			.Set("jumpCurve", Curve(0, 0, 0.5f, 1, 1, 0)).Set("introScaleCurve", Curve(0, 0, 1, 1)).Set("eatCurve", Curve(0, 1, 1, 1)).Set("outroScaleCurve", Curve(0, 1, 1, 0))
			.Set("moveTime", 0.05f).Set("eatGemTime", 0.1f).Set("eatRockTime", 0.3f).Set("eatEnemyTime", 0.3f).Set("eatChestTime", 0.4f).Set("eatFlyingGemTime", 0.2f);
		grumpy.sounds = new CartGrumpy.Sounds
		{
			intro = "SFX/Grumpy/GoatIntro", eatLoop = "SFX/Grumpy/Eat", stopEat = "SFX/Grumpy/StopEat", jump = "SFX/Grumpy/GoatJump",
			hiccup = "SFX/Grumpy/Hiccup", burpSmall = "SFX/Grumpy/BurpSmall", burpMedium = "SFX/Grumpy/BurpMedium", burpBig = "SFX/Grumpy/BurpBig"
		};

		// Happy's magnet pulls the gems within 4 units for five seconds.
		CartHappy happy = Cart<CartHappy>("Happy");
		happy.Set("magnetParticlePrefab", puff).Set("jewelMask", (LayerMask)(1 << 13)).Set("duration", 5f);
		happy.sounds = new CartHappy.Sounds { song = "Music/HappySpecial" };

		// Sleepy's dream: six seconds of floating, alarms two and one second before the end.
		CartSleepy sleepy = Cart<CartSleepy>("Sleepy");
		GameObject sleepwalk = Sprite("Sleepwalk", sleepy.transform);
		sleepwalk.AddComponent<Animator>();
		sleepy.Set("sleepwalkTransform", sleepwalk).Set("kartTransform", sleepy.transform.Find("Body").gameObject).Set("puffParticlesPrefab", puff)
			.Set("softAlarmObject", Sprite("SoftAlarm", sleepy.transform)).Set("hardAlarmObject", Sprite("HardAlarm", sleepy.transform))
			.Set("softAlarmTime", 2f).Set("hardAlarmTime", 1f).Set("duration", 6f);
		sleepy.sounds = new CartSleepy.Sounds
		{
			dreamStarts = "SFX/Sleepy/DreamStarts", dreamSong = "SFX/Sleepy/DreamSong", stopDreamSong = "SFX/Sleepy/StopDreamSong", jump = "SFX/Sleepy/Jump",
			alarmTick = "SFX/Sleepy/AlarmTick", alarmRing = "SFX/Sleepy/AlarmRing"
		};

		// Sneezy's sneeze: a second in which the cart stands still a moment, then shoots off at 26 units a
		// second, slowing to 12.
		CartSneezy sneezy = Cart<CartSneezy>("Sneezy");
		sneezy.Set("speedCurve", Curve(0, 1.5f, 1, 0.6f)).Set("inAirGravityCurve", Curve(0, 0, 1, 1)).Set("sneezeCameraShake", Shake(0.3f));
		sneezy.sounds = new CartSneezy.Sounds { sneeze = "SFX/Sneezy/Sneeze" };

		CartBase[] all = { bashful, doc, dopey, grumpy, happy, sleepy, sneezy };
		foreach (CartBase cart in all)
		{
			Host.MakePrefab(cart.gameObject);
		}
		return all;
	}

	static T Cart<T>(string niceName) where T : CartBase
	{
		GameObject root = Prefab("Cart" + niceName);
		root.AddComponent<Animator>();
		GameObject body = Sprite("Body", root.transform);
		GameObject dwarf = Sprite("Dwarf", body.transform, 0, 0.8f);
		T cart = root.AddComponent<T>();
		cart.niceName = niceName;
		cart.cartIapNames = new[] { niceName + " Cart 1", niceName + " Cart 2", niceName + " Cart 3" };
		cart.rotateSpeed = 40;
		cart.specialCooldown = 20;
		cart.wheels = new[] { Sprite("Wheel1", body.transform, -0.4f, 0.2f).transform, Sprite("Wheel2", body.transform, 0.4f, 0.2f).transform };
		cart.hideInMenu = new[] { Sprite("Shadow", root.transform) };
		cart.hideInStore = new[] { dwarf };
		cart.hideInStoreWhileStill = new[] { Sprite("Dust", root.transform) };
		Transform holder = Child("Gadgets", body.transform, 0, 0.5f).transform;
		for (int i = 0; i < gadgets.GetLength(0); i++)
		{
			cart.AddGadgetObject(Child(gadgets[i, 0], holder).transform);
		}
		return cart;
	}

	static GameObject Gadget(string name)
	{
		GameObject root = Prefab(name);
		root.AddComponent<Animator>();
		Sprite("Art", root.transform);
		if (name == "Brakes")
		{
			Child("Sparks1", root.transform).SetActive(false);
		}
		if (name == "Steam Engine")
		{
			Particles("Steam", root.transform);
		}
		return Host.MakePrefab(root);
	}

	// The player: cart parents, the obstacle and pickup handlers, the speed shield, the posts, and the
	// riding values (speeds in units a second, a module character being two units).
	static PlayerController Player()
	{
		GameObject go = Make.Object("PlayerController", null);
		go.AddComponent<BoxCollider2D>();
		Transform[] extra = new Transform[5];
		for (int i = 0; i < extra.Length; i++)
		{
			extra[i] = Child("ExtraCartParent" + i, go.transform, -5 - 2.5f * i).transform;
		}
		GameObject shield = Child("SpeedShield", go.transform);
		Child("Trail", shield.transform).AddComponent<TrailRenderer>();
		GameObject record = Child("RecordPost", null);
		Child("Particles", record.transform);
		GameObject multiplier = Child("MultiplierPost", null);
		Sprite("Dist_2000", multiplier.transform);
		Sprite("Dist_1000", multiplier.transform);
		Child("Particles", multiplier.transform);

		AnimationCurve blink = Curve(0, 1, 0.1f, 0.2f, 0.2f, 1);
		blink.postWrapMode = WrapMode.Loop;
		PlayerController pc = go.AddComponent<PlayerController>();
		Handler<CartObstacleHandler>("ObstacleHandler", go.transform).Set("playerController", pc);
		Handler<CartPickupHandler>("PickupHandler", go.transform);

		pc.Set("moduleManager", moduleManager).Set("activeCartParent", Child("ActiveCartParent", go.transform).transform)
			.Set("followCartParent", Child("FollowCartParent", go.transform, -2.5f).transform).Set("extraCartParents", extra)
			.Set("recordPost", record.transform).Set("multiplierPost", multiplier.transform).Set("startPos", new Vector3(0, -2, 0))
			.Set("secondsUntilMaximumSpeed", 120f).Set("minSpeedOverTime", Curve(0, 10, 1, 16)).Set("maxSpeedOverTime", Curve(0, 16, 1, 22))
			.Set("acceleration", 10f).Set("deceleration", 5f).Set("absoluteMaxSpeed", 30f)
			.Set("jumpStrength", 12f).Set("jumpExtendTime", 0.25f).Set("gravity", 30f).Set("maxFallSpeed", 20f)
			.Set("jumpFromAbyssStrength", new Vector2(10, 15)).Set("fallRescue", true).Set("blinkWhileInvincible", true)
			.Set("blinkCurve", blink).Set("rescueCurve", Curve(0, 0, 0.5f, 2, 1, 0))
			.Set("landingBoostCameraShake", Shake(0.2f)).Set("landingSpeedFactorUphill", 0.1f).Set("landingSpeedFactorDownhill", 0.1f);
		pc.speedShield = shield.transform;
		pc.gainShieldSpeedThreshold = 20;
		pc.loseShieldSpeedThreshold = 16;
		pc.loseShieldDelay = 1;
		pc.sounds = new PlayerController.SoundEvents
		{
			land = "SFX/General/Land", rail = "SFX/General/Rail", stopRail = "SFX/General/StopRail", jump = "SFX/General/Jump",
			attach = "SFX/General/Attach", jelloJump = "SFX/Gadgets/JelloJump", doubleJump = "SFX/Gadgets/DoubleJump",
			parachuteOpen = "SFX/Gadgets/ParachuteOpen", landingBoost = "SFX/Gadgets/LandingBoost", brakes = "SFX/Gadgets/Brakes",
			gemGrow = "SFX/Gadgets/GemGrow", steamBoost = "SFX/Gadgets/SteamBoost", spikeWheels = "SFX/Gadgets/SpikeWheels",
			gameOver = "SFX/General/GameOver", bullJump = "SFX/Bashful/BullJump", bullLand = "SFX/Bashful/BullLand",
			bullRail = "SFX/Bashful/BullRail", bullAttack = "SFX/Bashful/BullAttack"
		};
		PlayerController.IAPData d = pc.iapData;
		for (int i = 0; i < gadgets.GetLength(0); i++)
		{
			d.Set(gadgets[i, 1], Gadget(gadgets[i, 0]));
		}
		d.jewelMask = 1 << 13;
		d.speedDemonSpeed = Curve(0, 18, 1, 26);
		d.parachuteFallSpeed = 3;
		// The Magic Lens grows about half the gems it sees 8 units ahead to twice their size and five
		// times their value; the Steam Engine pushes uphill; a landing after half a second in the air
		// gets the Landing Boost, the full boost after a second; the Head Start flies at 30 units a
		// second for the first 300 units, about 3 units above the track (each step adds the offset and
		// eases back by five times the step: 0.3 / (5 * 0.02) = 3).
		d.jewelGrowDistance = 8;
		d.jewelGrowChancePerSecond = 5;
		d.jewelSize = 2;
		d.jewelGrowTime = 0.3f;
		d.bigJewelValueMultiplier = 5;
		d.steamEngineAcceleration = 15;
		d.landBoostMinTime = 0.5f;
		d.landBoostMaxTime = 1;
		d.flyingX = 30;
		d.flyingYAdjust = 5;
		d.flyingYTurbulenceDist = 0.05f;
		d.flyingYTurbulenceSpeed = 3;
		d.flyingDistance = 300;
		d.flyingYOffset = 0.3f;
		return pc;
	}

	static T Handler<T>(string name, Transform parent) where T : Component
	{
		GameObject go = Make.Object(name, parent);
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<Rigidbody2D>();
		return go.AddComponent<T>();
	}

	static CartCamera MainCamera()
	{
		GameObject go = Make.Object("MainCamera", null);
		go.tag = "MainCamera";
		go.AddComponent<Camera>().orthographicSize = 6;
		CartCamera cam = go.AddComponent<CartCamera>();
		cam.Set("playerController", player).Set("targetTransform", player.transform).Set("offset", new Vector3(4, 0, -15));
		cam.slowZoom = 6;
		cam.fastZoom = 8;
		cam.cameraZoomSpeed = 1;
		cam.speedLimitMinForZoom = 10;
		cam.speedLimitMaxForZoom = 20;
		return cam;
	}

	// ModuleManager with the start, tutorial and transition modules, the shared modules by difficulty,
	// and a kit for each environment (its start module and its own modules by difficulty).
	static ModuleManager Modules()
	{
		ModuleManager manager = Make.Add<ModuleManager>("ModuleManager", null);
		manager.Set("gameStartModule", Track.GameStart());
		manager.tutorialModule = Track.Tutorial();
		manager.transitionModule = Track.Transition();
		manager.globalEasy = Track.Shared(0);
		manager.globalMedium = Track.Shared(1);
		manager.globalHard = Track.Shared(2);
		manager.environments = new ModuleManager.EnvironmentModuleKit[environments.Length];
		for (int e = 0; e < environments.Length; e++)
		{
			ModuleManager.EnvironmentModuleKit kit = new ModuleManager.EnvironmentModuleKit();
			kit.name = environments[e];
			kit.startModule = Track.Start(environments[e]);
			kit.difficultyLevels = new ModuleManager.DifficultyLevel[3];
			for (int level = 0; level < 3; level++)
			{
				kit.difficultyLevels[level] = new ModuleManager.DifficultyLevel();
				kit.difficultyLevels[level].modules = Track.Own(e, level);
			}
			manager.environments[e] = kit;
		}
		return manager;
	}

	// An environment scene: its rail material, the transition it plays, a background of one parallax
	// layer and the art the modules' markers borrow (a lamp), all under its EnvironmentScene.
	static void Environment(string name)
	{
		EnvironmentScene scene = Make.Add<EnvironmentScene>(name, null);
		scene.splineMaterial = new Material(Shader.Find("Sprites/Default"));
		scene.splineMaterial.name = name + " rails";
		scene.transition = Sprite("Transition", scene.transform).transform;
		scene.transition.gameObject.AddComponent<Animator>();
		scene.background = Child("Background", scene.transform).transform;
		scene.background.localPosition = new Vector3(0, 0, 10);
		ParallaxLayer layer = Make.Add<ParallaxLayer>("Far", scene.background).Set("xMultiplicationFactor", 0.5f).Set("yMultiplicationFactor", 0.5f);
		GameObject hills = Sprite(name + " hills", layer.transform);
		Child("StartPosition", hills.transform, -10);
		Child("EndPosition", hills.transform, 10);
		Sprite("Lamp", scene.transform);
	}

	// The "PoolManager" resource: a pool for each kind of thing the modules' markers name.
	static GameObject Pools()
	{
		GameObject root = Prefab("PoolManager");
		root.AddComponent<PoolManager>();
		Pool(root, Gem(), 60);
		Pool(root, CartPickup(), 8);
		Pool(root, Rock(), 12);
		Pool(root, Enemy(), 8);
		Pool(root, Chest(), 6);
		Pool(root, CameraTrigger<TriggerSetCameraOffset>("CameraOffset").Set("offset", new Vector2(8, 0)).Set("setY", false).GetComponent<PooledBase>(), 4);
		Pool(root, CameraTrigger<TriggerResetCameraOffset>("CameraReset").Set("resetY", false).GetComponent<PooledBase>(), 4);
		return root;
	}

	// A trigger across the track that moves the camera's offset, taken from a pool so it is armed again
	// each time its module is placed.
	static T CameraTrigger<T>(string name) where T : TriggerBase
	{
		GameObject go = Prefab(name);
		Trigger(go, 1, 40).center = Vector2.zero;
		T trigger = go.AddComponent<T>();
		go.AddComponent<PooledTriggerBase>();
		return trigger;
	}

	static void Pool(GameObject manager, PooledBase prefab, int size)
	{
		Make.Add<PoolBase>(prefab.name, manager.transform).Set("pooledObjectPrefab", prefab).Set("poolSize", size);
		Host.MakePrefab(prefab.gameObject);
	}

	static BoxCollider2D Trigger(GameObject go, float width, float height)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(width, height);
		box.center = new Vector2(0, height / 2);
		return box;
	}

	static PooledBase Gem()
	{
		GameObject go = Prefab("Gem");
		go.layer = 13;
		Trigger(go, 0.6f, 0.6f).center = Vector2.zero;
		TriggerPickupScore gem = go.AddComponent<TriggerPickupScore>();
		gem.Set("renderers", new Renderer[] { go.AddComponent<SpriteRenderer>() });
		gem.sounds.pickup = "SFX/General/Gem";
		gem.sounds.bigPickup = "SFX/General/BigGem";
		return go.AddComponent<PooledTriggerBase>();
	}

	static PooledBase CartPickup()
	{
		GameObject go = Prefab("CartPickup");
		Trigger(go, 1.2f, 1.5f);
		go.AddComponent<TriggerPickupCart>().Set("tutorialArrow", Sprite("TutorialArrow", go.transform, 0, 2));
		return go.AddComponent<PooledTriggerBase>();
	}

	// Each obstacle sits on its pooled object's root, ahead of the pool wrapper, so that its Start (which
	// the pool markers rely on) runs before the wrapper hides the fresh copy.
	static T Obstacle<T>(string name, float width, float height) where T : ObstacleBase
	{
		GameObject go = Prefab(name);
		go.layer = 9;
		Trigger(go, width, height);
		go.AddComponent<Animator>();
		Sprite("Art", go.transform);
		return go.AddComponent<T>();
	}

	static PooledBase Rock()
	{
		return Obstacle<ObstacleBase>("Rock", 1, 1).gameObject.AddComponent<PooledObstacle>();
	}

	static PooledBase Enemy()
	{
		ObstacleSplineMovement enemy = Obstacle<ObstacleSplineMovement>("Enemy", 1, 1.5f);
		enemy.grim = Sprite("Grim", enemy.transform);
		enemy.hildy = Sprite("Hildy", enemy.transform);
		enemy.Set("tutorialArrow", Sprite("TutorialArrow", enemy.transform, 0, 2)).Set("movementSpeed", -0.5f).Set("activationDistance", 12f)
			.Set("bigJumpStrength", 16f).Set("autoJumpStrength", 10f).Set("jumpJuice", 0.2f);
		enemy.soundsEnemy.bounce = "SFX/General/EnemyBounce";
		enemy.soundsEnemy.death = "SFX/General/EnemyDeath";
		return enemy.gameObject.AddComponent<PooledObstacle>();
	}

	static PooledBase Chest()
	{
		ObstacleTreasureChest chest = Obstacle<ObstacleTreasureChest>("Chest", 1.5f, 1);
		Sprite("Chest_Root", chest.transform);
		chest.Set("tutorialArrow", Sprite("TutorialArrow", chest.transform, 0, 2)).Set("wingObjects", new[] { Sprite("WingLeft", chest.transform, -1), Sprite("WingRight", chest.transform, 1) })
			.Set("contentPoolName", "Gem").Set("contentSuckForce", 2f).Set("contentSpread", 3f)
			.Set("bigJumpStrength", 16f).Set("autoJumpStrength", 10f).Set("jumpJuice", 0.2f);
		chest.soundsChest.open = "SFX/General/ChestOpen";
		chest.soundsChest.openFlying = "SFX/General/ChestOpenFlying";
		chest.soundsChest.bounce = "SFX/General/ChestBounce";
		return chest.gameObject.AddComponent<PooledObstacle>();
	}
}
