// Stand-in for UnityEngine.Debug (the Unity engine is not on these machines): the log goes to standard
// output, warnings and errors marked as such.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message, Object context = null)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message, Object context = null)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message, Object context = null)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
		}
	}
}
