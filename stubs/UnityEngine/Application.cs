// Stand-in for UnityEngine.Application (the Unity engine is not on these machines): a player (not the
// editor) on an Android device; levels load through the host, Quit ends the host's loop.
using System;

namespace UnityEngine
{
	public sealed class Application
	{
		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get { return Host.PersistentDataPath; }
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		public static void Quit()
		{
			Host.QuitRequested = true;
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return Host.QueueLoad(index, null, false, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			return Host.QueueLoad(index, null, true, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return Host.QueueLoad(-1, name, true, true);
		}
	}
}
