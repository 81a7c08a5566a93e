/*
 * Tracks timed missions and permanent achievements and drives the mission board UI. Slots in
 * currentMissions hold indices into missions, with -1 for an empty slot; SaveProgress and
 * justRemovedMissions treat that array as three long, and achievements are tracked whatever is
 * slotted. Each nested Mission stores either a float counter or a bool array of parts, and calls
 * back into the handler to show pop-ups and to set flags on achievement 1. Awake registers the
 * singleton, links every Mission to it and restores saved state through UpdateMissions, and
 * StartGame resets per-run goals. EvaluateMissions starts a coroutine that celebrates and cashes
 * in completed missions, refills empty slots and saves, pausing wherever it waits for
 * doneWatchingMissions, which DoneWatchingMissions sets from the UI.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class MissionHandler : MonoBehaviour {

	/// <summary>
	/// A goal whose fields are set in the inspector. Progress is either a float compared with
	/// progressRequired, or a bool array of (int)progressRequired parts that must all be true. Two
	/// examples: a goal of 10 completes once the counter reaches 10, and a goal of 3 parts
	/// completes once flags 0, 1 and 2 are all set.
	/// </summary>
	[Serializable]
	public class Mission
	{
		public bool active;
		public string name;
		public float progressRequired;
		public int reward;
		public UISprite sprite;
		public string description;
		public bool showIndicator;
		private int uncountedUnits = 0;
		public bool isAchievement {set;get;}
		public int myIndex {set;get;}
		/// <summary>
		/// When true, StartGame wipes unfinished progress at the start of every game, so the goal
		/// has to be reached within one run.
		/// </summary>
		public bool inOneRun = true;
		/// <summary>
		/// When false, SelectNewMission never draws this mission at random, and UpdateMissions
		/// pre-marks its flag on achievement 1.
		/// </summary>
		public bool canAppearRandomly = true;
		public bool[] OrthogonalProgress {get{return orthogonalProgress;}}
		public bool hasOrtho {set;get;}

		[Serializable]
		public class MissionPrerequisite
		{
			public string[] alternatives;
			/// <summary>
			/// Gives true as soon as any one alternative name matches a purchased IAP, an unlocked
			/// cart or a completed mission. An empty alternatives array gives false.
			/// </summary>
			public bool ChecksOut
			{
				get
				{
					foreach(string name in alternatives)
					{
						if(InAppPurchaseHandler.Instance.IsIAPPurchased(name))
							return true;
						if(CartManager.instance.IsCartUnlocked(name))
							return true;
						foreach(Mission m in MissionHandler.instance.missions)
							if(m.name == name && m.completed)
								return true;
					}
					return false;
				}
			}
		}

		public bool isCompleted
		{
			get
			{
				return completed;
			}
		}
		/// <summary>
		/// IsPossible needs every entry to check out, so an empty array makes the mission always
		/// possible.
		/// </summary>
		public MissionPrerequisite[] requirements;

		private bool[] orthogonalProgress;
		private MissionHandler mh;
		private bool completed = false;
		private float progress = 0;

		public MissionHandler missionHandler {set{mh = value;}}
		public float CurrentProgress{ get{ return progress; } }

		/// <summary>
		/// Returns early on a completed mission so its completion survives until CashIn. This is
		/// why RemoveMission calls it only after CashIn has cleared the flag.
		/// </summary>
		public void ResetProgress()
		{
			if(completed)
				return;
			progress = 0;
			orthogonalProgress = null;
		}
		/// <summary>
		/// Example: with progressRequired 10 and progress 8, adding 3 gives 11, so the mission
		/// completes. Adding 1 instead gives 9, which only pulses the indicator when showIndicator
		/// is set. Complete ignores repeat calls.
		/// </summary>
		public void AddProgress(float add)
		{ 
			progress += add;
			if(progress >= progressRequired)
				Complete ();
			else if(showIndicator)
				GUIManager.instance.StartCoroutine(mh.ShowIndicator());
		}
		/// <summary>
		/// Setting completed first makes Complete return at once. UpdateMissions relies on this to
		/// restore achievements with no pop-up, no analytics event and no achievement-1 mark.
		/// </summary>
		public void SetProgress(float prog, bool ignoreIfCompleted = false)
		{ 
			progress = prog;
			if(progress >= progressRequired)
			{
				if(ignoreIfCompleted)
					completed = true;
				Complete ();
			}
		}
		/// <summary>
		/// The check uses the sum of current progress and compare, and below the goal nothing
		/// changes. Example: with a goal of 5, progress 2 and compare 3, the sum reaches 5 and the
		/// mission completes.
		/// </summary>
		public void CompareProgress(float compare)
		{ 
			if(progress + compare >= progressRequired)
			{
				progress = compare;
				Complete ();
			}
		}
		public void CreateAchievement()
		{

		}
		/// <summary>
		/// Runs only once until CashIn or Disqualify clears the flag. A mission, not an
		/// achievement, also sets flag myIndex on achievement 1, so that achievement completes once
		/// every mission index is set, whether by being completed or pre-marked in UpdateMissions.
		/// </summary>
		public void Complete()
		{
			if(completed)
				return;
			
			completed = true;
			if(isAchievement)
			{
				FlurryHandler.TrackGameEvent("missions","achievement_unlocked","achievement_name:_" + name);
				mh.ShowCompleted(sprite, "Achievement Unlocked!");
			}
			else
			{
				FlurryHandler.TrackGameEvent("missions","mission_completed", "missionID:_" + name);
				mh.ShowCompleted(sprite);
				mh.AddOrthogonalProgressA(1, myIndex);
			}
		}
		public void CompleteSilently()
		{
			progress = progressRequired;
			completed = true;
		}
		/// <summary>
		/// Pays the reward through SaveManager, then clears completed so the same mission can later
		/// be issued and earned again.
		/// </summary>
		public void CashIn()
		{
			SaveManager.instance.SaveGems(reward);
			completed = false;
		}
		public void Disqualify()
		{
			completed = false;
		}
		public bool IsPossible()
		{
			foreach(MissionPrerequisite prereq in requirements)
			{
				if(!prereq.ChecksOut)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Restores saved part flags into an array of (int)progressRequired entries, so the saved
		/// array must be no longer than that. The mission completes only if every copied flag is
		/// true, which is also the case for an empty saved array. hasOrtho is set if any flag is
		/// true.
		/// </summary>
		public void SetOrthogonalProgress(bool[] progress, bool ignoreIfCompleted = false)
		{
			if(progress == null)
				return;

			if(orthogonalProgress == null)
				orthogonalProgress = new bool[(int)progressRequired];

			bool shouldComplete = true;
			for (int i = 0; i < progress.Length; i++) 
			{
				orthogonalProgress[i] = progress[i];
				if(!progress[i])
					shouldComplete = false;
				else 
					hasOrtho = true;
			}
			if(shouldComplete)
			{
				if(ignoreIfCompleted)
					completed = true;
				Complete();
			}
		}
		/// <summary>
		/// progressID must lie in 0 to (int)progressRequired - 1. The indicator pulses only when
		/// the flag is newly set. Example: flags {true,false,true} with id 1 become all true and
		/// call Complete.
		/// </summary>
		public void AddOrthogonalProgress(int progressID, bool counts = true)
		{
			hasOrtho = true;
			if(!counts) uncountedUnits++;
			if(orthogonalProgress == null)
				orthogonalProgress = new bool[(int)progressRequired];
			if(!orthogonalProgress[progressID] && showIndicator)
				GUIManager.instance.StartCoroutine(mh.ShowIndicator());

			orthogonalProgress[progressID] = true;
			foreach(bool prog in orthogonalProgress)
			{
				if(!prog)
					return;
			}
			Complete();
		}
	}

	/// <summary>
	/// Positions in this array are the mission indices used by slots, saves and myIndex.
	/// </summary>
	[SerializeField]Mission[] missions;
	public Mission[] Missions{get{return missions;}}
	public Mission[] achievements;

	/// <summary>
	/// -1 marks an empty slot.
	/// </summary>
	private int[] currentMissions;
	public int[] CurrentMissions{get{return currentMissions;}}

	public UILabel[] missionLabels;
	public UILabel[] rewardLabels;
	public UISprite[] iconLabels;

	public UISprite completedIcon;
	public UILabel completedText;

	/// <summary>
	/// The window passed to SaveManager.WasMissionCompletedLately, which keeps recently completed
	/// missions out of the random draw.
	/// </summary>
	public int missionReturnThreshold;

	/// <summary>
	/// The first issued missions come from this queue in order, counted by SaveManager. Example:
	/// with {4,7}, the first issue gives 4, the second gives 7 and later ones are random.
	/// </summary>
	public int[] initialMissions;


	public UnityEngine.GameObject missionMenu;
	public Collider clipboardCollider;


	public float indicatorDuration;
	public AnimationCurve indicatorCurve;
	public Transform indicator;

	public UILabel completedMissionDescription;
	public UILabel completedMissionReward;
	public UISprite completedMissionSprite;
	private ParticleSystem particles;
	/// <summary>
	/// The mission removed from each slot during the current evaluation, kept so the draw cannot
	/// hand it straight back. It is reset to all -1 once refilling ends.
	/// </summary>
	private int[] justRemovedMissions;

	/// <summary>
	/// A handshake flag with the UI. The routines wait until DoneWatchingMissions sets it, clear it
	/// before the next wait and also use it to cut fades short.
	/// </summary>
	private bool doneWatchingMissions = true;
	public bool isDoneWatchingMissions
	{
		get
		{
			return doneWatchingMissions;
		}
		set
		{
			doneWatchingMissions = value;
		}
	}
	private bool doneWatchingMissionsEscape = false;
	public bool isDoneWatchingMissionsEscape
	{
		get
		{
			return doneWatchingMissionsEscape;
		}
		set
		{
			doneWatchingMissionsEscape = value;
		}
	}

	public bool PlayerHasSeenMissionsRecently {get;set;}
	public delegate void MissionEvaluationEvent();
	public static event MissionEvaluationEvent onStartEvaluate;
	public static event MissionEvaluationEvent onEndEvaluate;

	private static MissionHandler instance;
	public static MissionHandler Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Every Mission must have its handler before UpdateMissions, because a restored SetProgress
	/// can reach Complete, which calls back through mh. A second instance destroys itself. If the
	/// first slot is empty after loading, the menu widget is disabled and its sprites are greyed.
	/// </summary>
	void Awake()
	{
		if(instance != null)
		{
			Destroy(gameObject);
			return;				
		}
		instance = this;

		foreach(Mission m in missions)
			m.missionHandler = this;
		foreach(Mission a in achievements)
			a.missionHandler = this;

		GameManager.onStartGame += StartGame;

		justRemovedMissions = new int[]{-1,-1,-1};

		UpdateMissions();

		ShowCurrentMissions();

		missionMenu.GetComponent<UIWidget>().enabled = currentMissions[0] != -1;
		if(currentMissions[0] == -1)
			foreach(UISprite spr in missionMenu.GetComponentsInChildren<UISprite>())
				spr.color = Color.grey;
	}

	void Start()
	{
		particles = completedMissionReward.gameObject.GetComponentInChildren<ParticleSystem>();
	}

	/// <summary>
	/// Resets slotted missions and achievements marked inOneRun. Completed ones keep their state,
	/// because ResetProgress skips them.
	/// </summary>
	void StartGame()
	{				
		for (int i = 0; i < currentMissions.Length; i++) 
		{
			if(currentMissions[i] == -1)
				continue;
			if(missions[currentMissions[i]].inOneRun)
				missions[currentMissions[i]].ResetProgress();
		}

		foreach(Mission a in achievements)
			if(a.inOneRun)
				a.ResetProgress();

	}

	/// <summary>
	/// First assigns indices and marks inactive or non-random missions on achievement 1 without
	/// counting them. It then restores slot progress and finally achievement progress and part
	/// flags. Restored missions at their goal pass through Complete in full, but achievements are
	/// restored silently.
	/// </summary>
	public void UpdateMissions()
	{
		for (int i = 0; i < missions.Length; i++)
		{
			Mission m = missions[i];
			m.myIndex = i;
			if(!m.active || !m.canAppearRandomly)
				AddOrthogonalProgressA(1, i, false);
		}

		currentMissions = SaveManager.instance.CurrentMissions();
		float[] misProg = SaveManager.instance.CurrentMissionProgress();
		for (int i = 0; i < currentMissions.Length; i++) 
		{
			if(currentMissions[i] == -1)
				continue;
			Mission m = missions[currentMissions[i]];
			m.SetProgress(misProg[i]);
		}
			
		float[] achProg = SaveManager.instance.CurrentAchievementProgress();
		for (int i = 0; i < achievements.Length; i++) 
		{
			achievements[i].isAchievement = true;
			achievements[i].CreateAchievement();
			achievements[i].myIndex = i;
			achievements[i].SetProgress(achProg[i], true);
			achievements[i].SetOrthogonalProgress(SaveManager.instance.OrthoProgress(i), true);
		}
			
	}

	/// <summary>
	/// Clears completed on every slotted mission without paying its reward.
	/// </summary>
	public void ForgetRecentlyCompletedMissions()
	{
		foreach(int i in currentMissions)
		{
			if(i == -1)
				continue;
			missions[i].Disqualify();
		}
	}

	void OnDestroy()
	{
		if(instance == this)
			instance = null;
		GameManager.onStartGame -= StartGame;
	}
	
	/// <summary>
	/// Applies only when the mission is in a slot. Other indices are ignored, and the method stops
	/// at the first matching slot.
	/// </summary>
	public void AddProgress(int missionIndex, float progress)
	{
		foreach(int i in currentMissions)
		{
			if(i == missionIndex)
			{
				missions[i].AddProgress(progress);
				return;
			}
		}			
	}
	/// <summary>
	/// Unlike AddProgress, this does not stop at the first match, so it applies once for each slot
	/// holding the index.
	/// </summary>
	public void SetProgress(int missionIndex, float progress)
	{
		foreach(int i in currentMissions)
		{
			if(i == missionIndex)
			{
				missions[i].SetProgress(progress);
			}
		}
	}
	public void ResetProgress(int missionIndex)
	{
		SetProgress(missionIndex, 0);
	}
	public void CompareProgress(int missionIndex, float compare)
	{
		foreach(int i in currentMissions)
		{
			if(i == missionIndex)
			{
				missions[i].CompareProgress(compare);
				return;
			}
		}		
	}
	public void AddOrthogonalProgress(int missionIndex, int progressID)
	{
		foreach(int i in currentMissions)
		{
			if(i == missionIndex)
				missions[i].AddOrthogonalProgress(progressID);
		}
	}


	/// <summary>
	/// Achievement calls index the achievements array directly, with no slot check.
	/// </summary>
	public void AddProgressA(int achievementIndex, float progress)
	{
		achievements[achievementIndex].AddProgress(progress);
	}
	public void SetProgressA(int achievementIndex, float progress)
	{
		achievements[achievementIndex].SetProgress(progress);
	}
	public void ResetProgressA(int achievementIndex)
	{
		achievements[achievementIndex].ResetProgress();
	}
	public void CompareProgressA(int achievementIndex, float compare)
	{
		achievements[achievementIndex].CompareProgress(compare);
	}
	public void AddOrthogonalProgressA(int achievementIndex, int progressID, bool counts = true)
	{
		achievements[achievementIndex].AddOrthogonalProgress(progressID, counts);
	}
	
	/// <summary>
	/// The issued count is read before being incremented, so the queue covers the first
	/// initialMissions.Length issues regardless of other filters. After that a candidate must be
	/// active, possible, random-capable, not completed lately, not in a slot and not just removed.
	/// If none pass, the draw falls back to every active random-capable mission.
	/// </summary>
	public void SelectNewMission(int slot)
	{
		List<int> shortList = new List<int>();
		int count = SaveManager.instance.GetNumberOfIssuedMissions();
		SaveManager.instance.SaveIssuedMission();
		if(count < initialMissions.Length)
		{
			currentMissions[slot] = initialMissions[count];
			print ("using queued mission " + missions[initialMissions[count]].name);
			return;
		}

		bool isDuplicate = false;
		for (int i = 0; i < missions.Length; i++)
		{
			Mission m = missions[i];
			if(!m.active)
				continue;
			if(!m.IsPossible())
				continue;
			if(!m.canAppearRandomly)
				continue;
			if(SaveManager.instance.WasMissionCompletedLately(missionReturnThreshold, i))
				continue;

			foreach(int mis in currentMissions)
				if(i == mis)
				{
					isDuplicate = true;
					break;
				}

			foreach(int mis in justRemovedMissions)
				if(i == mis)
				{
					isDuplicate = true;
					break;
				}			

			if(isDuplicate)
			{
				isDuplicate = false;
				continue;
			}

			shortList.Add (i);
		}	

		// if we have no new missions left to issue (as long as they are random-capable),
		if (shortList.Count == 0)
		{
			// find which missions are issuable, regardless of compliance to persistence rules
			for (int i = 0; i < missions.Length; i++)
				if (missions[i].active && missions[i].canAppearRandomly)
					shortList.Add(i);
		}

		currentMissions[slot] = AccessRandomItemInList.RandomItem(shortList);
	}
	/// <summary>
	/// Stopping the earlier pop-up lets the newest completion replace it straight away.
	/// </summary>
	public void ShowCompleted(UISprite sprite, string text = "")
	{
		completedIcon.StopAllCoroutines();
		completedIcon.StartCoroutine(ShowCompletedRoutine(sprite, text));
	}

	/// <summary>
	/// A null sprite shows nothing. Otherwise the icon fades in over 0.5 s, holds for 1.5 s and
	/// fades out over 0.5 s, ending fully transparent.
	/// </summary>
	IEnumerator ShowCompletedRoutine(UISprite sprite, string text)
	{
		if(sprite == null)
			yield break;
		completedIcon.spriteName = sprite.spriteName;
		completedText.text = text;
		uiRect(completedIcon, sprite.localSize);
		float timer = 0;
		float fadeDuration = 0.5f;
		float duration = 1.5f;
		while(timer < 1)
		{
			timer += RealTime.deltaTime/fadeDuration;
			completedIcon.alpha = timer;
			yield return 0;
		}
		timer = 0;
		while(timer < 1)
		{
			timer += RealTime.deltaTime/duration;
			yield return 0;
		}
		while(timer > 0)
		{
			timer -= RealTime.deltaTime/fadeDuration;
			completedIcon.alpha = timer;
			yield return 0;
		}
		completedIcon.alpha = 0;
	}
	

	/// <summary>
	/// Saves achievement progress before the sequence starts. The routine runs on GUIManager, so
	/// StopAllCoroutines on this component does not end it, and the returned Coroutine can be
	/// yielded on by callers.
	/// </summary>
	public Coroutine EvaluateMissions(bool replaceCompleted)
	{
		StopAllCoroutines();
		completedIcon.alpha = 0;
		ShowCurrentMissions();
		PlayerHasSeenMissionsRecently = true;
		SaveManager.instance.SaveAchievementProgress();
		return GUIManager.instance.StartCoroutine(EvaluationRoutine(replaceCompleted));
	}
	public void ShowCurrentMissions()
	{
		for (int i = 0; i < missionLabels.Length; i++) 
		{
			if(currentMissions[i] == -1)
			{
				missionLabels[i].text = string.Empty;
				rewardLabels[i].alpha = 0;
				iconLabels[i].spriteName = string.Empty;
				iconLabels[i].alpha = 0;
			}
			else
			{
				missionLabels[i].text = missions[currentMissions[i]].description;
				rewardLabels[i].text = missions[currentMissions[i]].reward.ToString();
				iconLabels[i].spriteName = missions[currentMissions[i]].sprite.spriteName;
				uiRect(iconLabels[i], missions[currentMissions[i]].sprite.localSize);
			}
		}
	}

	/// <summary>
	/// Centres the sprite on its local position. Example: position (100,50) with size (40,20) gives
	/// a rect at (80,40) that is 40 by 20.
	/// </summary>
	void uiRect(UISprite sp, Vector2 size)
	{
		sp.SetRect(sp.transform.localPosition.x - size.x/2,
			sp.transform.localPosition.y - size.y/2,
			size.x, size.y);
	}

	/// <summary>
	/// Phase one shows each completed slot on the success panel in turn. For each it removes and
	/// cashes in the mission, waits up to 0.3 s or for a dismissal, reveals the reward with sound
	/// and particles, then waits for a dismissal. Phase two shows the mission panel and refills
	/// each empty slot after at most one second. It then saves and waits for a final dismissal
	/// before closing the panel.
	/// </summary>
	IEnumerator EvaluationRoutine(bool replaceCompleted)
	{
		float transitionTime = 0.2f;
		doneWatchingMissions = false;
		GUIManager.instance.Freeze(true);
		if(MissionWasCompleted)
		{
			int missionsCompletedNow = 0;

			for (int i = 0; i < currentMissions.Length; i++) 
			{
	            completedMissionReward.gameObject.SetActive(false);
				Mission m = missions[currentMissions[i]];
	            if(!m.isCompleted)
	                continue;
	            if(missionsCompletedNow != 0)
	            	FlurryHandler.TrackNavigationEvent("Mission Success Dismiss","MissionSuccessPanel");

				missionsCompletedNow ++;
	            GUIManager.instance.BringInPanel("MissionSuccessPanel", transitionTime, true, false, true);
	            completedMissionSprite.spriteName = m.sprite.spriteName;
				uiRect(completedMissionSprite, m.sprite.localSize);
	            completedMissionDescription.text = m.description;
	            completedMissionReward.text = "+" + m.reward;
	            // Not awaited: the slot is emptied and paid while the panel animates, which leaves
	            // it -1 for phase two to refill.
	            StartCoroutine(RemoveMission(i));
            	yield return new WaitForSeconds(transitionTime);

            	float t = 0;
            	float duration = 0.3f;
            	while(t < 1 && !doneWatchingMissions)
            	{
	            	t += Time.deltaTime/duration;
	            	yield return 0;
            	}
	            
	            completedMissionReward.gameObject.SetActive(true);
	            SoundManager.PlaySoundEvent("SFX/General/BlueGem");
	            GUIManager.instance.Freeze(false);
	            if(particles)
	            {
	            	particles.Clear();
	            	particles.Play();
	            }
	            else
	            	Debug.LogError("Error finding celebration particles!");
	            while(!doneWatchingMissions)
	            {
	            	yield return 0;
	            }
	            // Cleared so the next completed mission needs a fresh dismissal.
	            doneWatchingMissions = false;
	            GUIManager.instance.Freeze(true);
	            GUIManager.instance.BringOutPanel("MissionSuccessPanel", transitionTime, false);
	            yield return 0;
	            yield return new WaitForSeconds(transitionTime);
	            GUIManager.instance.Freeze(false);
			}
			// Achievement 3 is measured by how many missions were cashed in during this one
			// evaluation.
			CompareProgressA(3, missionsCompletedNow);
			FlurryHandler.TrackNavigationEvent("Mission Success Dismiss","MissionPanel");
		}
		GUIManager.instance.Freeze(true);
		GUIManager.instance.BringInPanel("MissionPanel", transitionTime, true, false, true);
		if(onStartEvaluate!= null)
			onStartEvaluate();
		yield return new WaitForSeconds(transitionTime);
		
		float timer = 0;
		clipboardCollider.enabled = false;
		for (int i = 0; i < currentMissions.Length; i++) 
		{
			if(currentMissions[i] == -1)
			{
				timer = 0;
				while(timer < 1 && !doneWatchingMissions)
				{
					timer += Time.deltaTime;
					yield return 0;
				}

				StartCoroutine(AddNewMission(i));
				doneWatchingMissions = false;
			}
		}
		// Reset only after every slot is refilled, so all three removed indices stay excluded
		// throughout.
		justRemovedMissions = new int[]{-1,-1,-1};

		if(onEndEvaluate!= null)
			onEndEvaluate();

		SaveProgress();
		clipboardCollider.enabled = true;
		GUIManager.instance.Freeze(false);
		while(!doneWatchingMissions)
		{
			yield return 0;
		}

		GUIManager.instance.Freeze(true);
		GUIManager.instance.BringOutPanel("MissionPanel", transitionTime, false);
		yield return new WaitForSeconds(transitionTime);
		GUIManager.instance.Freeze(false);
		missionMenu.GetComponent<UIWidget>().enabled = true;
		foreach(UISprite spr in missionMenu.GetComponentsInChildren<UISprite>())
			spr.color = Color.white;


	}
	/// <summary>
	/// Fades the slot out over 0.5 s, removes the mission (paying it if completed) and fills the
	/// slot, waiting for each step in order.
	/// </summary>
	public IEnumerator ReplaceMission(int i)
	{
		yield return StartCoroutine(RemoveMission(i, 0.5f));
		yield return StartCoroutine(AddNewMission(i));

		print ("just removed missions: " + justRemovedMissions[0] + ", " + justRemovedMissions[1] + " and " + justRemovedMissions[2]);
		justRemovedMissions = new int[]{-1,-1,-1};
	}
	
	/// <summary>
	/// Every removed mission is recorded through SaveCompletedMission, whether completed or not.
	/// CashIn must come before ResetProgress, or the reset would be skipped for a completed
	/// mission.
	/// </summary>
	IEnumerator RemoveMission(int i, float fadeDuration = 0)
	{
		if(currentMissions[i] == -1)
			yield break;
		UILabel l = missionLabels[i];
		UILabel r = rewardLabels[i];
		UISprite s = iconLabels[i];
		Mission m = missions[currentMissions[i]];
		justRemovedMissions[i] = currentMissions[i];
		if(m.isCompleted)
		{
			missions[currentMissions[i]].CashIn();
		}

		SaveManager.instance.SaveCompletedMission(currentMissions[i]);
		
		float timer = 0;
		if(fadeDuration > 0)
			while(timer < 1)
			{
				timer += RealTime.deltaTime/fadeDuration;
				l.alpha = 1-timer;
				s.alpha = 1-timer;
				r.alpha = 1-timer;
				yield return 0;
			}
		l.alpha = 0;
		s.alpha = 0;
		r.alpha = 0;

		missions[currentMissions[i]].ResetProgress();
		currentMissions[i] = -1;
	}
	/// <summary>
	/// Picks and draws the new mission before fading it in. A dismissal jumps straight to full
	/// opacity.
	/// </summary>
	IEnumerator AddNewMission(int i,  float fadeDuration = 0.5f)
	{
		UILabel l = missionLabels[i];
		UILabel r = rewardLabels[i];
		UISprite s = iconLabels[i];
		SelectNewMission(i);
		ShowCurrentMissions();
		float timer = 0;
		if(fadeDuration > 0)
			while(timer < 1 && !instance.doneWatchingMissions)
			{
				timer += RealTime.deltaTime/fadeDuration;
				l.alpha = timer;
				s.alpha = timer;
				r.alpha = timer;
				yield return 0;

			}
		l.alpha = 1;
		s.alpha = 1;
		r.alpha = 1;
	}

	/// <summary>
	/// Also records whether Escape was held at the moment of dismissal.
	/// </summary>
	public void DoneWatchingMissions()
	{
		doneWatchingMissions = true;
		doneWatchingMissionsEscape = Input.GetKey(KeyCode.Escape);
	}

	public bool MissionWasCompleted
	{
		get
		{

			for(int i = 0; i < currentMissions.Length; i++)
			{
				if(currentMissions[i] == -1)
					continue;
				if(missions[currentMissions[i]].isCompleted)
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// True when a slot holds a completed mission or is empty.
	/// </summary>
	public bool MissionToReplace
	{
		get
		{
			if(MissionWasCompleted)
				return true;
			for (int i = 0; i < currentMissions.Length; i++) 
			{
				if(currentMissions[i] == -1)
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Nothing is saved while the first slot is empty. Otherwise the slot indices are saved with
	/// the progress of the missions in the three slots.
	/// </summary>
	public void SaveProgress()
	{
		if(currentMissions[0] == -1)
			return;
		SaveManager.instance.SaveMissionChanges(currentMissions,
			new float[]{missions[currentMissions[0]].CurrentProgress,
									missions[currentMissions[1]].CurrentProgress,
									missions[currentMissions[2]].CurrentProgress});

	}

    /// <summary>
    /// Reloads missions from SaveManager, drops completion flags and redraws the board, with the
    /// mission menu hidden.
    /// </summary>
    public void OnEraseData()
    {
        missionMenu.SetActive(false);
        UpdateMissions();
        ForgetRecentlyCompletedMissions();
        ShowCurrentMissions();

    }
	
	/// <summary>
	/// Scales the indicator along indicatorCurve over indicatorDuration seconds, leaving it at the
	/// curve value for the last step.
	/// </summary>
	public IEnumerator ShowIndicator()
	{
		float timer = 0;
		while(timer < 1)
		{
			timer += Time.deltaTime/indicatorDuration;
			indicator.localScale = Vector3.one * indicatorCurve.Evaluate(timer);
			yield return 0;
		}
	}
	
}
