/*
 * On press-down during play, copies this button's pause field into the shared static paused flag.
 * Pausing sets the time scale to 0, pauses Fabric and pauses the game music; resuming sets the
 * time scale to 1 and unpauses Fabric.
 */
using UnityEngine;
using Fabric;

public class PauseButton : MonoBehaviour
{
	public bool pause;
	
	public static bool paused;

	public void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}

		if(!PlayerController.Instance.IsPlaying())
		{
			return;	
		}

		paused = pause;
		if(pause)
		{
			Time.timeScale = 0;
			FabricManager.Instance.Pause(true);
			EventManager.Instance.PostEvent("Music/Game", EventAction.PauseSound);
		}
		else
		{
			Time.timeScale = 1;
			FabricManager.Instance.Pause(false);
		}
	}
}
