// Stand-in for UnityEngine.Resources (the Unity engine is not on these machines): what the host
// registered under a path, or null.
namespace UnityEngine
{
	public sealed class Resources
	{
		public static Object Load(string path)
		{
			Object asset;
			return Host.resources.TryGetValue(path, out asset) ? asset : null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { progress = 1f, isDone = true };
		}
	}
}
