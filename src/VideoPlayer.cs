/*
 * A Unity component that holds video playback state and a voice setting; its OnGUI covers the
 * whole screen while IsPlaying is set.
 */
using UnityEngine;

public class VideoPlayer : MonoBehaviour
{
	const float nguiStaticHeight = 768f;
	
	[HideInInspector]
	public bool IsPlaying;
	
	public StopVideoButton stopVideoButton;
	
	public GameObject videoBackQuad;
	private MenuVideoButton buttonCallback;
	
	private bool voiceEnabled;
	public AudioCheckbox[] voiceSettingsBoxes;
	
	private float beforeTimeScale = 1.0f;
	
	private float videoWidth = 640.0f;
	private float videoHeight = 480.0f;
	
	void Start()
	{
		
	}
	
	private bool getVoiceSetting()
	{
		// Reads the saved flag under the first checkbox's setting name, defaulting to true, so
		// voiceSettingsBoxes needs at least one entry.
		return SaveManager.instance.LoadSetting(voiceSettingsBoxes[0].SoundSettingsName, true);
	}
	
	public void PlayVideo(string videoName, MenuVideoButton buttonCallback)
	{	
		
	}

	public void StopVideo()
	{
		
	}
	
	public void UpdateVoiceSettings(bool voiceEnabled)
	{
		this.voiceEnabled = voiceEnabled;
		
		// The new flag is kept either way; the AudioSource is stopped only while a video is
		// playing.
		if(IsPlaying)
		{
			audio.Stop();
		}
	}
	
	void OnGUI()
	{
		if(IsPlaying)
		{
			// overlay the GUI with a modal window to prevent clicking through to the GUI
			GUI.ModalWindow(99, new Rect(0.0f, 0.0f, Screen.currentResolution.width, Screen.currentResolution.height), WindowFunction, GUIContent.none , GUIStyle.none);
		}
	}
	
	void WindowFunction(int id) 
	{
		
	}
}
