/*
 * Plays the sound event named in the serialized field on each press-down.
 */
using UnityEngine;

public class PlaySoundButton : MonoBehaviour
{
	[SerializeField] string sound;
	
	public void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}
		
		SoundManager.PlaySoundEvent(sound);
	}
}
