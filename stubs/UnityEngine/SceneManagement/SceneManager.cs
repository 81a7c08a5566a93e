// Stand-in for UnityEngine.SceneManagement.SceneManager (the Unity engine is not on these machines):
// scene loads by index or name, single or additive, through the host.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Host.QueueLoad(sceneBuildIndex, null, mode == LoadSceneMode.Additive, false);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Host.QueueLoad(-1, sceneName, mode == LoadSceneMode.Additive, false);
		}

	}
}
