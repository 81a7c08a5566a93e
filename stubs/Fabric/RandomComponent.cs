// Stand-in for Fabric.RandomComponent (the Fabric audio library is not on these machines): a component
// of the audio hierarchy that plays a line (one of its variants, in the library) when an event it hears
// is posted. It hears eventName and the events in its folder ("Dialog/Doc" hears "Dialog/Doc/Start").
// A line plays for Duration seconds of Time.time; the EventManager stand-in keeps that state.
using UnityEngine;

namespace Fabric
{
	public class RandomComponent : MonoBehaviour
	{
		public const float Duration = 2f;

		public string eventName;

		public bool IsPlaying()
		{
			foreach (string playing in EventManager.Instance.PlayingEvents())
			{
				if (Hears(playing))
				{
					return true;
				}
			}
			return false;
		}

		public void Stop()
		{
			foreach (string playing in EventManager.Instance.PlayingEvents())
			{
				if (Hears(playing))
				{
					EventManager.Instance.PostEvent(playing, EventAction.StopSound);
				}
			}
		}

		internal bool Hears(string posted)
		{
			return posted == eventName || posted.StartsWith(eventName + "/");
		}
	}
}
