// Stand-in for Fabric.EventManager (the Fabric audio library is not on these machines): an audio device
// that makes no sound and prints nothing. It keeps which events play, which are paused, the switch and
// the parameters each event was given, and every event posted to play, for a test to read. An event
// plays until it is stopped, except a line heard by a RandomComponent, which ends after
// RandomComponent.Duration seconds of Time.time.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Fabric
{
	public class EventManager : MonoBehaviour
	{
		private static EventManager instance;

		// Event name to the Time.time at which it ends.
		private readonly Dictionary<string, float> playing = new Dictionary<string, float>();
		private readonly HashSet<string> paused = new HashSet<string>();
		private readonly Dictionary<string, string> switches = new Dictionary<string, string>();
		private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		private readonly List<string> posted = new List<string>();

		// The device is made on first use when the scene holds none.
		public static EventManager Instance
		{
			get
			{
				if (instance == null)
				{
					new GameObject("EventManager").AddComponent<EventManager>();
				}
				return instance;
			}
		}

		private void Awake()
		{
			instance = this;
		}

		public void PostEvent(string eventName)
		{
			PostEvent(eventName, EventAction.PlaySound, null);
		}

		public void PostEvent(string eventName, GameObject parentGameObject)
		{
			PostEvent(eventName, EventAction.PlaySound, null);
		}

		public void PostEvent(string eventName, EventAction action)
		{
			PostEvent(eventName, action, null);
		}

		public void PostEvent(string eventName, EventAction action, string switchName)
		{
			switch (action)
			{
				case EventAction.PlaySound:
					posted.Add(eventName);
					paused.Remove(eventName);
					playing[eventName] = IsLine(eventName) ? Time.time + RandomComponent.Duration : float.PositiveInfinity;
					break;
				case EventAction.StopSound:
					playing.Remove(eventName);
					paused.Remove(eventName);
					break;
				case EventAction.PauseSound:
					if (playing.ContainsKey(eventName))
					{
						paused.Add(eventName);
					}
					break;
				case EventAction.UnpauseSound:
					paused.Remove(eventName);
					break;
				case EventAction.SetSwitch:
					switches[eventName] = switchName;
					break;
			}
		}

		public void SetParameter(string eventName, string parameterName, float value)
		{
			parameters[eventName + "/" + parameterName] = value;
		}

		/// <summary>Every event posted to play, oldest first.</summary>
		public ReadOnlyCollection<string> Posted
		{
			get { return posted.AsReadOnly(); }
		}

		/// <summary>Started, not stopped or ended, and neither it nor the whole device paused.</summary>
		public bool IsPlaying(string eventName)
		{
			return Sounding(eventName) && !IsPaused(eventName);
		}

		/// <summary>Started, not stopped or ended, and paused by itself or with the whole device.</summary>
		public bool IsPaused(string eventName)
		{
			return Sounding(eventName) && paused.Contains(eventName);
		}

		/// <summary>The switch last set on the event, or null.</summary>
		public string GetSwitch(string eventName)
		{
			string switchName;
			switches.TryGetValue(eventName, out switchName);
			return switchName;
		}

		/// <summary>The value last set for the event's parameter, or 0.</summary>
		public float GetParameter(string eventName, string parameterName)
		{
			float value;
			parameters.TryGetValue(eventName + "/" + parameterName, out value);
			return value;
		}

		// FabricManager.Pause: pausing holds every sound playing (one started later plays); resuming
		// lets every paused sound go on.
		internal void Pause(bool pause)
		{
			if (pause)
			{
				paused.UnionWith(playing.Keys);
			}
			else
			{
				paused.Clear();
			}
		}

		internal List<string> PlayingEvents()
		{
			var names = new List<string>();
			foreach (string eventName in playing.Keys)
			{
				if (IsPlaying(eventName))
				{
					names.Add(eventName);
				}
			}
			return names;
		}

		private bool Sounding(string eventName)
		{
			float end;
			return playing.TryGetValue(eventName, out end) && Time.time < end;
		}

		private static bool IsLine(string eventName)
		{
			if (FabricManager.Instance == null)
			{
				return false;
			}
			foreach (RandomComponent line in FabricManager.Instance.GetComponentsInChildren<RandomComponent>())
			{
				if (line.Hears(eventName))
				{
					return true;
				}
			}
			return false;
		}
	}
}
