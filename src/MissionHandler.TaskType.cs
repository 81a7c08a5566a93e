public partial class MissionHandler
{
	/// <summary>
	/// Tasks the obstacles report, as indices into the tables (MetricType.cs lists both tables whole).
	/// Missions: 1 Kill, 5 Enemy, 8 Thugs (each an enemy knocked out), 7 Obstacle (a plain obstacle
	/// smashed), 10 Chest, 12 OpenChests (each a chest opened).
	/// Achievements: 7 Obstacle (an enemy hit as Bashful's bull), 9 JumpChest (a chest opened in the
	/// air).
	/// </summary>
	public static class TaskType
	{
		public const int Kill = 1;
		public const int Enemy = 5;
		public const int Obstacle = 7;
		public const int Thugs = 8;
		public const int JumpChest = 9;
		public const int Chest = 10;
		public const int OpenChests = 12;
	}
}
