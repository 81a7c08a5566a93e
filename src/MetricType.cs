/// <summary>
/// Measures the carts' specials report, as indices into MissionHandler's tables (cast to int).
/// Missions and achievements are separate tables; each value below is an entry of its table that
/// no literal index in the code uses.
///
/// Missions (MissionHandler.missions), index: what feeds it
///  0 gems scored in a run (GameManager.AddScore)      11 distance in a run without a gem
///  1 TaskType.Kill: enemies knocked out               12 TaskType.OpenChests: chests opened
///  2 items bought with gems (IAPButton)               13 distance in a run without a kill
///  3 distance, compared in a run and added at death   14 extra carts picked up
///  4 deaths within the first 300 m                    15 GrumpyScore: gems Grumpy's goat eats
///  5 TaskType.Enemy: enemies knocked out              16 gems picked up
///  6 distance in a run                                17 length of a jump
///  7 TaskType.Obstacle: plain obstacles smashed       18 (unused)
///  8 TaskType.Thugs: enemies knocked out              19 air jumps (space jump)
///  9 DopeyGround: distance ridden while Dopey's       20 time spent shielded
///    companion lives
/// 10 TaskType.Chest: chests opened
///
/// Achievements (MissionHandler.achievements), index: what feeds it
///  0 final score of a run                             8 length of a jump
///  1 every mission completed (one flag a mission)     9 TaskType.JumpChest: chests opened in the air
///  2 every gadget used (flags 0-8)                   10 ZeroHappy: Happy's song without a gem
///  3 missions completed in one evaluation            11 SleepyAssist: score gained in Sleepy's dream
///  4 DopeyAssist: distance ridden while Dopey's      12 UseAllSpecials: each cart's special (flags 0-6)
///    companion lives                                 13 every cart look used (flag by cart index)
///  5 distance of Sneezy's sneeze                     14 every power-up used (flags 0-4)
///  6 GrumpyAssist: gems Grumpy's goat eats
///  7 TaskType.Obstacle: enemies hit as Bashful's bull
/// </summary>
public enum MetricType
{
	DopeyAssist = 4,
	GrumpyAssist = 6,
	DopeyGround = 9,
	ZeroHappy = 10,
	SleepyAssist = 11,
	UseAllSpecials = 12,
	GrumpyScore = 15
}
