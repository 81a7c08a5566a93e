/*
 * Binds a toggle to the mute state of a set of sound groups and uses the first group's name as the
 * saved setting key. Awake applies the stored setting, OnEnable mirrors it into the toggle, and
 * Changed applies and saves user changes. Changed is ignored until two frames after Awake, so
 * toggle events during setup neither mute the groups nor save.
 */
using UnityEngine;
using Fabric;

public class AudioCheckbox : MonoBehaviour {
	[SerializeField] private GroupComponent[] soundGroups;
	public string SoundSettingsName{get{return soundGroups[0].name;}}
	private VideoPlayer videoPlayer;
	private UIToggle chk;
	private bool started;

	public void SetVideoPlayer(VideoPlayer videoPlayer){
		this.videoPlayer = videoPlayer;
	}

	void Awake(){
		foreach(GroupComponent group in soundGroups){
			// Every group reads the setting stored under the first group's name, so all of them
			// mute together.
			group.Mute = !SaveManager.instance.LoadSetting(soundGroups[0].name,true);
		}
		Delayer.DelayFrames(2,new Delayer.Delayed(delegate{started=true;}));
	}
	
	void OnEnable () {
		chk = GetComponent<UIToggle>();
       	chk.value = !soundGroups[0].Mute;
	}

	public void Changed(){
		if(!started){
			return;
		}
		foreach(GroupComponent group in soundGroups){
			group.Mute = !UIToggle.current.value;
		}
		SoundManager.PlaySoundEvent((UIToggle.current.value)?"SFX/UI/SelectGeneral":"SFX/UI/SelectCancel");
		SaveManager.instance.SaveSetting(soundGroups[0].name,chk.value);
	}
}
