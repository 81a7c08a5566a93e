/*
 * Static wrappers that post events to the Fabric EventManager to play, stop, pause and switch
 * sounds. PlayDialog first looks up the character's dialogue group under the Fabric manager. It
 * then either stops any random component still playing or skips the new line, and posts a
 * Dialog/name/event path.
 */
using UnityEngine;
using Fabric;

public class SoundManager : MonoBehaviour
{
	private static SoundManager inst;
	public int poolSize = 50;
	private GameObject[] pool;
	private int index = 0;

	/// <summary>
	/// Lazily creates a "Sound Manager" GameObject carrying this component on first access and
	/// caches it in inst.
	/// </summary>
	private static SoundManager instance
	{
		get 
		{
			if (inst == null)
			{
				inst = new GameObject("Sound Manager").AddComponent<SoundManager>();
			}
			return inst;
		}
	}
	
	private void Awake()
	{
	}

	public static void StopSound(string eventName)
	{
		EventManager.Instance.PostEvent(eventName, EventAction.StopSound);
	}

	public static void PauseSound(string eventName, bool pause)
	{
		if (pause)
		{
			EventManager.Instance.PostEvent(eventName, EventAction.PauseSound);
		}
		else
		{
			EventManager.Instance.PostEvent(eventName, EventAction.UnpauseSound);
		}
	}

	public static void PlaySwitchEvent(string eventName, string switchObject)
	{
		EventManager.Instance.PostEvent(eventName, EventAction.SetSwitch, switchObject);
	}

	public static void PlaySoundEvent(string eventName)
	{
		EventManager.Instance.PostEvent(eventName);
	}

	public static void PlaySoundEvent3D(string eventName, GameObject obj)
	{
		EventManager.Instance.PostEvent(eventName, obj);
	}

	public static void PlayDialog(string eventName, CartBase character, bool interrupt = false)
	{
		if (character == null)
		{
			return;
		}
		// The VO/GamePlayDialog/niceName path must exist under the Fabric manager. With interrupt
		// false, any playing random component cancels the new line; with interrupt true, those
		// components are stopped and the line is still posted.
		var group = FabricManager.Instance.transform.FindChild("VO").FindChild("GamePlayDialog").FindChild(character.niceName).GetComponent<GroupComponent>();
		var randoms = group.GetComponentsInChildren<RandomComponent>();
		foreach(var j in randoms)
		{
			if(j.IsPlaying())
			{
				if(interrupt)
				{
					j.Stop();
				}
				else
				{
					return;
				}
			}
		}
		EventManager.Instance.PostEvent("Dialog/" + character.niceName +"/"+ eventName);	
    }
}
