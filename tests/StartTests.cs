using Fabric;
using UnityEngine;
using Xunit;

// The start: the splash, the menu and the start of a run, as the program plays them.
public class StartTests
{
	// J1: the splash fetches the expansion file, stretches its bar and opens the game scene when full.
	[Fact]
	public void SplashOpensTheGameSceneWhenTheBarIsFull()
	{
		Play.Reset();
		Play.Load(0);
		Host.Step();
		Transform juice = GameObject.Find("Juice").transform;
		Assert.True(GameObject.Find("SplashAudio").GetComponent<AudioSource>().isPlaying);
		Assert.True(Play.Until(() => GUIManager.instance != null, 600));
		Assert.Equal(1f, juice.localScale.x);
		Assert.NotNull(GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath()));
	}

	// J2: the menu panel comes in with the saved gems total and record, and the menu music.
	[Fact]
	public void MenuShowsGemsAndRecord()
	{
		Play.Reset();
		PlayerPrefs.SetInt("Gems", 120);
		PlayerPrefs.SetFloat("Record", 345.6f);
		Play.Load(1);
		Host.Step(30);
		Assert.True(GameObject.Find("MenuPanel").activeInHierarchy);
		Assert.Null(GameObject.Find("IngamePanel"));
		Assert.Equal("120", Play.Text("TotalGems"));
		Assert.Equal("345", Play.Text("Record"));
		Assert.True(EventManager.Instance.IsPlaying("Music/MainMenu"));
	}

	// J4: the start button (or Space), then the missions screen's Next (or Return), or the quick play
	// button alone, starts a run whose distance grows on the HUD.
	[Theory]
	[InlineData("press StartGameButton", "press MissionsDoneButton")]
	[InlineData("key Space", "key Return")]
	[InlineData("press PlayGameButton", null)]
	public void StartButtonOrSpaceStartsARun(string start, string next)
	{
		Play.Reset();
		Play.Load(1);
		Host.Step(30);
		Program.Command(start);
		if (next != null)
		{
			Assert.True(Play.Until(() => GameObject.Find("MissionPanel") != null && !GUIManager.instance.isFrozen, 300));
			Program.Command(next);
		}
		Assert.True(Play.Until(() => GameManager.instance.Playing, 600));
		Assert.Equal("IngamePanel", GUIManager.instance.CurrentPanel);
		Assert.True(EventManager.Instance.IsPlaying("Music/Game"));
		Host.Step(60);
		int distance = Play.Number("IngamePanel/Distance");
		Host.Step(60);
		Assert.True(Play.Number("IngamePanel/Distance") > distance);
	}
}
