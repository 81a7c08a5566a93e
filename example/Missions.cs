using UnityEngine;

// The missions and achievements tables as the scene file holds them: one entry for every index the scripts
// feed (the literal indices, MetricType and MissionHandler.TaskType), each with its sprite under the handler.
public static class Missions
{
	public static void Fill(MissionHandler handler)
	{
		MissionHandler.Mission[] missions = new MissionHandler.Mission[]
		{
			// 0: GameManager.AddScore, gems scored (doubled with Double Gems)
			Entry(handler, "Gems", "Collect 30 gems in one run", 30, 50, true),
			// 1: TaskType.Kill, an enemy knocked out (ObstacleSplineMovement)
			Entry(handler, "Kill", "Knock out an enemy", 1, 50, true),
			// 2: IAPButton, an item bought for gems
			Entry(handler, "Shopper", "Buy something in the store", 1, 100, false),
			// 3: GameManager, the distance compared during a run and added at death
			Entry(handler, "Traveller", "Ride 5000 m in all", 5000, 200, false),
			// 4: GameManager.DeathRoutine, a death before 300 m
			Entry(handler, "EarlyCrash", "Crash before 300 m", 1, 25, true),
			// 5: TaskType.Enemy, an enemy knocked out
			Entry(handler, "Enemies", "Knock out 3 enemies in one run", 3, 100, true),
			// 6: GameManager, the distance of the run
			Entry(handler, "Distance", "Ride 1000 m in one run", 1000, 100, true),
			// 7: TaskType.Obstacle, a rock hit (ObstacleBase)
			Entry(handler, "Rocks", "Smash 5 rocks", 5, 150, false),
			// 8: TaskType.Thugs, an enemy knocked out
			Entry(handler, "Thugs", "Knock out 10 enemies", 10, 200, false),
			// 9: MetricType.DopeyGround, the distance ridden while Dopey's companion lives
			Entry(handler, "DopeyGround", "Ride 200 m with Dopey's friend", 200, 150, true, "CartDopey"),
			// 10: TaskType.Chest, a chest opened
			Entry(handler, "Chest", "Open a chest", 1, 50, true),
			// 11: GameManager, the distance of a run while no gem is scored
			Entry(handler, "NoGems", "Ride 500 m without a gem", 500, 150, true),
			// 12: TaskType.OpenChests, a chest opened; PlayerController.Land resets it
			Entry(handler, "ChestJump", "Open 2 chests in one jump", 2, 200, true),
			// 13: GameManager, the distance of a run while no enemy is knocked out
			Entry(handler, "Pacifist", "Ride 1500 m without knocking out an enemy", 1500, 150, true),
			// 14: TriggerPickupCart, an extra cart picked up
			Entry(handler, "Carts", "Pick up 3 extra carts in one run", 3, 100, true),
			// 15: MetricType.GrumpyScore, the gems Grumpy's goat eats in one special
			Entry(handler, "GrumpyScore", "Let Grumpy's goat eat 20 gems at once", 20, 150, true, "CartGrumpy"),
			// 16: TriggerPickupScore, a gem picked up; PlayerController.Land resets it
			Entry(handler, "GemStreak", "Collect 15 gems without jumping", 15, 100, true),
			// 17: PlayerController.Land, the length of a jump with Sneezy
			Entry(handler, "SneezyJump", "Jump 30 m far with Sneezy", 30, 150, true, "CartSneezy"),
			// 18: nothing feeds it; inactive, so achievement 1 counts it done
			Entry(handler, "Unused", "Unused", 1, 0, true),
			// 19: PlayerController, an air jump (the space jump used off the ground)
			Entry(handler, "AirJumps", "Make 5 air jumps in one run", 5, 100, true),
			// 20: PlayerController, the seconds spent behind the speed shield
			Entry(handler, "Shield", "Keep the speed shield up for 10 s in one run", 10, 150, true)
		};
		missions[18].active = false;
		handler.Set("missions", missions);

		handler.achievements = new MissionHandler.Mission[]
		{
			// 0: GameManager.DeathRoutine, the final score of a run
			Entry(handler, "Score", "Score 40 in one run", 40, 0, true),
			// 1: Mission.Complete, one unit a mission index (inactive ones are set at load)
			Entry(handler, "AllMissions", "Complete every mission", missions.Length, 0, false),
			// 2: PlayerController.StartGame, one unit a gadget ridden with (Spike Wheels 0 ... Jumping Jello 8)
			Entry(handler, "AllGadgets", "Ride with nine different gadgets", 9, 0, false),
			// 3: MissionHandler's evaluation, the missions completed at once
			Entry(handler, "Triple", "Complete 3 missions at once", 3, 0, false),
			// 4: MetricType.DopeyAssist, the distance ridden while Dopey's companion lives
			Entry(handler, "DopeyAssist", "Ride 500 m with Dopey's friend", 500, 0, true),
			// 5: CartSneezy, the distance of a sneeze
			Entry(handler, "Sneeze", "Sneeze 50 m far", 50, 0, true),
			// 6: MetricType.GrumpyAssist, the gems Grumpy's goat eats in one special
			Entry(handler, "GrumpyAssist", "Let Grumpy's goat eat 50 gems at once", 50, 0, true),
			// 7: TaskType.Obstacle, an enemy hit as Bashful's bull
			Entry(handler, "Bull", "Hit 10 enemies as Bashful's bull", 10, 0, false),
			// 8: PlayerController.Land, the length of a jump with Doc
			Entry(handler, "DocGlide", "Glide 100 m in one jump with Doc", 100, 0, true),
			// 9: TaskType.JumpChest, a chest opened from the air
			Entry(handler, "AirChests", "Open 5 chests from the air", 5, 0, false),
			// 10: MetricType.ZeroHappy, Happy's song ended without a gem scored
			Entry(handler, "ZeroHappy", "Let Happy sing without catching a gem", 1, 0, false),
			// 11: MetricType.SleepyAssist, the score gained in one of Sleepy's dreams
			Entry(handler, "SleepyAssist", "Score 100 in one of Sleepy's dreams", 100, 0, true),
			// 12: MetricType.UseAllSpecials, one unit a dwarf's special (the cart index, Bashful 0 ... Sneezy 6)
			Entry(handler, "AllSpecials", "Use every dwarf's special", 7, 0, false),
			// 13: CartBase.BecomePlayable, one unit a cart look ridden (three a dwarf: Sleepy 0-2 ... Grumpy 18-20)
			Entry(handler, "AllLooks", "Ride every cart look", 21, 0, false),
			// 14: one unit a power-up used: Head Start 0, Chest Opener 1, Gloom Repellant 2, Double Gems 3, Extra Life 4
			Entry(handler, "AllPowerUps", "Use every power-up", 5, 0, false)
		};
		// The first three missions issued, before random ones.
		handler.initialMissions = new int[] { 6, 0, 2 };
		handler.missionReturnThreshold = 5;
		handler.indicatorDuration = 0.5f;
	}

	static MissionHandler.Mission Entry(MissionHandler handler, string name, string description, float progressRequired, int reward, bool inOneRun, params string[] cart)
	{
		MissionHandler.Mission m = new MissionHandler.Mission();
		m.active = true;
		m.name = name;
		m.description = description;
		m.progressRequired = progressRequired;
		m.reward = reward;
		m.inOneRun = inOneRun;
		// A cart mission needs its cart unlocked (CartManager.IsCartUnlocked by prefab name).
		m.requirements = new MissionHandler.Mission.MissionPrerequisite[cart.Length == 0 ? 0 : 1];
		if (cart.Length > 0)
		{
			m.requirements[0] = new MissionHandler.Mission.MissionPrerequisite();
			m.requirements[0].alternatives = cart;
		}
		m.sprite = Make.Add<UISprite>(name + "Icon", handler.transform);
		m.sprite.spriteName = name;
		return m;
	}
}
