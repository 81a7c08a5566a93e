/*
 * Builds one row per mission from MissionHandler's achievements, stacked downward under this
 * widget, and then keeps each row's check mark and trophy tint in step with completion whenever
 * the object is enabled or the app resumes. Start must run first, because it fills the arrays that
 * OnEnable reads; the started flag stops the engine's earlier OnEnable call from touching them.
 */
using UnityEngine;

[RequireComponent (typeof(UIWidget))]
public class AchievementList : MonoBehaviour {
	[SerializeField] private GameObject defaultAchievement;
	[SerializeField] private Vector3 startPos;
	[SerializeField] private float spacing;

	private Transform[] achievementLabels;
	private MissionHandler.Mission[] achievements;

	private bool started = false;

	void Start () {
	    started = true;
		achievements = MissionHandler.Instance.achievements;
		achievementLabels = new Transform[achievements.Length];
		for(int x=0;x<achievements.Length;x++){
			MissionHandler.Mission a = achievements[x];
			achievementLabels[x] = ((GameObject)Instantiate(defaultAchievement)).transform;
			achievementLabels[x].GetComponentInChildren<UILabel>().text = a.description;
			achievementLabels[x].parent = transform;
			// Each row sits one spacing below the one before it: with spacing 40, the third row
			// (x=2) lands 80 units below startPos.
			achievementLabels[x].localPosition = startPos+(Vector3.down*spacing*x);
			achievementLabels[x].localScale = Vector3.one;
		}
		OnEnable();
	}

	void OnApplicationPause(bool p){
		if(!p){
			OnEnable();
		}
	}

	void OnEnable(){
		if(!started){
			return;
		}
		for(int x=0;x<achievements.Length;x++){
		    achievementLabels[x].Find("Checked").GetComponent<UISprite>().enabled = achievements[x].isCompleted;
			achievementLabels[x].Find("TrophyIcon").GetComponent<UISprite>().color = (achievements[x].isCompleted)?Color.white:Color.black;
		}
	}
}
