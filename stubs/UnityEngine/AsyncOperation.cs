// Stand-in for UnityEngine.AsyncOperation (the Unity engine is not on these machines): a scene load in
// progress; the host raises progress to 0.9, waits for allowSceneActivation, builds, then sets isDone.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal int buildIndex;
		internal string sceneName;
		internal bool additive;
		internal bool async;

		public bool allowSceneActivation { get; set; } = true;

		public float progress { get; internal set; }

		public bool isDone { get; internal set; }
	}
}
