using System;
using System.Collections.Generic;
using System.Linq;
using Fabric;
using UnityEngine;
using Xunit;

// A run (J11, J12, J14, J15, J17) as a returning player plays it: started from the menu, ridden with
// taps on the right of the screen, ended by a crash.
public class RunTests
{
	// J11: the cart rides the modules the manager places ahead; the distance label only counts up, the
	// speed stays between the curves, the camera follows and zooms out with the speed, the background
	// moves against it, and the rail sound is the plain cart's loop.
	[Fact]
	public void CartRidesThePlacedModules()
	{
		PlayerController player = Ride.Start();
		Transform camera = Camera.main.transform;
		Transform hills = camera.GetComponentInChildren<ParallaxLayer>().transform.GetChild(0);
		float hillsFromCamera = hills.position.x - camera.position.x;
		int shown = 0;
		float fastest = 0, widest = 0;
		HashSet<string> modules = new HashSet<string>();
		Ride.Until(() =>
		{
			int distance = Play.Number("IngamePanel/Distance");
			Assert.True(distance >= shown);
			shown = distance;
			fastest = Mathf.Max(fastest, player.TravelSpeed);
			widest = Mathf.Max(widest, Camera.main.orthographicSize);
			modules.Add(player.GetCurrentModule().name);
			return false;
		}, 1800, Ride.Gaps | Ride.Rocks);
		Assert.True(GameManager.instance.Playing);
		Assert.True(shown > 250);
		Assert.True(modules.Count >= 4);
		Assert.InRange(fastest, 10.5f, 16);
		// Zoomed out with the speed: about 6.4 at 12 (sizes 6 to 8 for speeds 10 to 20).
		Assert.InRange(widest, 6.35f, 6.6f);
		Assert.Equal(player.transform.position.x + 4, camera.position.x, 1);
		Assert.NotEqual(hillsFromCamera, hills.position.x - camera.position.x, 1);
		Assert.Equal("sfx_7D_General_cart_lp", EventManager.Instance.GetSwitch(player.sounds.rail));
	}

	// J12: in the start module's no-input zone a tap does nothing; past it a tap jumps and the cart
	// lands on the rail again, and a tap held for the extend time jumps higher.
	[Fact]
	public void TapJumpsExceptInTheNoInputZone()
	{
		PlayerController player = Ride.Start();
		Assert.True(Play.Until(() => player.GetCurrentSpline() != null, 120));
		Assert.False(player.canJump);
		Program.Command("tap right");
		Host.Step(20);
		Assert.NotNull(player.GetCurrentSpline());
		Assert.True(Play.Until(() => player.canJump, 300));
		float tap = Jump("tap right");
		float held = Jump("hold right", "frames 15", "release right");
		Assert.InRange(tap, 2, 3);
		Assert.True(held > tap + 1);
	}

	// J12: a fall below the track with a follow cart behind loses the front cart and the follow cart
	// is flown back onto a rail; a fall with none ends the run.
	[Fact]
	public void FallIsRescuedByTheFollowCartElseEndsTheRun()
	{
		PlayerController player = Ride.Start();
		Assert.True(Ride.Until(() => player.Get("followingCart") != null, 1200, Ride.Rocks));
		Assert.True(Ride.Until(() => player.Get("followingCart") == null, 1200, Ride.Rocks));
		Assert.Equal(0, Ride.Count("SFX/General/Character/Fall"));
		Assert.True(Play.Until(() => player.GetCurrentSpline() != null, 120));
		Assert.True(GameManager.instance.Playing);
		Assert.True(Ride.Until(() => !GameManager.instance.Playing, 1200, Ride.Rocks));
		Assert.Equal(1, Ride.Count("SFX/General/Character/Fall"));
		Assert.Equal(0, Ride.Count("SFX/General/HitObstacle"));
	}

	// J14: gems raise the score label; a cart pickup puts its cart in front with the old one following;
	// the flying pickup comes 30 to 60 s into the run and pays 10 when the cart jumps into it.
	[Fact]
	public void GemsCartsAndTheFlyingPickupAddUp()
	{
		PlayerController player = Ride.Start();
		CartBase dwarf = player.ActiveCart;
		Assert.True(Ride.Until(() => GameManager.instance.GetScore() > 0, 600, 0));
		Assert.Equal("+1 points", Play.Text("IngamePanel/Score"));
		Assert.True(Ride.Until(() => player.Get("followingCart") != null, 1200, Ride.Gaps | Ride.Rocks));
		Assert.Same(dwarf, player.Get("followingCart"));
		Assert.NotSame(dwarf, player.ActiveCart);
		Transform flying = FlyingPickup.instance.transform;
		Assert.True(Ride.Until(() => flying.gameObject.activeSelf && flying.position.x < player.transform.position.x + 5 && player.GetCurrentSpline() != null, 3600, Ride.Gaps | Ride.Rocks));
		int score = GameManager.instance.GetScore();
		Program.Command("hold right");
		Assert.True(Play.Until(() => !flying.gameObject.activeSelf, 60));
		Program.Command("release right");
		Assert.Equal(score + 10, GameManager.instance.GetScore());
		Assert.Equal("+" + (score + 10) + " points", Play.Text("IngamePanel/Score"));
	}

	// J15: a rock hit with a follow cart behind costs that cart and the run goes on; with none the run
	// ends.
	[Fact]
	public void RockTakesTheFollowCartThenEndsTheRun()
	{
		PlayerController player = Ride.Start();
		CartBase dwarf = player.ActiveCart;
		Assert.True(Ride.Until(() => player.Get("followingCart") != null, 1200, Ride.Gaps));
		int hits = Ride.Count("SFX/General/HitObstacle");
		Assert.True(Ride.Until(() => player.Get("followingCart") == null, 1200, Ride.Gaps));
		Assert.Equal(hits + 1, Ride.Count("SFX/General/HitObstacle"));
		Host.Step(60);
		Assert.True(GameManager.instance.Playing);
		Assert.Same(dwarf, player.ActiveCart);
		Assert.True(Ride.Until(() => !GameManager.instance.Playing, 1200, Ride.Gaps));
		Assert.Equal(hits + 2, Ride.Count("SFX/General/HitObstacle"));
		Assert.Equal(0, Ride.Count("SFX/General/Character/Fall"));
	}

	// J15: an enemy met on the rail, not stomped, hits as a rock does: the front cart is lost, or the run.
	[Fact]
	public void EnemyMetFromTheSideHits()
	{
		PlayerController player = Ride.Start();
		CartBase cart = Ride.UntilEnemyMet(3000);
		Assert.NotNull(cart);
		Host.Step(30);
		Assert.Equal(0, Ride.Count("SFX/General/EnemyBounce"));
		Assert.True(player.ActiveCart != cart || !GameManager.instance.Playing);
	}

	// J15: landing on an enemy knocks it out and on a chest opens it, both bouncing the cart; the
	// chest's ten gems fly into the cart; the kill and the chest count for their missions.
	[Fact]
	public void EnemyAndChestAreStompedFromAbove()
	{
		PlayerController player = Ride.Start(() =>
		{
			PlayerPrefs.SetInt("Mission0", 1);
			PlayerPrefs.SetInt("Mission1", 10);
		});
		int score = GameManager.instance.GetScore();
		Assert.True(Ride.Until(() => Ride.Count("SFX/General/ChestBounce") == 1, 1200, Ride.Gaps | Ride.Rocks | Ride.Stomps));
		Assert.True(Play.Until(() => GameManager.instance.GetScore() >= score + 10, 120));
		Assert.Equal(1, MissionHandler.Instance.Missions[10].CurrentProgress);
		Assert.True(Ride.Until(() => Ride.Count("SFX/General/EnemyBounce") == 1, 1800, Ride.Gaps | Ride.Rocks | Ride.Stomps));
		Assert.Equal(1, MissionHandler.Instance.Missions[1].CurrentProgress);
		Assert.True(player.GetJumpingVelocity() > 0);
		Assert.True(GameManager.instance.Playing);
	}

	// J15: a falling rail drops once the cart rides onto it, its supports drifting to the sides as
	// they fall.
	[Fact]
	public void FallingRailDropsOnceRidden()
	{
		PlayerController player = Ride.Start();
		Assert.True(Ride.Until(() => player.GetCurrentSpline() != null && player.GetCurrentSpline().GetComponent<SplineFallScript>() != null, 3600, Ride.Gaps | Ride.Rocks));
		Transform rail = player.GetCurrentSpline().transform;
		Transform support = rail.GetComponent<SplineFallScript>().fallingSupports[0];
		Vector3 railAt = rail.position, supportAt = support.position;
		Host.Step(20);
		Assert.True(rail.position.y < railAt.y - 0.1f);
		Assert.True(support.position.y < supportAt.y - 0.1f);
		Assert.True(Mathf.Abs(support.position.x - supportAt.x) > 0.05f);
	}

	// J17: after a crash the tally counts the run's gems into the menu's total and saves them, shows the
	// distance, saves and shows the record, evaluates the missions (a crash before 300 m is one) and
	// brings the menu back.
	[Fact]
	public void CrashEndsInTheTally()
	{
		Ride.Start(() => PlayerPrefs.SetInt("Mission0", 4));
		Assert.True(Ride.Until(() => !GameManager.instance.Playing, 3000, 0));
		int gems = GameManager.instance.GetScore();
		Assert.True(Play.Until(() => GameObject.Find("GameOverGems") != null && GameObject.Find("GameOverGems").GetComponent<UILabel>().alpha == 1, 600));
		Assert.Equal(gems + " gems", Play.Text("GameOverGems"));
		Assert.True(Play.Until(() => GameObject.Find("MissionsDoneButton") != null && !GUIManager.instance.isFrozen, 600));
		Assert.Equal(gems + 25, PlayerPrefs.GetInt("Gems"));
		int distance = Play.Number("LastDistance");
		Assert.True(distance > 100);
		Assert.Equal(distance, (int)PlayerPrefs.GetFloat("Record"));
		Assert.Equal(distance.ToString(), Play.Text("MenuPanel/Record"));
		Assert.True(Play.Until(() =>
		{
			if (GameObject.Find("MissionsDoneButton") != null && !GUIManager.instance.isFrozen)
			{
				Program.Command("press MissionsDoneButton");
			}
			return GameManager.instance.CurrentState == GameManager.GameState.Menu;
		}, 900));
		Assert.Equal((gems + 25).ToString(), Play.Text("MenuPanel/TotalGems"));
		Assert.NotEqual(4, PlayerPrefs.GetInt("Mission0"));
		Assert.Equal("MenuPanel", GUIManager.instance.CurrentPanel);
	}

	// J17: owning an Extra Life, a crash offers it; taking it spends it and the run goes on.
	[Fact]
	public void CrashOffersAnOwnedExtraLife()
	{
		PlayerController player = Ride.Start(() => PlayerPrefs.SetInt("Consumable_Extra Life", 1));
		Assert.True(Ride.Until(() => GameObject.Find("DialogYes") != null && !player.IsPlaying(), 3000, 0));
		Assert.True(Play.Until(() => Play.Text("DialogText") == "Use one extra cart?" && GameObject.Find("DialogYes").GetComponent<Collider>().enabled, 120));
		Program.Command("press DialogYes");
		Assert.True(Play.Until(() => player.IsPlaying(), 120));
		Assert.Equal(0, PlayerPrefs.GetInt("Consumable_Extra Life"));
		float x = player.transform.position.x;
		Host.Step(60);
		Assert.True(player.transform.position.x > x + 5);
		Assert.True(GameManager.instance.Playing);
	}

	// J17: a record is saved only when beaten; passing it in the run plays the dwarf's record line.
	[Theory]
	[InlineData(150, true)]
	[InlineData(5000, false)]
	public void RecordIsKeptUnlessBeaten(float record, bool beaten)
	{
		Ride.Start(() => PlayerPrefs.SetFloat("Record", record));
		Assert.True(Ride.Until(() => !GameManager.instance.Playing, 3000, 0));
		Assert.Equal(beaten, Ride.Count("Dialog/Bashful/Record") == 1);
		Assert.True(Play.Until(() => GameManager.instance.CurrentState == GameManager.GameState.Menu || GameObject.Find("MissionsDoneButton") != null, 900));
		int distance = Play.Number("LastDistance"), kept = beaten ? distance : (int)record;
		Assert.Equal(beaten, distance > record);
		Assert.Equal(kept, (int)PlayerPrefs.GetFloat("Record"));
		Assert.Equal(kept.ToString(), Play.Text("MenuPanel/Record"));
	}

	// J14: with a saved gem multiplier the label shows x1 from the start, x2 from the doubler distance
	// and x3 from the tripler distance; the tally multiplies the run's gems.
	[Fact]
	public void MultiplierRisesAtItsDistances()
	{
		Ride.Start(() => PlayerPrefs.SetInt("GemMultiplier", 1));
		Assert.Equal("x1", Play.Text("IngamePanel/Multiplier"));
		GameManager.instance.SetDistance(999);
		Assert.Equal("x1", Play.Text("IngamePanel/Multiplier"));
		GameManager.instance.SetDistance(1000);
		Assert.Equal("x2", Play.Text("IngamePanel/Multiplier"));
		GameManager.instance.SetDistance(1999);
		Assert.Equal("x2", Play.Text("IngamePanel/Multiplier"));
		GameManager.instance.SetDistance(2000);
		Assert.Equal("x3", Play.Text("IngamePanel/Multiplier"));
		Assert.True(Ride.Until(() => !GameManager.instance.Playing, 3000, 0));
		int gems = GameManager.instance.GetScore();
		Assert.True(Play.Until(() => GameManager.instance.GetScore() == 3 * gems, 120));
		Assert.True(Play.Until(() => PlayerPrefs.GetInt("Gems") == 3 * gems, 600));
	}

	// How high the cart rises from the rail, after these commands, until it is on a rail again.
	static float Jump(params string[] commands)
	{
		PlayerController player = PlayerController.Instance;
		float rail = player.transform.position.y, top = rail;
		foreach (string command in commands)
		{
			Program.Command(command);
		}
		Assert.Null(player.GetCurrentSpline());
		Assert.True(Play.Until(() =>
		{
			top = Mathf.Max(top, player.transform.position.y);
			return player.GetCurrentSpline() != null;
		}, 120));
		return top - rail;
	}
}

// Starting a run as a returning player, and riding it: each frame on a rail the cart jumps where the
// rail ends (Gaps), before a rock (Rocks, any obstacle; with Meets, not an enemy), and to land on an
// enemy or a chest (Stomps).
static class Ride
{
	public const int Gaps = 1, Rocks = 2, Stomps = 4, Meets = 8;

	// With the tutorials done, and what save puts in the saved state.
	public static PlayerController Start(Action save = null)
	{
		Play.Reset();
		PlayerPrefs.SetInt("ModuleTutorialCompleted", 1);
		PlayerPrefs.SetInt("SpecialTutorialCompleted", 1);
		if (save != null)
		{
			save();
		}
		Play.Load(1);
		Host.Step(30);
		Play.Run();
		return PlayerController.Instance;
	}

	// Whether an obstacle of that kind stands between from and to units ahead of p.
	static bool Ahead<T>(Vector2 p, float from, float to) where T : Component
	{
		Collider2D found = Physics2D.OverlapArea(p + new Vector2(from - 1, -1), p + new Vector2(to + 1, 2), 512);
		return found != null && found.GetComponent<T>() != null && found.transform.position.x - p.x >= from && found.transform.position.x - p.x <= to;
	}

	public static int Count(string soundEvent)
	{
		return EventManager.Instance.Posted.Count(e => e == soundEvent);
	}

	// Rides at most the given number of frames until the condition holds, jumping as jumps says; whether
	// it holds.
	public static bool Until(Func<bool> condition, int frames, int jumps)
	{
		PlayerController player = PlayerController.Instance;
		while (!condition() && frames-- > 0)
		{
			Vector2 p = player.transform.position;
			float v = player.TravelSpeed;
			Collider2D ahead = Physics2D.OverlapArea(p + new Vector2(1, -1), p + new Vector2(3, 2), 512);
			if (player.GetCurrentSpline() != null && ((jumps & Gaps) != 0 && !Physics2D.Raycast(p + new Vector2(2.5f, 3), Vector2.down, 6, 2048)
				|| (jumps & Rocks) != 0 && ahead && ((jumps & Meets) == 0 || !ahead.GetComponent<ObstacleSplineMovement>())
				|| (jumps & Stomps) != 0 && (Ahead<ObstacleSplineMovement>(p, 1.05f * v, 1.15f * v) || Ahead<ObstacleTreasureChest>(p, 0.7f * v, 0.78f * v))))
			{
				Program.Command("tap right");
			}
			Host.Step();
		}
		return condition();
	}

	// Rides, jumping gaps and rocks but not enemies, until an enemy is met (its death sounds); the cart
	// that was in front then, or null if none is met within the frames.
	public static CartBase UntilEnemyMet(int frames)
	{
		PlayerController player = PlayerController.Instance;
		CartBase cart = null;
		bool met = Until(() =>
		{
			bool dead = Count("SFX/General/EnemyDeath") > 0;
			cart = dead ? cart : player.ActiveCart;
			return dead;
		}, frames, Gaps | Rocks | Meets);
		return met ? cart : null;
	}
}
