using UnityEngine;

public class MissionVisual : MonoBehaviour
{
	public int missionIndex;
	public UILabel missionDescription;
	public UISprite completedIcon;
	public UILabel rewardLabel;
	public UISprite missionIcon;
	
	MissionHandler m;
	
	public void OnEnable()
	{
		// Read on every enable, the first one (which comes before any Start) included.
		m = MissionHandler.Instance;
		// NOTE: Hack to prevent null reference exception in empty sandbox. An empty slot (-1, as
		// after a quick play on a first start) has nothing to show.
		if(m == null || m.CurrentMissions[missionIndex] == -1)
		{
			return;
		}
		
		MissionHandler.Mission msg = m.Missions[m.CurrentMissions[missionIndex]];
		missionDescription.text = msg.description;
		completedIcon.gameObject.SetActive(msg.isCompleted);
		rewardLabel.text = msg.reward.ToString();
		missionIcon.spriteName = msg.sprite.spriteName;
		missionIcon.SetRect(missionIcon.transform.localPosition.x - msg.sprite.localSize.x / 2, missionIcon.transform.localPosition.y - msg.sprite.localSize.y / 2, msg.sprite.localSize.x,  msg.sprite.localSize.y);
	}
}
