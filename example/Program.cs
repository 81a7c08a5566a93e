using UnityEngine;

// The start: plays the engine's part. For now an empty world stepped until input ends or the game quits.
public static class Program
{
	public static void Main()
	{
		Host.Reset();
		while (!Host.QuitRequested && System.Console.ReadLine() != null)
		{
			Host.Step();
		}
	}
}
