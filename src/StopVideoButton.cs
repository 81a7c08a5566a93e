/*
 * Stops the assigned video player on press-down. Its collider starts disabled and is switched by
 * SetActive, so it takes presses only while enabled.
 */
using UnityEngine;

public class StopVideoButton : MonoBehaviour
{
	VideoPlayer videoPlayer;
	public void SetVideoPlayer(VideoPlayer videoPlayer)
	{
		this.videoPlayer = videoPlayer;
	}

	void Start()
	{
		collider.enabled = false;
	}

	public void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}

		videoPlayer.StopVideo();
	}
	
	public void SetActive(bool on)
	{
		collider.enabled = on;
	}
}
