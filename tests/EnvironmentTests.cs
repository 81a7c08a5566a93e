using System.Linq;
using UnityEngine;
using Xunit;

// The switch from one environment to the next (J16) and the camera offset triggers.
public class EnvironmentTests
{
	// J16: the run starts in the Mines; the transition module's trigger loads the Forest, which becomes
	// current: the modules that follow come from its kit, the rails take its material, the lamps are
	// its art, and the Mines are unloaded. Lamps go back to their pool, so a pool only grows when all
	// its pieces are out. The menu brings the menu art back and unloads the run's environment.
	[Fact]
	public void SwitchBringsTheNextEnvironment()
	{
		PlayerController player = Ride.Start();
		ModuleManager modules = ModuleManager.Instance;
		Assert.Equal("Mines", AssetManager.instance.CurrentEnvironment.name);
		int used = 0;
		Assert.True(Ride.Until(() =>
		{
			used = Mathf.Max(used, Object.FindObjectsOfType<PooledArtObject>().Count(art => art.Art != null));
			return player.GetCurrentModule() == modules.transitionModule;
		}, 4200, Ride.Gaps | Ride.Rocks));
		Assert.Equal(used, Object.FindObjectsOfType<SpriteRenderer>().Count(lamp => lamp.name.StartsWith("Lamp")));
		Assert.True(Ride.Until(() => player.GetPreviousModule().name == "Module_Start_Forest", 900, Ride.Gaps | Ride.Rocks));
		EnvironmentScene forest = AssetManager.instance.CurrentEnvironment;
		Assert.Equal("Forest", forest.name);
		Assert.Same(forest, Object.FindObjectsOfType<EnvironmentScene>().Single());
		Assert.Contains(player.GetCurrentModule().name, modules.CurrentEnvironment.difficultyLevels.SelectMany(level => level.modules).Select(m => m.name));
		foreach (ModuleSpline rail in player.GetCurrentModule().GetComponentsInChildren<ModuleSpline>())
		{
			Assert.Same(forest.splineMaterial, rail.GetComponent<MeshRenderer>().sharedMaterial);
		}
		Assert.True(player.GetPreviousModule().GetComponentInChildren<PooledArtObject>().Art != null);
		Assert.True(Ride.Until(() => GameManager.instance.CurrentState == GameManager.GameState.GameOver, 3000, 0));
		Assert.True(Play.Until(() => AssetManager.instance.MenuEnvironment != null, 600));
		Assert.Null(AssetManager.instance.CurrentEnvironment);
		Assert.Equal("MenuArt", Object.FindObjectsOfType<EnvironmentScene>().Single().name);
	}

	// The environments in the rotation are the ones equipped in the store: with the Forest taken off,
	// the transition leads back into the Mines.
	[Fact]
	public void AnEnvironmentTakenOffInTheStoreIsLeftOut()
	{
		PlayerController player = Ride.Start(() => PlayerPrefs.SetString("ActiveIAP_0", "Mines"));
		Assert.False(InAppPurchaseHandler.Instance.IsIAPActive("Forest"));
		Assert.True(Ride.Until(() => player.GetPreviousModule() == ModuleManager.Instance.transitionModule, 4200, Ride.Gaps | Ride.Rocks));
		Assert.Equal("Module_Start_Mines", player.GetCurrentModule().name);
		Assert.Equal("Mines", ModuleManager.Instance.CurrentEnvironment.name);
		Assert.Equal("Mines", AssetManager.instance.CurrentEnvironment.name);
	}

	// TriggerSetCameraOffset in the start module has the camera look further ahead of the cart (8
	// instead of 4); TriggerResetCameraOffset brings it back to where it started.
	[Fact]
	public void CameraOffsetTriggersMoveTheCameraAndBack()
	{
		PlayerController player = Ride.Start();
		Transform camera = Camera.main.transform;
		Assert.Equal(4, camera.position.x - player.transform.position.x, 1);
		Assert.True(Play.Until(() => camera.position.x - player.transform.position.x > 7.95f, 900));
		Assert.True(Play.Until(() => camera.position.x - player.transform.position.x < 7.9f, 300));
		Host.Step(90);
		Assert.Equal(4, camera.position.x - player.transform.position.x, 1);
	}
}
