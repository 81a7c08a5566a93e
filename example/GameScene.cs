using Fabric;
using UnityEngine;

// The game scene (build index 1) as Unity's scene file holds it, built in code: the managers, the
// audio hierarchy, the store, the missions, the world and the GUI, made in the order their Awakes
// need (every Awake runs after Build returns, in the order the objects were made), then joined by
// the references the inspector holds.
public static class GameScene
{
	public static readonly string[] Dwarfs = { "Bashful", "Doc", "Dopey", "Grumpy", "Happy", "Sleepy", "Sneezy" };

	// The scene, the GameManager prefab GameManager.instance loads, and what the world registers.
	public static void Register()
	{
		Host.RegisterScene(1, "Game", Build);
		GameObject prefab = Make.Object("GameManager", null);
		prefab.SetActive(false);
		GameManager gameManager = prefab.AddComponent<GameManager>();
		gameManager.doublerDistance = 1000;
		gameManager.triplerDistance = 2000;
		Host.RegisterResource("GameManager", prefab);
		World.Register();
	}

	public static void Build()
	{
		SaveManager save = Make.Add<SaveManager>("SaveManager", null);
		Transform audio = Audio();
		Make.Add<ParticleSystem>("SnowSystemMenu", null).gameObject.AddComponent<MenuSnowParticleSystem>();
		Make.Add<GIEmailCapture>("GIEmailCapture", null);
		Store.Build(Gui.Lab());
		MissionHandler missions = Make.Add<MissionHandler>("MissionHandler", null);
		Missions.Fill(missions);
		World.Build();
		Gui.Build(audio, missions);
		save.missionHandler = missions;
		save.cartManager = World.cartManager;
		World.cartManager.dwarfSelector = Gui.dwarfSelector;
	}

	// The audio hierarchy: the groups the settings mute (the music with its source, turned down during
	// a run), and under "VO/GamePlayDialog" a group with its line player for each dwarf.
	static Transform Audio()
	{
		Transform audio = Make.Add<FabricManager>("Audio", null).transform;
		foreach (string group in new string[] { "Music", "SFX", "VO" })
		{
			Make.Add<GroupComponent>(group, audio);
		}
		GameObject music = audio.Find("Music").gameObject;
		music.AddComponent<AudioSource>();
		TempMusicHandler volume = music.AddComponent<TempMusicHandler>();
		volume.menuVolume = 1;
		volume.gameVolume = 0.5f;
		Transform dialog = Make.Add<GroupComponent>("GamePlayDialog", audio.Find("VO")).transform;
		foreach (string dwarf in Dwarfs)
		{
			Make.Add<RandomComponent>("Lines", Make.Add<GroupComponent>(dwarf, dialog).transform).eventName = "Dialog/" + dwarf;
		}
		return audio;
	}
}
