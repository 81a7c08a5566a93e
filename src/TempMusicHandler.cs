/*
 * Each frame, sets this object's audio volume to gameVolume while the game state is Ingame and to
 * menuVolume otherwise.
 */
using UnityEngine;

public class TempMusicHandler : MonoBehaviour {

	[Range(0,1)]
	public float menuVolume;
	[Range(0,1)]
	public float gameVolume;

	// Update is called once per frame
	void Update () {
		if(GameManager.instance.CurrentState == GameManager.GameState.Ingame)
		{
			audio.volume = gameVolume;
		}
		else
			audio.volume = menuVolume;
	}
}
