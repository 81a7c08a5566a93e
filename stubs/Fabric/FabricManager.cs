// Stand-in for Fabric.FabricManager (the Fabric audio library is not on these machines): the component
// the scene holds at the top of the audio hierarchy (groups and their components are its children).
// Pause holds or resumes every sound of the EventManager stand-in.
using UnityEngine;

namespace Fabric
{
	public class FabricManager : MonoBehaviour
	{
		public static FabricManager Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		public void Pause(bool pause)
		{
			EventManager.Instance.Pause(pause);
		}
	}
}
