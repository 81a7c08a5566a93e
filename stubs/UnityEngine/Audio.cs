// Stand-in for UnityEngine.AudioSource and AudioClip (the Unity engine is not on these machines): no
// sound; the source keeps its clip, volume and whether it is playing.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class AudioClip : Object
	{
	}
}
