using UnityEngine;

/// <summary>
/// Menu snow on the root object "SnowSystemMenu": it falls while the GUI is faded in and no run is
/// being played.
/// </summary>
public class MenuSnowParticleSystem : MonoBehaviour
{
	ParticleSystem snow;
	bool guiShown;
	bool inGame;

	void Awake()
	{
		snow = GetComponent<ParticleSystem>();
	}

	public void GUIStateChange(bool shown)
	{
		guiShown = shown;
		UpdateSnow();
	}

	public void GameStateChange(bool started)
	{
		inGame = started;
		UpdateSnow();
	}

	void UpdateSnow()
	{
		if(guiShown && !inGame)
		{
			snow.Play();
		}
		else
		{
			snow.Stop();
		}
	}
}
