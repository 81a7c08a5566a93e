// Stand-in for UnityEngine.ParticleSystem (the Unity engine is not on these machines): no particles;
// it keeps whether it plays and whether it emits.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void Clear()
		{
		}
	}
}
