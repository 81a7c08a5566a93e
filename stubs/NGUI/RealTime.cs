// Stand-in for NGUI's RealTime (the NGUI UI library is not on these machines): time that ignores
// Time.timeScale, read from the engine's real clock, so menus keep moving while the game is paused.
using UnityEngine;

public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }

	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
