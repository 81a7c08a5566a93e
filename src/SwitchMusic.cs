/*
 * On press, stops one of two music events and starts the other, chosen by the music field;
 * releases are ignored.
 */
using UnityEngine;

public class SwitchMusic : MonoBehaviour {

	enum Music {main, sub}
	[SerializeField]Music music;

	public void OnPress(bool isDown){
		if(!isDown) 
			return;
		if(music == Music.main){
			SoundManager.StopSound("Music/LabinfoParentsScreen");
			SoundManager.PlaySoundEvent("Music/MainMenu");
		}
		else{
			SoundManager.StopSound("Music/MainMenu");
			SoundManager.PlaySoundEvent("Music/LabinfoParentsScreen");
		}
	}
}
