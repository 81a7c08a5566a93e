using UnityEngine;

public class MissionVisual : MonoBehaviour
{
	public int missionIndex;
	public UILabel missionDescription;
	public UISprite completedIcon;
	public UILabel rewardLabel;
	public UISprite missionIcon;
	
	MissionHandler handler;
	
	public void OnEnable()
	{
		// Read on every enable, the first one (which comes before any Start) included.
		handler = MissionHandler.Instance;
		// NOTE: Hack to prevent null reference exception in empty sandbox. An empty slot (-1, as
		// after a quick play on a first start) has nothing to show.
		if(handler == null || handler.CurrentMissions[missionIndex] == -1)
		{
			return;
		}
		
		// CurrentMissions maps each slot to an index into Missions, and missionIndex picks the
		// slot.
		MissionHandler.Mission mission = handler.Missions[handler.CurrentMissions[missionIndex]];
		missionDescription.text = mission.description;
		completedIcon.gameObject.SetActive(mission.isCompleted);
		rewardLabel.text = mission.reward.ToString();
		missionIcon.spriteName = mission.sprite.spriteName;
		// SetRect takes left, bottom, width and height, so this centres the icon on its own
		// position. For example, a 64x32 sprite at (0,0) gets a rect starting at (-32,-16).
		missionIcon.SetRect(missionIcon.transform.localPosition.x - mission.sprite.localSize.x / 2, missionIcon.transform.localPosition.y - mission.sprite.localSize.y / 2, mission.sprite.localSize.x,  mission.sprite.localSize.y);
	}
}
