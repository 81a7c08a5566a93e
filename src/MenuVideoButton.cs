using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the selected dwarf's intro video; watchingVideo stays true while the player plays it, and
/// the intro is then saved as seen.
/// </summary>
public class MenuVideoButton : MonoBehaviour
{
	public VideoPlayer videoPlayer;
	// One intro a dwarf, in carousel order.
	public string[] introVideos;

	public bool watchingVideo;

	public void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}

		StartCoroutine(WatchRoutine(CartManager.instance.dwarfSelector.GetSelectedIndex()));
	}

	IEnumerator WatchRoutine(int dwarf)
	{
		watchingVideo = true;
		videoPlayer.PlayVideo(introVideos[dwarf], this);
		while(videoPlayer.IsPlaying)
		{
			yield return 0;
		}
		SaveManager.instance.SaveSeeingDwarfIntro(dwarf);
		watchingVideo = false;
	}
}
