using System;
using UnityEngine;

// The game started as the program starts it, for tests: a fresh host and save folder with both
// scenes registered; then a scene loaded, typed commands, and frames stepped until something shows.
static class Play
{
	public static void Reset()
	{
		TestWorld.Reset();
		Program.Register();
	}

	public static void Load(int scene)
	{
		Host.LoadScene(scene);
		Host.Step();
	}

	// Steps at most the given number of frames until the condition holds; whether it holds.
	public static bool Until(Func<bool> condition, int frames)
	{
		while (!condition() && frames-- > 0)
		{
			Host.Step();
		}
		return condition();
	}

	public static string Text(string label)
	{
		return GameObject.Find(label).GetComponent<UILabel>().text;
	}
}
