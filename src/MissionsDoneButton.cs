/*
 * On press-down, or on Space or Return while the GUI is not frozen, tells the mission handler the
 * player is done watching missions.
 */
using UnityEngine;

public class MissionsDoneButton : MonoBehaviour
{
	void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}
		
		Debug.Log("MissionsDoneButton is run");
		MissionHandler.Instance.DoneWatchingMissions();
	}
	
	void Update()
	{
		if(GUIManager.instance.isFrozen)
		{
			return;
		}
		
		if(Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
		{
			OnPress(true);
		}
	}
}
