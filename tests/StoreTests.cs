using System.Collections.Generic;
using Fabric;
using UnityEngine;
using Xunit;

// The store and the saved state: items bought with gems and equipped (J21), real-money packs and
// bundles through the billing stand-in (J22), and what comes back after a restart (J23).
public class StoreTests
{
	// The menu of the game scene, on a save holding these gems and these items bought earlier.
	static void Menu(int gems, params string[] purchased)
	{
		Play.Reset();
		PlayerPrefs.SetInt("Gems", gems);
		for (int i = 0; i < purchased.Length; i++)
		{
			PlayerPrefs.SetString("PurchasedIAP_" + i, purchased[i]);
		}
		Play.Load(1);
		Host.Step(30);
		InMenu();
	}

	static void InMenu()
	{
		Assert.True(Play.Until(() => GameObject.Find("LabButton") != null && Ready(), 300));
	}

	// A tap, then frames until the GUI takes input again or a dialog waits for an answer.
	static void Press(string name)
	{
		Program.Command("press " + name);
		Host.Step(30);
		Assert.True(Play.Until(Ready, 600));
	}

	static bool Ready()
	{
		return !GUIManager.instance.isFrozen || GUIManager.instance.dialogWindow.alpha == 1;
	}

	static void Store(string tab)
	{
		Press("LabButton");
		Press(tab);
	}

	static IAPButton Item(string name)
	{
		return GameObject.Find(name + " button").GetComponent<IAPButton>();
	}

	static bool Equipped(string item)
	{
		return Item(item).equippedSprite.activeSelf;
	}

	// A real-money item pressed, and the age gate passed with a birth date twenty years back.
	static void BuyWithMoney(string item)
	{
		Program.Command("press " + item + " button");
		PassAgeGate();
	}

	static void PassAgeGate()
	{
		Assert.True(Play.Until(() => GameObject.Find("AgeGatePanel") != null, 60));
		Program.Command("drag Year 0 900");
		Program.Command("drag Month 0 45");
		Program.Command("drag Day 0 45");
		Program.Command("press AgeGateOk");
		Assert.True(Play.Until(() => GUIManager.instance.showingDialog || !GUIManager.instance.isFrozen, 120));
		Host.Step(10);
	}

	// A run, tapped past the jump tutorial, to its end and back in the menu.
	static void RunToTheEnd()
	{
		Play.Run();
		Assert.True(Play.Until(() => GameObject.Find("TutorialPanel") != null, 1200));
		Program.Command("tap right");
		Assert.True(Play.Until(() => GameManager.instance.CurrentState == GameManager.GameState.Menu && !GUIManager.instance.isFrozen, 3000));
	}

	// J21: a cart look bought with gems: its cost is taken with the spend sound, it is owned and worn in
	// place of the first look, on the store's cart and on the cart of the next run.
	[Fact]
	public void CartLookBoughtWithGemsIsWornInTheStoreAndTheRun()
	{
		Menu(1600);
		Store("CartsButton");
		Press("Bashful Cart 2 button");
		Assert.Equal("Do you really want to purchase this?", Play.Text("DialogText"));
		Press("DialogYes");
		Assert.Equal(100, SaveManager.instance.Gems);
		Assert.Contains("SFX/UI/GemsSpent", EventManager.Instance.Posted);
		Assert.True(Item("Bashful Cart 2").alreadyGotLabel.activeSelf && Equipped("Bashful Cart 2"));
		Assert.False(Equipped("Bashful Cart 1"));
		Assert.True(Item("Bashful Cart 2").transform.Find("CartBashful(Clone)/Body/Dwarf").gameObject.activeSelf);
		Assert.False(Item("Bashful Cart 1").transform.Find("CartBashful(Clone)/Body/Dwarf").gameObject.activeSelf);
		Press("DocTabButton");
		Assert.Null(GameObject.Find("Bashful Cart 2 button"));
		Assert.NotNull(GameObject.Find("Doc Cart 2 button"));
		Press("BackButton");
		Play.Run();
		// The run's cart found its look: it counts for "Ride every cart look" as Bashful's second (15 + 1).
		Assert.True(MissionHandler.Instance.achievements[13].OrthogonalProgress[16]);
		Assert.False(MissionHandler.Instance.achievements[13].OrthogonalProgress[15]);
	}

	// Equipping a second gadget drops the first (at most one); the last gadget can be taken off, the
	// last cart look of a dwarf cannot (at least one).
	[Fact]
	public void EquippingKeepsEachCategoryWithinItsLimits()
	{
		Menu(0, "Brakes", "Plow");
		Store("ItemsButton");
		Press("Brakes button");
		Assert.True(Equipped("Brakes"));
		Press("Plow button");
		Assert.True(Equipped("Plow"));
		Assert.False(Equipped("Brakes"));
		Press("Plow button");
		Assert.False(Equipped("Plow"));
		Assert.Null(InAppPurchaseHandler.Instance.ActiveGadget());
		Press("BackButton");
		Press("LabButton");
		Press("CartsButton");
		Press("Bashful Cart 1 button");
		Assert.True(Equipped("Bashful Cart 1"));
	}

	// An item costing exactly the gems total is bought; one gem short, the shop's error shows and
	// nothing changes.
	[Theory]
	[InlineData(500, true)]
	[InlineData(499, false)]
	public void BuyingNeedsTheWholeCost(int gems, bool bought)
	{
		Menu(gems);
		Store("ItemsButton");
		Press("Brakes button");
		if (bought)
		{
			Press("DialogYes");
		}
		else
		{
			Assert.Equal("Not enough gems!", Play.Text("DialogText"));
			Press("DialogOk");
		}
		Assert.Equal(bought, InAppPurchaseHandler.Instance.IsIAPPurchased("Brakes"));
		Assert.Equal(bought ? 0 : 499, SaveManager.instance.Gems);
		Assert.Equal(bought ? 0 : 499, PlayerPrefs.GetInt("Gems"));
	}

	// Power-ups are bought without asking, counted up to three, then refused.
	[Fact]
	public void ConsumablesCountUpToTheirMax()
	{
		Menu(1000);
		Store("ItemsButton");
		for (int i = 0; i < 4; i++)
		{
			Press("Double Gems button");
		}
		Assert.Equal("There's no room for more of those!", Play.Text("DialogText"));
		Assert.Equal("3/3", Item("Double Gems").amountLabel.text);
		Assert.Equal(700, SaveManager.instance.Gems);
		Assert.Equal(3, PlayerPrefs.GetInt("Consumable_Double Gems"));
	}

	// J22: a gem pack has no price from the store; past the age gate the unpaid purchase fails with the
	// store's message and grants nothing. Once the store says paid, the pack's gems are added and saved.
	[Fact]
	public void GemPackFailsUnpaidAndPaysWhenPaid()
	{
		Menu(10);
		Store("PackagesButton");
		Assert.Equal("UNAVAILABLE", Play.Text("Gem Pack Small button/PriceTag/Price"));
		BuyWithMoney("Gem Pack Small");
		Assert.Equal("Purchase failed: no payment was made.", Play.Text("DialogText"));
		Press("DialogOk");
		Assert.Equal(10, SaveManager.instance.Gems);
		GoogleIAB.SucceedNextPurchase("gems_small");
		BuyWithMoney("Gem Pack Small");
		Assert.True(SaveManager.instance.Gems == 1010 && PlayerPrefs.GetInt("Gems") == 1010);
	}

	// Where the device reports billing unsupported, the store says so and asks for no purchase.
	[Fact]
	public void NoPurchaseWhereBillingIsUnsupported()
	{
		Menu(10);
		Store("PackagesButton");
		// The flag is static: the next start must find billing supported, as every other test does.
		InAppPurchaseHandler.iapSupported = false;
		try
		{
			BuyWithMoney("Gem Pack Small");
			Assert.StartsWith("In App Billing is not supported.", Play.Text("DialogText"));
			Press("DialogOk");
			Host.Step(30);
			Assert.False(GUIManager.instance.showingDialog || GUIManager.instance.isFrozen);
		}
		finally
		{
			InAppPurchaseHandler.iapSupported = true;
		}
	}

	// An item only sold in a package leads to the packages; the paid package grants its gems and its
	// contents, equipped, and saves them.
	[Fact]
	public void PaidBundleGrantsAndEquipsItsContents()
	{
		Menu(0);
		Store("ItemsButton");
		Press("7D Cart button");
		Assert.Equal("StorePackagesTab", GUIManager.instance.CurrentTab);
		GoogleIAB.SucceedNextPurchase("candy_package");
		BuyWithMoney("Candy Package");
		Assert.Equal(5000, SaveManager.instance.Gems);
		foreach (string item in new string[] { "Candy Package", "7D Cart", "Doc Cart 3" })
		{
			Assert.True(InAppPurchaseHandler.Instance.IsIAPPurchased(item));
			Assert.Contains(item, Saved("PurchasedIAP_"));
		}
		Assert.True(InAppPurchaseHandler.Instance.IsIAPActive("Doc Cart 3"));
		Assert.Contains("Doc Cart 3", Saved("ActiveIAP_"));
		Assert.DoesNotContain("Doc Cart 1", Saved("ActiveIAP_"));
	}

	// A save from before version 1.2 holding the package gets its contents and 5000 gems, once.
	[Fact]
	public void EarlyBuyerOfThePackageGetsGemsOnce()
	{
		Menu(0, "Candy Package");
		Assert.True(Play.Until(() => GUIManager.instance.showingDialog, 10));
		Assert.EndsWith("so early, here are 5000 gems for you. Enjoy!", Play.Text("DialogText"));
		Assert.Equal(5000, SaveManager.instance.Gems);
		Assert.True(InAppPurchaseHandler.Instance.IsIAPActive("7D Cart"));
		Play.Restart();
		InMenu();
		Assert.Equal(5000, SaveManager.instance.Gems);
		Assert.False(GUIManager.instance.showingDialog);
	}

	// A shortcut scrolls the item list to its category (and leaves it to drag); the shop banner after a
	// run opens the packages.
	[Fact]
	public void ShortcutAndShopBannerReachTheirItemAndTab()
	{
		Menu(0);
		Store("ItemsButton");
		Press("CompanionsShortcut");
		Assert.True(Play.Until(() => Play.Text("ItemName") == "Friend Box", 60));
		Assert.True(Play.Until(() => GameObject.Find("ItemSelector").GetComponent<Collider>().enabled, 30));
		Press("BackButton");
		Assert.Null(GameObject.Find("StoreItemsTab"));
		RunToTheEnd();
		Assert.True(Play.Until(() => GameObject.Find("GoToIAPButton") != null, 600));
		Program.Command("press GoToIAPButton");
		Host.Step(120);
		Assert.Equal("LabPanel", GUIManager.instance.CurrentPanel);
		Assert.Equal("StorePackagesTab", GUIManager.instance.CurrentTab);
	}

	// Taking off an item shortens the saved list of equipped items and leaves no key past its end.
	[Fact]
	public void ShorterEquippedListLeavesNoStaleKeys()
	{
		Menu(0, "Brakes");
		Store("ItemsButton");
		Press("Brakes button");
		int count = Saved("ActiveIAP_").Count;
		Press("Brakes button");
		Assert.Equal(count - 1, Saved("ActiveIAP_").Count);
		Assert.False(PlayerPrefs.HasKey("ActiveIAP_" + (count - 1)));
	}

	// J23: gems, record, items, power-ups, missions, achievements, settings and tutorial flags after a
	// run, purchases and a setting are the same after a restart; erasing the data leaves a fresh start.
	[Fact]
	public void StateComesBackAfterARestartUntilErased()
	{
		Menu(0);
		string fresh = State();
		Menu(1000);
		RunToTheEnd();
		Store("ItemsButton");
		Press("Brakes button");
		Press("DialogYes");
		Press("Double Gems button");
		Press("BackButton");
		Press("SettingsButton");
		Press("MusicToggle");
		string played = State();
		Assert.Contains("Brakes True True", played);
		Assert.Contains("Double Gems 1", played);
		Assert.Contains("music muted True", played);
		Assert.Contains("tutorials True", played);
		Play.Restart();
		InMenu();
		Assert.Equal(played, State());
		Press("SettingsButton");
		Program.Command("press EraseDataButton");
		PassAgeGate();
		Press("DialogYes");
		Play.Restart();
		InMenu();
		Assert.Equal(fresh, State());
	}


	// What the player has: gems, record, each item (owned, equipped, count), missions and their
	// progress, achievements, the music setting and whether a tutorial was done.
	static string State()
	{
		SaveManager save = SaveManager.instance;
		List<string> state = new List<string> { "gems " + save.Gems, "record " + save.Record };
		foreach (IAP iap in InAppPurchaseHandler.Instance.allIAPs)
		{
			state.Add(iap.name + (iap is Consumable ? " " + ((Consumable)iap).CurrentAmount : " " + iap.Purchased + " " + iap.Active));
		}
		state.Add("missions " + string.Join(",", save.CurrentMissions()) + " " + string.Join(",", save.CurrentMissionProgress()));
		state.Add("achievements " + string.Join(",", save.CurrentAchievementProgress()));
		state.Add("music muted " + GameObject.Find("Audio/Music").GetComponent<GroupComponent>().Mute);
		state.Add("tutorials " + save.AnyTutorialsCompleted());
		return string.Join("\n", state);
	}

	static List<string> Saved(string key)
	{
		List<string> list = new List<string>();
		for (int i = 0; PlayerPrefs.HasKey(key + i); i++)
		{
			list.Add(PlayerPrefs.GetString(key + i));
		}
		return list;
	}
}
