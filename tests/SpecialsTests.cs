using Fabric;
using UnityEngine;
using Xunit;

// The specials (J13), the gadgets (J19) and the consumables (J20) in runs started as the program starts
// them, by a returning player (the tutorials done) who picks a dwarf in the carousel; where a test is not
// about the meter, it is filled through the game's own GameManager.AddSpecial.
public class SpecialsTests
{
	// J13: riding fills the meter, a twentieth a second; full, the special button lights and, the first
	// time, the special tutorial stops the ride until the lit button is pressed, which runs the special
	// as it goes down (the meter empty and still while it runs).
	[Fact]
	public void RidingFillsTheMeterAndTheLitButtonRunsTheSpecial()
	{
		Save();
		PlayerPrefs.SetInt("SpecialTutorialCompleted", 0);
		PlayerController player = Ride(0);
		UISlider meter = GameObject.Find("SpecialBar").GetComponent<UISlider>();
		float before = meter.value;
		Host.Step(120);
		Assert.Equal(before + 0.1f, meter.value, 2);
		Assert.Null(GameObject.Find("SpecialActive"));
		GameManager.instance.AddSpecial(1 - meter.value);
		Host.Step();
		Assert.Equal("Special ready!", Play.Text("SpecialActive/Label"));
		Assert.Equal(0, Time.timeScale);
		float x = player.transform.position.x;
		Host.Step(60);
		Assert.Equal(x, player.transform.position.x);
		UICamera.Press(GameObject.Find("SpecialButton"), Vector2.zero);
		Host.Step();
		Assert.True(Posted("Dialog/Bashful/SpecialStart"));
		UICamera.Release();
		Host.Step();
		Assert.Equal(1, Time.timeScale);
		Assert.Null(GameObject.Find("SpecialActive"));
		Assert.Equal(1, PlayerPrefs.GetInt("SpecialTutorialCompleted"));
		Assert.True(Posted("Dialog/Bashful/SpecialStart"));
		Host.Step(60);
		Assert.Equal(0, meter.value);
		Assert.True(player.transform.position.x > x + 5);
	}

	// J13 Bashful: Shift turns the cart into the bull (its own art), invincible at the bull's speed, the
	// soft then the hard alarm shown before the end; then the cart is back, vulnerable, at its own speed.
	[Fact]
	public void BashfulRidesAsTheBull()
	{
		Save();
		PlayerController player = Ride(0);
		CartBase cart = player.ActiveCart;
		float speed = player.MinimumSpeed;
		Special();
		Host.Step(30);
		Assert.True(Shown(cart, "SpecialRoot") && !Shown(cart, "Body"));
		Assert.True(player.AutoOpenChests && player.TravelSpeed >= 16);
		Assert.True(Posted("Dialog/Bashful/SpecialStart") && EventManager.Instance.IsPlaying("SFX/Bashful/BullLoop"));
		Assert.True(Play.Until(() => Shown(cart, "SoftAlarm"), 240));
		Assert.True(Play.Until(() => Shown(cart, "HardAlarm") && !Shown(cart, "SoftAlarm"), 60));
		Assert.True(Play.Until(() => Shown(cart, "Body"), 60));
		Assert.False(Shown(cart, "SpecialRoot") || Shown(cart, "HardAlarm") || player.AutoOpenChests);
		Assert.True(Posted("Dialog/Bashful/SpecialEnd") && Marked(0));
		Assert.Equal(speed, player.MinimumSpeed);
	}

	// J13 Dopey: the companion rides ahead of the cart on the rails, taking what it meets, until it falls
	// (its skate loop stopped, its fall sounded), never set back on a rail it has left; then it is gone
	// and the special ends.
	[Fact]
	public void DopeysCompanionRidesAheadUntilItFalls()
	{
		Save();
		PlayerController player = Ride(2);
		Special();
		DopeySpecialCharacter companion = player.dopeyCompanion;
		Host.Step(60);
		Assert.True(companion.gameObject.activeSelf && companion.transform.position.x > player.transform.position.x + 2);
		Assert.True(EventManager.Instance.IsPlaying("SFX/Dopey/CompanionSkate"));
		for (int i = 0; i < 3000 && !companion.isDying; i++)
		{
			float x = companion.transform.position.x;
			Host.Step();
			Assert.True(companion.transform.position.x > x - 1);
		}
		Assert.True(companion.isDying);
		Host.Step();
		Assert.True(Posted("SFX/Dopey/CompanionDeath"));
		Assert.False(EventManager.Instance.IsPlaying("SFX/Dopey/CompanionSkate"));
		Assert.True(Play.Until(() => player.dopeyCompanion == null, 120));
		Assert.False(companion.gameObject.activeSelf);
		Assert.True(Marked(2));
	}

	// J13 Doc: with the special, holding jump flies the cart up to its ceiling, five units above the
	// track, and holds it there; let go, it comes down, and the special ends on the rail with the
	// cart's own gravity back.
	[Fact]
	public void DocFliesWhileJumpIsHeld()
	{
		Save();
		PlayerController player = Ride(1);
		float gravity = player.Gravity;
		Assert.True(Play.Until(() => player.canJump, 600));
		Special();
		Program.Command("hold Space");
		for (int i = 0; i < 2; i++)
		{
			Host.Step(120);
			Assert.InRange(player.transform.position.y - player.GetCurrentModule().GetMaxYPosition(), 4.5f, 5.5f);
		}
		Program.Command("release Space");
		Assert.True(Play.Until(() => player.WasGrounded() && Posted("Dialog/Doc/SpecialEnd"), 600));
		Assert.True(Posted("Dialog/Doc/SpecialSputter") && Marked(1));
		Assert.Equal(gravity, player.Gravity);
	}

	// J13 Grumpy: the world stops, the cart stands, and the goat eats every gem on screen (each scored);
	// it burps by what it ate (a few gems: the small burp) and goes back in, and the cart rides on.
	[Fact]
	public void GrumpysGoatEatsTheGemsOnScreen()
	{
		Save();
		PlayerController player = Ride(3);
		Host.Step(60);
		Camera view = Camera.main;
		int onScreen = 0;
		foreach (TriggerPickupScore gem in Object.FindObjectsOfType<TriggerPickupScore>())
		{
			Vector3 at = view.WorldToViewportPoint(gem.transform.position);
			onScreen += gem.gameObject.activeInHierarchy && !gem.HasTriggered && at.x >= 0 && at.x <= 1 && at.y >= 0 && at.y <= 1 ? 1 : 0;
		}
		Assert.True(onScreen > 0);
		int score = GameManager.instance.GetScore();
		Special();
		CartBase cart = player.ActiveCart;
		float x = player.transform.position.x;
		Assert.True(Shown(cart, "Goat"));
		Assert.True(Play.Until(() => !Shown(cart, "Goat"), 600));
		Assert.Equal(x, player.transform.position.x);
		Assert.Equal(score + onScreen, GameManager.instance.GetScore());
		Assert.True(Posted("SFX/Grumpy/BurpSmall") && Marked(3));
		Host.Step(60);
		Assert.True(player.transform.position.x > x + 5);
	}

	// J13 Happy: for the song (the game music paused), the gems within reach fly into the cart; then the
	// music goes on.
	[Fact]
	public void HappysMagnetPullsTheGemsIn()
	{
		Save();
		PlayerController player = Ride(4);
		Special();
		Assert.True(EventManager.Instance.IsPlaying("Music/HappySpecial") && EventManager.Instance.IsPaused("Music/Game"));
		TriggerPickupScore pulled = null;
		Assert.True(Play.Until(() => (pulled = System.Array.Find(Object.FindObjectsOfType<TriggerPickupScore>(), g => g.IsSucked && !g.HasTriggered)) != null, 300));
		float gap = pulled.transform.position.x - player.transform.position.x;
		Host.Step(3);
		Assert.True(pulled.HasTriggered || pulled.transform.position.x - player.transform.position.x < gap - 0.5f);
		Assert.True(Play.Until(() => !EventManager.Instance.IsPaused("Music/Game"), 300));
		Assert.True(EventManager.Instance.IsPlaying("Music/Game") && Marked(4));
	}

	// J13 Sleepy: the kart gives way to the sleepwalker, floating down through the dream, up again at a
	// tap; the soft alarm, then the hard one; then the kart is back, lands on the rail and rides on.
	[Fact]
	public void SleepyFloatsInTheDreamUntilTheAlarm()
	{
		Save();
		PlayerController player = Ride(5);
		CartBase cart = player.ActiveCart;
		Special();
		Host.Step(2);
		Assert.True(Shown(cart, "Sleepwalk") && !Shown(cart, "Body"));
		Assert.True(Play.Until(() => Shown(cart, "SoftAlarm"), 300));
		Assert.True(Play.Until(() => player.transform.position.y < player.GetCurrentModule().GetMaxYPosition() + 2, 60));
		float y = player.transform.position.y;
		Program.Command("tap right");
		Host.Step(10);
		Assert.True(player.transform.position.y > y + 1);
		Assert.True(Play.Until(() => Shown(cart, "HardAlarm") && !Shown(cart, "SoftAlarm"), 60));
		Assert.True(Play.Until(() => Shown(cart, "Body") && player.WasGrounded(), 300));
		Assert.False(Shown(cart, "Sleepwalk") || player.IsDead());
		Assert.True(Posted("Dialog/Sleepy/SpecialEnd") && Marked(5));
	}

	// J13 Sneezy: the sneeze holds the cart a moment, invincible, then shoots it off well above its top
	// speed, shaking the camera; within the second it has slowed back, the meter fills again and the
	// camera is back in its place.
	[Fact]
	public void SneezyShootsOffWithTheSneeze()
	{
		Save();
		PlayerController player = Ride(6);
		float top = player.MaximumSpeed;
		Special();
		Host.Step(2);
		float x = player.transform.position.x;
		Host.Step(6);
		Assert.Equal(x, player.transform.position.x);
		Assert.True(player.AutoOpenChests && Posted("SFX/Sneezy/Sneeze"));
		Assert.True(Play.Until(() => player.TravelSpeed > top + 5, 30));
		UISlider meter = GameObject.Find("SpecialBar").GetComponent<UISlider>();
		Assert.True(Play.Until(() => meter.value > 0, 120));
		Assert.True(player.TravelSpeed < top && Marked(6));
		Assert.True(Play.Until(() => !(bool)CartCamera.Instance.Get("shaking"), 60));
		Assert.Equal(Vector3.zero, CartCamera.Instance.Get("shakeOffset"));
	}

	// J20: consumables owned and chosen with their buttons before the first module is passed are spent
	// once then (one fewer, saved) and work: Head Start flies the cart fast over the track until the
	// next environment, Double Gems counts each gem twice; one owned but not chosen is kept, and one
	// not owned has no button.
	[Fact]
	public void ChosenConsumablesAreSpentOnceAndWork()
	{
		Save();
		PlayerPrefs.SetInt("Consumable_Head Start", 2);
		PlayerPrefs.SetInt("Consumable_Double Gems", 1);
		PlayerPrefs.SetInt("Consumable_Gloom Repellant", 1);
		PlayerController player = Ride(0);
		Assert.Null(GameObject.Find("ConsumableTray/Chest Opener"));
		Program.Command("press ConsumableTray/Head Start");
		Program.Command("press ConsumableTray/Double Gems");
		Assert.Equal("1/3", Play.Text("ConsumableTray/Head Start/Amount"));
		Assert.Equal(2, PlayerPrefs.GetInt("Consumable_Head Start"));
		Assert.True(Play.Until(() => player.IsFlying, 1200));
		Assert.Equal(1, PlayerPrefs.GetInt("Consumable_Head Start"));
		Assert.Equal(0, PlayerPrefs.GetInt("Consumable_Double Gems"));
		Assert.Equal(1, PlayerPrefs.GetInt("Consumable_Gloom Repellant"));
		float x = player.transform.position.x;
		Host.Step(60);
		Assert.True(player.transform.position.x > x + 25);
		Assert.True(Play.Until(() => !player.IsFlying, 1800));
		int score = GameManager.instance.GetScore();
		Assert.True(Play.Until(() => GameManager.instance.GetScore() > score, 600));
		Assert.Equal(score + 2, GameManager.instance.GetScore());
		Assert.Equal(1, PlayerPrefs.GetInt("Consumable_Head Start"));
	}

	// J20: the Chest Opener and the Gloom Repellant, chosen, are spent once the first module is passed
	// and work: an enemy met from the side costs no cart, and a chest opens by itself as the cart comes
	// within its reach, before touching it.
	[Fact]
	public void ChosenChestOpenerAndGloomRepellantWork()
	{
		Save();
		PlayerPrefs.SetInt("Consumable_Chest Opener", 1);
		PlayerPrefs.SetInt("Consumable_Gloom Repellant", 1);
		PlayerController player = Ride(0);
		Program.Command("press ConsumableTray/Chest Opener");
		Program.Command("press ConsumableTray/Gloom Repellant");
		CartBase cart = global::Ride.UntilEnemyMet(3000);
		Assert.NotNull(cart);
		Assert.False(Posted("SFX/General/EnemyBounce"));
		Assert.Equal(0, PlayerPrefs.GetInt("Consumable_Chest Opener") + PlayerPrefs.GetInt("Consumable_Gloom Repellant"));
		Host.Step(30);
		Assert.True(player.IsPlaying() && player.ActiveCart == cart);
		ObstacleTreasureChest chest = null;
		Assert.True(global::Ride.Until(() => (chest = System.Array.Find(Object.FindObjectsOfType<ObstacleTreasureChest>(), c => c.HasBeenOpened)) != null, 6000, global::Ride.Gaps | global::Ride.Rocks | global::Ride.Meets));
		Assert.True(chest.transform.position.x > player.transform.position.x + 3);
	}

	// J20: the Extra Life offered at death and declined is kept, and the run ends (taken, it is spent
	// and the run goes on: RunTests.CrashOffersAnOwnedExtraLife).
	[Fact]
	public void ExtraLifeDeclinedIsKeptAndTheRunEnds()
	{
		Save();
		PlayerPrefs.SetInt("Consumable_Extra Life", 1);
		PlayerController player = Ride(0);
		Assert.True(Play.Until(() => GUIManager.instance.showingDialog, 3000));
		Assert.Equal("Use one extra cart?", Play.Text("DialogText"));
		Program.Command("press DialogCancel");
		Assert.True(Play.Until(() => GameManager.instance.CurrentState != GameManager.GameState.Ingame, 300));
		Assert.True(player.IsDead());
		Assert.Equal(1, PlayerPrefs.GetInt("Consumable_Extra Life"));
	}

	// J19: each gadget, bought and equipped in the store, changes the run as its code says.
	[Fact]
	public void GadgetsChangeTheRun()
	{
		// Double Jump: a second jump in the air climbs above a single jump's top; Jumping Jello: a jump
		// made on landing goes higher than one made later.
		Save("Double Jump");
		PlayerController player = Ride(0);
		Ready(player);
		float single = Jump(player, "hold Space", "frames 30");
		Ready(player);
		Assert.True(Jump(player, "hold Space", "frames 40", "release Space", "frames 1", "hold Space") > single + 1);
		Save("Jumping Jello");
		player = Ride(0);
		Ready(player);
		single = Jump(player, "hold Space");
		Assert.True(Jump(player, "hold Space") > single + 1);

		// Parachute: held through the fall, it comes down slowly, still high two seconds after the jump.
		Save("Parachute");
		player = Ride(0);
		float rail = Ready(player);
		Program.Command("hold Space");
		Host.Step(120);
		Assert.True(!player.WasGrounded() && player.transform.position.y > rail + 1);

		// Landing Boost: a landing after a second in the air adds the whole boost to the speed.
		Save("Landing Boost");
		player = Ride(0);
		float speed = player.TravelSpeed;
		Ready(player);
		Jump(player, "hold Space");
		Assert.InRange(player.TravelSpeed, speed + player.iapData.landBoostMaxBoost - 0.2f, speed + player.iapData.landBoostMaxBoost);

		// Plow: a chest met from the side opens, not only knocked away.
		Save("Plow");
		Ride(0);
		Assert.True(Play.Until(() => Posted("SFX/General/HitObstacle"), 900));
		Assert.True(Posted("SFX/General/ChestOpen") && !Posted("SFX/General/ChestBounce"));

		// Speed Demon: its own speed, above the cart's top speed; Magic Lens: gems ahead grow.
		Save("Speed Demon");
		player = Ride(0);
		Assert.True(player.TravelSpeed > player.MaximumSpeed);
		Save("Magic Lens");
		player = Ride(0);
		Assert.True(Play.Until(() => System.Array.Exists(Object.FindObjectsOfType<TriggerPickupScore>(), g => g.transform.localScale.x > 1.5f), 600));

		// Friend Box: a follow cart from the start; Brakes: no speed gained down a slope; 7D Cart: a
		// follow cart and five more behind it.
		Save("Brakes", "Friend Box");
		player = Ride(0);
		Assert.Equal(1, player.transform.Find("FollowCartParent").childCount);
		rail = Ready(player);
		Assert.True(Play.Until(() => player.transform.position.y < rail - 2, 900));
		Assert.Equal(player.MinimumSpeed, player.TravelSpeed);
		Save("7D Cart");
		player = Ride(0);
		Assert.Equal(1, player.transform.Find("FollowCartParent").childCount);
		Assert.Equal(1, player.transform.Find("ExtraCartParent4").childCount);
	}

	// Once the cart may jump (past the start's no-input zone), half a second on the rail: its height.
	static float Ready(PlayerController player)
	{
		Assert.True(Play.Until(() => player.canJump && player.WasGrounded(), 600));
		Host.Step(30);
		return player.transform.position.y;
	}

	// A jump made by the typed commands, ridden until the cart lands (Space let go a frame later); how
	// high it went.
	static float Jump(PlayerController player, params string[] commands)
	{
		float rail = player.transform.position.y, top = rail;
		foreach (string command in commands)
		{
			Program.Command(command);
		}
		Assert.True(Play.Until(() => !player.WasGrounded(), 10));
		Assert.True(Play.Until(() => (top = Mathf.Max(top, player.transform.position.y)) > rail && player.WasGrounded(), 300));
		Program.Command("release Space");
		Host.Step();
		return top - rail;
	}

	// A fresh save of a player past the tutorials, holding what the store reads at its start: the items
	// bought and equipped.
	static void Save(params string[] equipped)
	{
		Play.Reset();
		PlayerPrefs.SetInt("ModuleTutorialCompleted", 1);
		PlayerPrefs.SetInt("SpecialTutorialCompleted", 1);
		for (int i = 0; i < equipped.Length; i++)
		{
			PlayerPrefs.SetString("PurchasedIAP_" + i, equipped[i]);
			PlayerPrefs.SetString("ActiveIAP_" + i, equipped[i]);
		}
	}

	// The dwarf at that carousel index chosen as the menu chooses it, a run started, a second of riding.
	static PlayerController Ride(int dwarf)
	{
		Play.Load(1);
		Host.Step(30);
		CartManager.instance.dwarfSelector.SelectItem(dwarf);
		Play.Run();
		Host.Step(60);
		return PlayerController.Instance;
	}

	static void Special()
	{
		GameManager.instance.AddSpecial(1);
		Program.Command("key LeftShift");
	}

	static bool Shown(CartBase cart, string part)
	{
		return cart.transform.Find(part).gameObject.activeSelf;
	}

	static bool Posted(string sound)
	{
		return EventManager.Instance.Posted.Contains(sound);
	}

	// The dwarf's unit of the use-all-specials achievement.
	static bool Marked(int dwarf)
	{
		return MissionHandler.Instance.achievements[(int)MetricType.UseAllSpecials].OrthogonalProgress[dwarf];
	}
}
