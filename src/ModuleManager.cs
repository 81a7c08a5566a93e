/*
 * Supplies the modules that make up the track and rotates between environments. Awake instantiates
 * the transition, game start and tutorial modules and merges the global easy, medium and hard
 * arrays into each environment's difficulty levels. StartGame runs on GameManager.onPreStartGame:
 * it applies purchases, resets the timers, picks the first environment and releases every module.
 * GetModule is then asked for each new module. Once the environment has lasted long enough, it
 * hands out the transition module and then the next environment's start module; otherwise it
 * returns a random free module of the current difficulty. Instances are children named after their
 * prefab and are found by that name, so each prefab has at most one instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ModuleManager : MonoBehaviour
{
	private static ModuleManager instance;

	public EnvironmentModuleKit[] environments;
	private List<Module> unInstantiatedModules;
	private Module[][] globalModules;
	
	public Module[] globalEasy;
	public Module[] globalMedium;
	public Module[] globalHard;
	
	/// <summary>
	/// Static so Module.id can read it; GetModule recomputes it from the time since StartGame.
	/// </summary>
	public static int CurrentDifficulty;

	public int startEnvironmentIndex;	
	[SerializeField]
	private Module gameStartModule;

	public Module tutorialModule;
	
	//A transition module that encapsulates the change of environment
	public Module transitionModule;

	//The difficutly of the game increases every set time interval
	[SerializeField]
	private float difficultyTimeIntervals = 30f;
	
	private EnvironmentModuleKit currentEnvironment;
	private int currentEnvironmentIndex = -1;
	public int nextEnvironmentIndex { get; set; }
	
	//Used to time the difficulty increase
	private float startTime;
	//The time the environment was last changed
	private float timeLastSwitched;
	
	/// <summary>
	/// Environment indexes queued by RegisterNewEnvironmentPurchase; RandomEnvironment pops them
	/// newest first, before it picks at random.
	/// </summary>
	private Stack<int> recentPurchases;
	
	//Set once the transition module has been handed out, so the next start module follows it
	private bool endModuleSpawned;

	public static ModuleManager Instance
	{
		get
		{
			return instance;
		}
	}

	public EnvironmentModuleKit CurrentEnvironment
	{
		get { return currentEnvironment; }
	}

	public int CurrentEnvironmentIndex
	{
		get { return this.currentEnvironmentIndex; }
		set { this.currentEnvironmentIndex = value; }
	}

	/// <summary>
	/// Queues the first environment whose name matches; an unknown name changes nothing.
	/// </summary>
	public void RegisterNewEnvironmentPurchase(string envName)
	{
		for (int i = 0; i < environments.Length; i++)
		{
			if (environments[i].name == envName)
			{
				recentPurchases.Push(i);
				break;
			}
		}
	}

	public void RegisterSwitchTime()
	{
		timeLastSwitched = Time.time;
	}
	
	private void Awake()
	{
		this.recentPurchases = new Stack<int>();

		instance = this;
		transitionModule = CreateModuleInstance(transitionModule);
		gameStartModule = CreateModuleInstance(gameStartModule);
		tutorialModule = CreateModuleInstance(tutorialModule);

		unInstantiatedModules = new List<Module>();
		unInstantiatedModules.AddRange(globalEasy);
		unInstantiatedModules.AddRange(globalMedium);
		unInstantiatedModules.AddRange(globalHard);

		foreach (EnvironmentModuleKit mod in this.environments)
		{
			unInstantiatedModules.Add(mod.startModule);
		}
		
		this.transitionModule.IsTransitionModule = true;

		globalModules = new Module[3][];
		globalModules[0] = globalEasy;
		globalModules[1] = globalMedium;
		globalModules[2] = globalHard;

		foreach (EnvironmentModuleKit environmentModuleKit in environments)
		{
			List<Module> allModulesInKit = new List<Module>();

			// Level i of each kit is merged with global array i (0 easy, 1 medium, 2 hard), and
			// the merged array replaces the kit's own module list.
			for (int i = 0; i < environmentModuleKit.difficultyLevels.Length; i++)
			{
				List<Module> combinedModules = new List<Module>();
				combinedModules.AddRange(environmentModuleKit.difficultyLevels[i].modules);
				combinedModules.AddRange(globalModules[i]);
				environmentModuleKit.difficultyLevels[i].modules = combinedModules.ToArray();

				if (combinedModules.Count < 6)
				{
					Debug.LogError("Too few models in this difficulty, things will flip OUT");
				}
				allModulesInKit.AddRange(combinedModules.ToArray());
			}

			// allModules holds every merged module plus the kit's start module and the shared
			// transition module; GetModules filters it down to placed ones.
			allModulesInKit.Add(environmentModuleKit.startModule);
			allModulesInKit.Add(this.transitionModule);
			environmentModuleKit.allModules = allModulesInKit.ToArray();
		}
		
		GameManager.onPreStartGame += StartGame;
	}
	
	private void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
		GameManager.onPreStartGame -= StartGame;
	}
	
	public void StartGame()
	{
		//Set all environments active/disabled according to what the player has bought
		foreach (EnvironmentModuleKit environment in this.environments)
		{
			IAP envIAP = InAppPurchaseHandler.Instance.GetIAP(environment.name);

			if (envIAP != null)
			{
				// Environments without a matching IAP keep their current isActive value.
				environment.isActive = envIAP.Active;
			}
		}

		this.nextEnvironmentIndex = this.startEnvironmentIndex;

		AssetManager.instance.UnloadOldEnvironment();
		
		this.startTime = Time.time;
		this.timeLastSwitched = Time.time;
		// Moves to startEnvironmentIndex unless it is already current, then chooses the following
		// environment.
		this.ChangeEnvironment();
		this.endModuleSpawned = false;
		
		Module[] allModules = GetComponentsInChildren<Module>();

		foreach (Module module in allModules)
		{
			module.ReleaseModule();
		}
	}

	public int RandomEnvironment
	{
		get
		{
			if (this.recentPurchases.Count != 0)
			{
				// Setting the switch time to -50 makes the elapsed time at least 50 s, so with the
				// default 30 s interval the next GetModule call begins a switch.
				if (this.currentEnvironmentIndex == this.startEnvironmentIndex)
				{
					timeLastSwitched = -50;
				}
				
				return recentPurchases.Pop();
			}
			
			List<int> legalIndexes = new List<int>();
			
			for (int i = 0; i < this.environments.Length; i++)
			{
				if (i != currentEnvironmentIndex && environments[i].isActive && !environments[i].hidden)
				{
					legalIndexes.Add(i);
				}
			}
			
			// With no other active, visible environment, the current one is kept.
			if(legalIndexes.Count == 0)
			{
				return this.currentEnvironmentIndex;
			}

			return legalIndexes.RandomItem();
		}
	}
	
	public Module GetModule()
	{
		// A switch starts after environmentTimeInterval seconds in this environment, or after only
		// 5 s while the player is flying. It does not start if the player's previous module is
		// already the transition module.
		if (Time.time - timeLastSwitched >= currentEnvironment.environmentTimeInterval || (PlayerController.Instance.IsFlying && Time.time - timeLastSwitched >= 5f))
		{
			if (PlayerController.Instance.GetPreviousModule() != transitionModule)
			{
				if (transitionModule == null)
				{
					this.timeLastSwitched = Time.time;
				}
				
				// Calls alternate while the switch condition holds. The first returns the
				// transition module and sets endModuleSpawned; the next returns the next
				// environment's start module instance and clears the flag. timeLastSwitched is
				// reset here only when there is no transition module.
				if (endModuleSpawned)
				{
					this.endModuleSpawned = false;
					this.environments[nextEnvironmentIndex].startModule = this.CreateModuleInstance(this.environments[nextEnvironmentIndex].startModule);
					return environments[nextEnvironmentIndex].startModule;
				}
				else
				{
					endModuleSpawned = true;
					return this.transitionModule;
				}
			}
		}

		// Difficulty rises one level per difficultyTimeIntervals since StartGame, clamped to the
		// kit's levels: 75 s with a 30 s interval gives floor(2.5) = 2, and 100 s gives 3, clamped
		// to 2 for a kit with three levels.
		ModuleManager.CurrentDifficulty = Mathf.Clamp(Mathf.FloorToInt((Time.time - startTime) / difficultyTimeIntervals), 0, currentEnvironment.difficultyLevels.Length - 1);
		
		List<Module> availableModules = new List<Module>();
		foreach (Module module in currentEnvironment.difficultyLevels[ModuleManager.CurrentDifficulty].modules)
		{
			Module instance = GetModuleInstance(module);
			// A module is available if it has no instance yet or its instance is not on the track,
			// so a module still placed is not handed out again.
			if (instance == null || !instance.IsActive())
			{
				availableModules.Add(module);
			}
		}
		
		int random = Random.Range(0, availableModules.Count);
		// The chosen prefab is swapped for its instance, which is created on first use.
		availableModules[random] = CreateModuleInstance(availableModules[random]);
		return availableModules[random];
	}
	
	public Module GetStartModule()
	{
		return gameStartModule;
	}
	
	public void ChangeEnvironment()
	{
		if (this.currentEnvironmentIndex != this.nextEnvironmentIndex)
		{
			AssetManager.instance.SwitchEnvironments();
			this.currentEnvironment = this.environments[this.nextEnvironmentIndex];
			this.currentEnvironmentIndex = this.nextEnvironmentIndex;
		}
		else
		{
			print("vafan! current är " + this.currentEnvironmentIndex + " och next är " + this.nextEnvironmentIndex);
		}

		this.nextEnvironmentIndex = RandomEnvironment;		
	}

	public void ReleaseAllModules()
	{
		// Only instances of the global easy, medium and hard modules are released;
		// environment-only, start and transition modules keep their state.
		foreach (Module[] difficulty in this.globalModules)
		{
			foreach (Module module in difficulty)
			{
				// The arrays hold the prefabs; their instances are the ones on the track.
				Module instance = GetModuleInstance(module);
				if (instance != null)
				{
					instance.ReleaseModule();
				}
			}
		}
	}

	public void EraseRecentPurchases()
	{
		recentPurchases = new Stack<int>();
	}
	
	public bool SneakyPreload()
	{
		return false;
	}
	
	/// <summary>
	/// Returns the existing child with the prefab's name if there is one. A new instance is renamed
	/// to the prefab name, because Unity appends (Clone) and later lookups by name would miss it.
	/// Setup then runs and the instance is parked at Constants.AWAY.
	/// </summary>
	private Module CreateModuleInstance(Module prefab)
	{
		var objectTransform = transform.Find(prefab.name);
		
		if (objectTransform == null)
		{
			objectTransform = ((GameObject) Instantiate(prefab.gameObject)).transform;
			objectTransform.name = prefab.name;
			objectTransform.parent = transform;
			objectTransform.GetComponent<Module>().Setup();
			objectTransform.transform.localPosition = Constants.AWAY;
		}
			
		return objectTransform.GetComponent<Module>();
	}

	private Module GetModuleInstance(Module prefab)
	{
		var objectTransform = transform.Find(prefab.name);
		
		if (objectTransform)
		{
			return objectTransform.GetComponent<Module>();
		}
		
		return null;
	}
	
	public Coroutine MassInstantiateModules(float timeAllowed)
	{
		return StartCoroutine(MassInstantiateRoutine(timeAllowed));
	}
	
	private IEnumerator MassInstantiateRoutine(float timeAllowed)
	{
		if (timeAllowed <= 0)
		{
			yield break;
		}
		
		// Instantiates at most one queued module per frame, taking Time.deltaTime from the budget
		// each frame, until the budget is spent or the queue is empty. Once AllModulesInstantiated
		// is set, later calls do nothing.
		while (timeAllowed > 0 && !AllModulesInstantiated)
		{
			timeAllowed -= Time.deltaTime;

			if (unInstantiatedModules.Count == 0)
			{
				AllModulesInstantiated = true;
			}
			else
			{
				CreateModuleInstance(unInstantiatedModules[0]);
				unInstantiatedModules.RemoveAt(0);
			}
			
			yield return 0;
		}
	}
	
	public bool AllModulesInstantiated { get; set; }
	
	[Serializable]
	public class EnvironmentModuleKit
	{
		//Identifier between IAP and Module manager
		public string name;

		private bool active = true;
		public bool isActive
		{
			get { return active; }
			set { active = value; }
		}
		
		//Modules organized by difficulty
		public DifficultyLevel[] difficultyLevels;
		
		public Module startModule;

		public bool hidden;
		internal Module[] allModules;

		public float environmentTimeInterval = 30;
		
		public Module[] GetModules()
		{
			List<Module> activeModules = new List<Module>();

			foreach (Module mod in this.allModules)
			{
				if (mod.IsActive())
				{
					activeModules.Add(mod);
				}
			}

			return activeModules.ToArray();
		}
	}

	[Serializable]
	public class DifficultyLevel
	{
		public string name;
		public Module[] modules;
	}
}
