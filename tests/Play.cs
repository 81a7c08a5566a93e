using System;
using System.IO;
using UnityEngine;
using Xunit;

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

	// The program started again on the same save, its game scene loaded.
	public static void Restart()
	{
		string save = Host.PersistentDataPath;
		Reset();
		Host.PersistentDataPath = save;
		Load(1);
		Host.Step(30);
	}

	// A run from the menu: Play, the missions screen's Next, until the cart rides.
	public static void Run()
	{
		Program.Command("press StartGameButton");
		Assert.True(Until(() => GameObject.Find("MissionPanel") != null && !GUIManager.instance.isFrozen, 600));
		Program.Command("press MissionsDoneButton");
		Assert.True(Until(() => GameManager.instance.Playing, 600));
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

	// What the steps print to standard output.
	public static string Printed(Action steps)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			steps();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	// A distance label's number, without its unit.
	public static int Number(string label)
	{
		return int.Parse(Text(label).Split(' ')[0]);
	}
}
