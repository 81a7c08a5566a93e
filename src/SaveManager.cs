/*
 * Keeps the player's progress (gems, record distance, purchases, consumables, missions,
 * achievements and flags) in fields that mirror PlayerPrefs keys. Everything is loaded in Awake,
 * and each part is written back when its Save method is called. String lists are stored under
 * numbered keys, read until the first missing one; saving a shorter list deletes the leftover
 * higher indices. Static events tell listeners about gem changes, new records, erased purchases
 * and finished tutorials. missionHandler and cartManager must be set before Awake, because
 * LoadData reads from them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the last SaveManager to wake is the one held here.
	/// </summary>
	public static SaveManager instance;
	
	int gems;
	float recordDistance;

	List<string> labPurchases;
	
	//Missions
	int[] currentMissions;
	float[] currentMissionProgress;
	string[] activeIAPs;
	int[] completedMissions;

	Dictionary<string, int> consumables;

	[System.Serializable]
	public class orthogonalContainer
	{
		public bool[] orth;
		public orthogonalContainer(bool[] Orth)
		{
			orth = Orth;
		}
	}

	/// <summary>
	/// Running count used as a completion stamp. Each newly completed mission gets the count at the
	/// moment it is saved, so a 0 in completedMissions means the mission was never completed.
	/// </summary>
	int numberOfCompletedMissions;

	int numberOfIssuedMissions;
	
	public delegate void SaveDataEvent();
	public static event SaveDataEvent GemsChanged;
	public static event SaveDataEvent IAPsDeleted;
	public static event SaveDataEvent onTutorialComplete;
	
	public MissionHandler missionHandler;
	public CartManager cartManager;

	/// <summary>
	/// Mission indices completed since the last SaveMissionChanges; they receive their stamps only
	/// when that method runs.
	/// </summary>
	List<int> newlyCompletedMissions;

	void Awake()
	{
		instance = this;
		newlyCompletedMissions = new List<int>();
		LoadData();
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	/// <summary>
	/// Adds gemDiff to the balance (negative to spend), stores it and raises GemsChanged. With the
	/// default 0 it only re-saves and re-notifies. Spending also plays a sound.
	/// </summary>
	public void SaveGems(int gemDiff = 0)
	{
		if(gemDiff < 0)
		{
			SoundManager.PlaySoundEvent("SFX/UI/GemsSpent");
		}
		gems += gemDiff;
		PlayerPrefs.SetInt("Gems", gems);
		
		if(GemsChanged != null)
            GemsChanged();
	}

	float[] achievementProgress;
	bool sentNotifications;
	int gemMultiplier;

	bool dwarfsEarlyAccess;
	
	public delegate void HighScoreEvent(float distance);
	public static event HighScoreEvent onHighScore;
	
	/// <summary>
	/// Only a strictly greater value counts. Listeners receive the new value before the field and
	/// the stored key are updated.
	/// </summary>
	public void SaveRecord(float newRecord)
	{
		if(newRecord > recordDistance)
		{
			if(onHighScore != null)
                onHighScore(newRecord);
			
			recordDistance = newRecord;
			PlayerPrefs.SetFloat("Record", recordDistance);
		}
	}
	
	/// <summary>
	/// Spends iap.cost gems unless the cost is zero, adds the name to labPurchases, and rewrites
	/// the PurchasedIAP_ keys from purchasedIAPs.
	/// </summary>
	public void SavePurchase(string[] purchasedIAPs, IAP iap)
	{
		if(iap.cost != 0)
			SaveGems(-iap.cost);

		labPurchases.Add(iap.name);

		int i = 0;
		for(i = 0; i < purchasedIAPs.Length; ++i)
		{
			PlayerPrefs.SetString("PurchasedIAP_" + i, purchasedIAPs[i].ToString());
		}
		
		// Example: saving 2 names over 4 stored ones writes indices 0 and 1, then deletes 2 and 3,
		// stopping at the first missing or empty key.
		string ss = PlayerPrefs.GetString("PurchasedIAP_" + i, string.Empty);
		while(ss != string.Empty)
		{
			PlayerPrefs.DeleteKey("PurchasedIAP_" + i);
			++i;
			ss = PlayerPrefs.GetString("PurchasedIAP_" + i, string.Empty);
		}
	}

	public void SaveConsumablePurchase(Consumable consumable)
	{
		SaveGems(-consumable.cost);

		// The amount saved is the consumable's CurrentAmount at the time of the call; this method
		// derives no count of its own.
		if(consumables.ContainsKey(consumable.name))
			consumables[consumable.name] = consumable.CurrentAmount;
		else
			consumables.Add(consumable.name, consumable.CurrentAmount);

		PlayerPrefs.SetInt("Consumable_" + consumable.name, consumable.CurrentAmount);
	}

	public void SaveConsumption(string consumableName)
	{
		// The name must already be in consumables; otherwise the indexer throws
		// KeyNotFoundException.
		consumables[consumableName] -= 1;
		PlayerPrefs.SetInt("Consumable_" + consumableName, consumables[consumableName]);
	}
	
	public void SaveActiveIAPs(string[] actives)
	{
		// Uses the same numbered-key scheme as SavePurchase, under ActiveIAP_. The caller's array
		// itself is kept as activeIAPs.
		activeIAPs = actives;

		int i = 0;
		for(i = 0; i < actives.Length; ++i)
		{
			PlayerPrefs.SetString("ActiveIAP_" + i, actives[i].ToString());
		}
		
		string ss = PlayerPrefs.GetString("ActiveIAP_" + i, string.Empty);
		while(ss != string.Empty)
		{
			PlayerPrefs.DeleteKey("ActiveIAP_" + i);
			++i;
			ss = PlayerPrefs.GetString("ActiveIAP_" + i, string.Empty);
		}
	}
	
	/// <summary>
	/// Keeps the given arrays, writes MissionN and MissionProgressN for each index, then stamps
	/// each pending completion in order. Example: with 5 completed so far and pending [7, 2],
	/// mission 7 gets 6, mission 2 gets 7, and CompletedMissions becomes 7.
	/// </summary>
	public void SaveMissionChanges(int[] activeMissions, float[] newProgress)
	{
		currentMissions = activeMissions;
		currentMissionProgress = newProgress;
		
		for(int i = 0; i < currentMissions.Length; ++i)
		{
			PlayerPrefs.SetInt("Mission" + i, currentMissions[i]);
		}
		
		for(int i = 0; i < currentMissionProgress.Length; ++i)
		{
			PlayerPrefs.SetFloat("MissionProgress" + i, currentMissionProgress[i]);
		}
		
		//Stats
		PlayerPrefs.SetInt("IssuedMissions", numberOfIssuedMissions);

		foreach(var item in newlyCompletedMissions)
		{
			numberOfCompletedMissions ++;
			completedMissions[item] = numberOfCompletedMissions;
			PlayerPrefs.SetInt("MissionCompleted_"+item, numberOfCompletedMissions);
		}
		newlyCompletedMissions.Clear();

		PlayerPrefs.SetInt("CompletedMissions", numberOfCompletedMissions);
	}

	/// <summary>
	/// Copies each achievement's progress into achievementProgress and PlayerPrefs. Achievements
	/// with per-part progress also get one 0/1 key per part, named AchievementIOrthoJ. This relies
	/// on orthogonalProgress already being sized by LoadData.
	/// </summary>
	public void SaveAchievementProgress()
	{
		MissionHandler.Mission[] achievements = MissionHandler.Instance.achievements;
		achievementProgress = new float[achievements.Length];

		for(int i = 0; i < achievements.Length; ++i)
		{
			achievementProgress[i] = achievements[i].CurrentProgress;
			PlayerPrefs.SetFloat("Achievement" + i, achievements[i].CurrentProgress);

			if(achievements[i].hasOrtho)
			{
				orthogonalProgress[i] = new orthogonalContainer(achievements[i].OrthogonalProgress);
				for(int j = 0; j < orthogonalProgress[i].orth.Length; j++)
				{
					PlayerPrefs.SetInt("Achievement" + i + "Ortho" + j, orthogonalProgress[i].orth[j]?1:0);
				}
			}
		}
	}

	public void SaveCompletedMission(int missionIndex)
	{
		// Only queues the index; nothing is stamped or stored until SaveMissionChanges runs.
		newlyCompletedMissions.Add(missionIndex);
	}
	
	public void SaveIssuedMission()
	{
		// Counted in memory only; the count is stored when SaveMissionChanges runs.
		numberOfIssuedMissions ++;
	}
	
	public void SaveNotifications()
	{
		sentNotifications = true;
		PlayerPrefs.SetInt("SentNotifications", 1);
	}
	
	public void SaveGemMultiplier()
	{
		gemMultiplier = 3;
		PlayerPrefs.SetInt("GemMultiplier", 3);
	}
	
	public void SaveDwarfsEarlyAccess()
	{
		dwarfsEarlyAccess = true;
		// LoadData reads this key with the same spelling, so the two must change together.
		PlayerPrefs.SetInt("DwarfsEarlyAcess", 1);
	}
	/// <summary>
	/// Stored as 1 or 0 under the setting name plus " Active". LoadSetting returns def only when
	/// that key is absent.
	/// </summary>
	public void SaveSetting(string setting, bool on)
	{
		PlayerPrefs.SetInt(setting + " Active",on?1:0);
	}
	public bool LoadSetting(string setting, bool def)
	{
		if(!PlayerPrefs.HasKey(setting + " Active"))
		{
			return def;
		}
		return (PlayerPrefs.GetInt(setting + " Active") == 1);
	}

	/// <summary>
	/// Fills every field from PlayerPrefs, defaulting missing keys to 0, except the mission slots
	/// (-1) and DwarfsUnlocked (1). GemsChanged fires right after the gem read, which happens
	/// during Awake.
	/// </summary>
	public void LoadData()
	{
		recordDistance = PlayerPrefs.GetFloat("Record");
		gems = PlayerPrefs.GetInt("Gems");
		
		if(GemsChanged != null)
            GemsChanged();
		
		// Exactly three mission slots are loaded; -1 marks an empty slot.
		currentMissions = new int[] 
		{
			PlayerPrefs.GetInt("Mission" + 0, -1),
			PlayerPrefs.GetInt("Mission" + 1, -1),
			PlayerPrefs.GetInt("Mission" + 2, -1)
		};
		
		currentMissionProgress = new float[]
		{
			PlayerPrefs.GetFloat("MissionProgress" + 0),
			PlayerPrefs.GetFloat("MissionProgress" + 1),
			PlayerPrefs.GetFloat("MissionProgress" + 2)
		};
		
		List<string> actives = new List<string>();
		int indx = 0;
		string s = PlayerPrefs.GetString("ActiveIAP_" + indx, string.Empty);
		while(s != string.Empty)
		{
			actives.Add(s);
			++indx;
			s = PlayerPrefs.GetString("ActiveIAP_" + indx, string.Empty);
		}
		activeIAPs = actives.ToArray();


		actives = new List<string>();
		indx = 0;
		s = PlayerPrefs.GetString("PurchasedIAP_" + indx, string.Empty);
		while(s != string.Empty)
		{
			actives.Add(s);
			++indx;
			s = PlayerPrefs.GetString("PurchasedIAP_" + indx, string.Empty);
		}
		labPurchases = actives;
		
		
		consumables = new Dictionary<string, int>();
		// Only Consumable objects found at this moment get entries, each with its stored count or
		// 0. Two consumables with the same name make Add throw.
		Consumable[] allConsumables =  (Consumable[])FindObjectsOfType(typeof(Consumable));
		foreach(Consumable consumable in allConsumables)
		{
			consumables.Add(consumable.name, PlayerPrefs.GetInt("Consumable_" + consumable.name));

			if(consumables.ContainsKey(consumable.name))
				consumable.CurrentAmount = consumables[consumable.name];
		}

		//Stats
		indx = 0;
		// One completion stamp is read per entry in missionHandler.Missions.
		completedMissions = new int[missionHandler.Missions.Length];
		for(; indx < completedMissions.Length; ++indx)
		{
			completedMissions[indx] = PlayerPrefs.GetInt("MissionCompleted_"+indx);
		}
		numberOfCompletedMissions = PlayerPrefs.GetInt("CompletedMissions");
		numberOfIssuedMissions = PlayerPrefs.GetInt("IssuedMissions");

		cartManager.DwarfsUnlocked = PlayerPrefs.GetInt("DwarfsUnlocked", 1);
		sentNotifications = PlayerPrefs.GetInt("SentNotifications") == 1;
		gemMultiplier = PlayerPrefs.GetInt("GemMultiplier", 0);

		dwarfsEarlyAccess = PlayerPrefs.GetInt("DwarfsEarlyAcess") == 1;

		indx = 0;
		achievementProgress = new float[missionHandler.achievements.Length];
		// An entry is created only for achievements whose part-0 key exists, sized by
		// progressRequired. The rest stay null, and OrthoProgress returns that null.
		orthogonalProgress = new orthogonalContainer[achievementProgress.Length];
		for(; indx < orthogonalProgress.Length; ++indx)
		{
			if(PlayerPrefs.HasKey("Achievement" + indx + "Ortho" + 0))
			{
				orthogonalProgress[indx] = new orthogonalContainer(new bool[(int)missionHandler.achievements[indx].progressRequired]);
			}
		}
		
		indx = 0;
		for(; indx < achievementProgress.Length; ++indx)
		{
			achievementProgress[indx] = PlayerPrefs.GetFloat("Achievement" + indx, 0.0f);
			// Reads parts from index 0 upward until the first missing key.
			for(int j = 0; PlayerPrefs.HasKey("Achievement" + indx + "Ortho" + j); j++)
			{
				if(orthogonalProgress[indx].orth != null)
				{
					orthogonalProgress[indx].orth[j] = PlayerPrefs.GetInt("Achievement" + indx + "Ortho" + j) == 1;
				}
			}
		}
	}
	
	/// <summary>
	/// Clears every PlayerPrefs key and resets the fields to empty. It then notifies in order:
	/// GemsChanged and IAPsDeleted, then MissionHandler and ModuleManager, and onHighScore with 0
	/// last.
	/// </summary>
	public void EraseData()
	{
		recordDistance = 0.0f;
		gems = 0;
		labPurchases = new List<string>();
		
		// DeleteAll also removes keys written outside the Save methods here, such as settings,
		// tutorial and video flags.
		PlayerPrefs.DeleteAll();
		
		if(GemsChanged != null)
            GemsChanged();
		
		if(IAPsDeleted != null)
            IAPsDeleted();
		
		currentMissions = new int[] {-1, -1, -1};
		currentMissionProgress = new float[3];

		completedMissions = new int[missionHandler.Missions.Length];
		numberOfCompletedMissions = 0;
		numberOfIssuedMissions = 0;
		
		if(MissionHandler.Instance)
            MissionHandler.Instance.OnEraseData();
        ModuleManager.Instance.EraseRecentPurchases();
		
		activeIAPs = new string[0];

		consumables = new Dictionary<string, int>();
		sentNotifications = false;
		gemMultiplier = 0;
		dwarfsEarlyAccess = false;
		newlyCompletedMissions.Clear();
		

		
		if(onHighScore != null)
            onHighScore(0.0f);
	}

	public int Gems
	{
		get { return gems; }
	}
	
	public float Record
	{
		get { return recordDistance; }
	}
	
	/// <summary>
	/// True when the name is in labPurchases, which holds the loaded purchases plus any added by
	/// SavePurchase.
	/// </summary>
	public bool IAP(string iapName)
	{
		return labPurchases.Contains(iapName);
	}
	
	/// <summary>
	/// Returns the stored array itself, so changes the caller makes to it change this state.
	/// </summary>
	public int[] CurrentMissions()
	{
		return currentMissions;
	}

	public float[] CurrentMissionProgress()
	{
		return currentMissionProgress;
	}

	public float[] CurrentAchievementProgress()
	{
		return achievementProgress;
	}
	
	orthogonalContainer[] orthogonalProgress;

	/// <summary>
	/// Returns null for an achievement that had no stored part flags at load and has not been saved
	/// with parts since.
	/// </summary>
	public bool[] OrthoProgress(int achievementIndex)
	{
		if(orthogonalProgress[achievementIndex] == null)
		{
			return null;
		}
		return orthogonalProgress[achievementIndex].orth;
	}
	
	public string[] ActiveIAPs()
	{
		return activeIAPs;
	}
	
	public int GetConsumableAmount(string c)
	{
		if(consumables.ContainsKey(c))
		{
			return consumables[c];
		}
		
		return 0;
	}
	
	public bool IsMissionCompleted(int index)
	{
		// A mission counts as completed when its stamp is nonzero.
		return completedMissions[index] > 0;
	}
	
	/// <summary>
	/// Counts completions since this mission's stamp. Example: 10 completed and this mission
	/// stamped 8 with threshold 3 gives diff 2 &lt; 3, so true. A zero stamp returns false.
	/// </summary>
	public bool WasMissionCompletedLately(int threshold, int index)
	{
		int diff = numberOfCompletedMissions-completedMissions[index];
		if(completedMissions[index] == 0)
		{
			return false;
		}
		return diff < threshold;
	}
	
	public int GetNumberOfCompletedMissions()
	{
		return numberOfCompletedMissions;
	}
	public void SaveDwarfsUnlocked()
	{
		// The count is read from CartManager.instance, not from the cartManager field.
		PlayerPrefs.SetInt("DwarfsUnlocked", CartManager.instance.DwarfsUnlocked);
	}

	public void SaveSeeingDwarfIntro(int index)
	{
		PlayerPrefs.SetInt("VideoSeen"+index, 1);
	}

	public bool HasSeenDwarfIntro(int index)
	{
		return PlayerPrefs.GetInt("VideoSeen"+index) == 1;
	}
	
	public int GetNumberOfIssuedMissions()
	{
		return numberOfIssuedMissions;
	}
	
	public bool HasScheduledNotifications()
	{
		return sentNotifications;
	}
	
	public bool GetDwarfsEarlyAccess()
	{
		return dwarfsEarlyAccess;
	}
	
	public int GetGemMultiplier()
	{
		return gemMultiplier;
	}

	public bool HasValue(string name)
	{
		// True for any nonzero int under the name; a missing key counts as false.
		return PlayerPrefs.GetInt(name,0) == 0 ? false : true;
	}

	public void CompleteTutorial(string tutorialName)
	{
		PlayerPrefs.SetInt(tutorialName, 1);

		if(onTutorialComplete != null)
            onTutorialComplete();
	}

	/// <summary>
	/// Sets the five known tutorial keys to 0; RemoveTutorials sets the same five keys to 1.
	/// </summary>
	public void RestoreTutorials()
	{
		PlayerPrefs.SetInt("SpecialTutorialCompleted", 0);
		PlayerPrefs.SetInt("ChestTutorialCompleted", 0);
		PlayerPrefs.SetInt("EnemyTutorialCompleted", 0);
		PlayerPrefs.SetInt("CartPickupTutorialCompleted", 0);
		PlayerPrefs.SetInt("ModuleTutorialCompleted", 0);
	}
	
	public void RemoveTutorials()
	{
		PlayerPrefs.SetInt("SpecialTutorialCompleted", 1);
		PlayerPrefs.SetInt("ChestTutorialCompleted", 1);
		PlayerPrefs.SetInt("EnemyTutorialCompleted", 1);
		PlayerPrefs.SetInt("ModuleTutorialCompleted", 1);
		PlayerPrefs.SetInt("CartPickupTutorialCompleted", 1);
	}

	public bool AnyTutorialsCompleted()
	{
		// Missing keys read as 0, so this is true only if at least one tutorial key was stored as
		// 1.
		return PlayerPrefs.GetInt("SpecialTutorialCompleted") == 1 ||
				PlayerPrefs.GetInt("ChestTutorialCompleted") == 1 ||
				PlayerPrefs.GetInt("EnemyTutorialCompleted") == 1 ||
				PlayerPrefs.GetInt("CartPickupTutorialCompleted") == 1 ||
				PlayerPrefs.GetInt("ModuleTutorialCompleted") == 1;
	}
}
