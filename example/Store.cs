using UnityEngine;

// The store as the scene file holds it: the catalogue under InAppPurchaseHandler (categories with their
// items, named as the scripts look them up) and the store lists inside the LabPanel.
public static class Store
{
	static int itemIndex;

	public static InAppPurchaseHandler Build(Transform labPanel)
	{
		InAppPurchaseHandler handler = Make.Add<InAppPurchaseHandler>("InAppPurchaseHandler", null);
		GameObject root = handler.gameObject;
		itemIndex = 0;

		// Gadgets the cart carries (PlayerController.StartGame, CartBase.SetCartArt): one at a time.
		IAPCategory gadget = Category(root, "Gadget", "Gadgets", 0, 1);
		Item<IAP>(gadget, "Parachute", 500);
		Item<IAP>(gadget, "Brakes", 500);
		Item<IAP>(gadget, "Double Jump", 750);
		Item<IAP>(gadget, "Landing Boost", 750);
		Item<IAP>(gadget, "Steam Engine", 1000);
		Item<IAP>(gadget, "Jumping Jello", 1000);
		Item<IAP>(gadget, "Spike Wheels", 1250);
		Item<IAP>(gadget, "Jewel Stick", 1250);
		Item<IAP>(gadget, "Speed Demon", 1500);
		Item<IAP>(gadget, "Magic Lens", 1500);
		Item<IAP>(gadget, "Magic Jewel", 2000);
		Item<IAP>(gadget, "Plow", 2000);

		// Extra carts from the start of a run (PlayerController.StartGame): one at a time.
		IAPCategory companion = Category(root, "Companion", "Companions", 0, 1);
		Item<IAP>(companion, "Friend Box", 2500);
		IAP train = Item<IAP>(companion, "7D Cart", 10000);

		// Bought for gems, chosen for one run (ConsumableButton) or spent at death ("Extra Life").
		IAPCategory powerUp = Category(root, "PowerUp", "Power-ups", 0, 5);
		Item<Consumable>(powerUp, "Double Gems", 100);
		Item<Consumable>(powerUp, "Chest Opener", 100);
		Item<Consumable>(powerUp, "Gloom Repellant", 150);
		Item<Consumable>(powerUp, "Head Start", 200);
		Item<Consumable>(powerUp, "Extra Life", 250);

		// Named like ModuleManager's environment kits; every equipped one is in the rotation.
		IAPCategory environment = Category(root, "Environment", "Worlds", 1, World.environments.Length);
		foreach (string world in World.environments)
		{
			Item<IAP>(environment, world, 0).alwaysGet = true;
		}

		// Each cart's looks (CartBase.cartIapNames): look 1 free, look 3 only in the Candy Package.
		IAPCategory[] looks = new IAPCategory[World.carts.Length];
		IAP[] candy = new IAP[World.carts.Length + 1];
		for (int i = 0; i < World.carts.Length; i++)
		{
			string dwarf = World.carts[i].niceName;
			looks[i] = Category(root, dwarf + " Carts", dwarf, 1, 1);
			Item<IAP>(looks[i], dwarf + " Cart 1", 0).alwaysGet = true;
			Item<IAP>(looks[i], dwarf + " Cart 2", 1500);
			candy[i] = Item<IAP>(looks[i], dwarf + " Cart 3", 3000);
		}
		candy[World.carts.Length] = train;

		// Real money, through the billing plugin.
		IAPCategory gems = Category(root, "Gems", "Gems", 0, 1);
		Gems(gems, "Gem Pack Small", "gems_small", 1000, false);
		Gems(gems, "Gem Pack Large", "gems_large", 5000, true);
		IAPCategory bundle = Category(root, "Bundle", "Packages", 0, 1);
		// The package brings 5000 gems: SavePurchase takes its cost, so the cost is -5000 (the early-buyer gift
		// of InAppPurchaseHandler.Start promises the same).
		IAPBundle candyPackage = Item<IAPBundle>(bundle, "Candy Package", -5000);
		candyPackage.idAndroid = "candy_package";
		candyPackage.contents = candy;

		BuildGui(labPanel, new IAPCategory[] { gadget, companion, powerUp, environment }, looks, new IAPCategory[] { gems, bundle });
		return handler;
	}

	static void BuildGui(Transform labPanel, IAPCategory[] items, IAPCategory[] looks, IAPCategory[] packages)
	{
		GameObject button = ButtonPrefab("IAPButton", false);
		GameObject cartButton = ButtonPrefab("CartIAPButton", true);
		GameObject divider = Make.Object("Divider", null);
		divider.SetActive(false);
		Make.Add<UILabel>("Label", divider.transform);
		Host.MakePrefab(divider);

		Transform itemsTab = Tab(labPanel, "Items");
		IAPSelector itemSelector = Selector<IAPSelector>(itemsTab, "ItemSelector", button, divider, items);
		itemSelector.nameLabel = Make.Add<UILabel>("ItemName", itemsTab);
		Transform packagesTab = Tab(labPanel, "Packages");
		IAPSelector packageSelector = Selector<IAPPackagesScrollView>(packagesTab, "PackagesScrollView", button, divider, packages);
		packageSelector.nameLabel = Make.Add<UILabel>("PackageName", packagesTab);
		// Items that only come in a package send the player to the packages tab.
		button.GetComponent<IAPButton>().packagesButton = cartButton.GetComponent<IAPButton>().packagesButton = labPanel.Find("PackagesButton").GetComponent<TabButton>();

		// A shortcut a category, scrolling the list to its first item (past the divider), grown while it is there.
		int first = 1;
		foreach (IAPCategory category in items)
		{
			TweenScale grow = Make.Add<TweenScale>("ShortcutScale", itemsTab);
			grow.enabled = false;
			grow.to = Vector3.one * 1.2f;
			StoreShortcut shortcut = Button<StoreShortcut>(category.niceName + "Shortcut", grow.transform);
			shortcut.scroll = itemSelector;
			shortcut.destinationIndex = first;
			Make.Add<UILabel>("Label", shortcut.transform).text = category.niceName;
			first += category.transform.childCount + 1;
		}

		// Leaving the lab closes its open tab too.
		labPanel.Find("BackButton").gameObject.AddComponent<TabButton>().outTime = 0.2f;

		// Restoring purchases is for other stores; on this one the button takes itself away (its Awake).
		RestoreIAPsButton restore = Button<RestoreIAPsButton>("RestoreIAPsButton", packagesTab);
		restore.packageScrollview = packageSelector;
		restore.wheel = Make.Object("Wheel", restore.transform);

		// CartIAPSelector reads "TrayBack_Holder"/"TrayBack" two levels up and "NamePlate" one level up;
		// CartTabButton tweens its parent's parent.
		Transform cartStore = Tab(labPanel, "Carts");
		Make.Add<UISprite>("TrayBack", Make.Object("TrayBack_Holder", cartStore).transform);
		Transform scrolls = Make.Object("CartScrolls", cartStore).transform;
		Make.Add<UISprite>("NamePlate", scrolls);
		TweenPosition dwarfTabs = Make.Add<TweenPosition>("DwarfTabs", cartStore);
		dwarfTabs.enabled = false;
		Transform tabs = Make.Object("Tabs", dwarfTabs.transform).transform;
		for (int i = 0; i < World.carts.Length; i++)
		{
			CartIAPSelector selector = Selector<CartIAPSelector>(scrolls, World.carts[i].niceName + "CartSelector", cartButton, divider, looks[i]);
			selector.connectedDwarfs = new CartBase[] { World.carts[i] };
			selector.autoVisible = false;
			Button<CartTabButton>(World.carts[i].niceName + "TabButton", tabs).cartScroll = selector;
		}
		// The carts tab shows the first dwarf's looks until a dwarf's tab is chosen.
		TabButton cartsButton = labPanel.Find("CartsButton").GetComponent<TabButton>();
		cartsButton.showDwarfTab = true;
		cartsButton.standardDwarfScroll = scrolls.GetComponentsInChildren<CartIAPSelector>(true)[0];
	}

	// A tab of the lab: a panel beside the LabPanel (GUIManager registers the camera's panels), opened by the
	// TabButton "<name>Button" inside the LabPanel. It shows its list's centre item (lists space items 1 apart).
	static Transform Tab(Transform labPanel, string name)
	{
		GameObject panel = Make.Object("Store" + name + "Tab", labPanel.parent);
		panel.SetActive(false);
		panel.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 1, 1000);
		TabButton button = Button<TabButton>(name + "Button", labPanel);
		Make.Add<UILabel>("Label", button.transform).text = name;
		button.panel = panel.name;
		button.inTime = 0.2f;
		button.outTime = 0.2f;
		return panel.transform;
	}

	static T Button<T>(string name, Transform parent) where T : Component
	{
		T button = Make.Add<T>(name, parent);
		button.gameObject.AddComponent<BoxCollider>();
		button.gameObject.AddComponent<UIButton>();
		return button;
	}

	static T Selector<T>(Transform parent, string name, GameObject button, GameObject divider, params IAPCategory[] categories) where T : IAPSelector
	{
		GameObject go = Make.Object(name, parent);
		go.AddComponent<BoxCollider>();
		T selector = go.AddComponent<T>();
		selector.scrollParent = Make.Object("Items", go.transform).transform;
		selector.categories = categories;
		selector.IapButtonPrefab = button;
		selector.dividerPrefab = divider;
		selector.itemSpacing = 1;
		selector.speed = 1;
		selector.minSpeed = 0.5f;
		selector.maxSpeed = 50;
		selector.drag = 0.05f;
		selector.forceSelectSpeed = 4;
		selector.stuckSpeed = 1;
		selector.activateIfVisible = true;
		return selector;
	}

	// One store item: its labels, price tag and marks; "Wheel" spins while a real-money purchase waits.
	static GameObject ButtonPrefab(string name, bool cartButton)
	{
		GameObject root = Make.Object(name, null);
		root.SetActive(false);
		root.AddComponent<BoxCollider>();
		root.AddComponent<UIButton>();
		IAPButton button = root.AddComponent<IAPButton>();
		button.cartButton = cartButton;
		button.nameLabel = Make.Add<UILabel>("Name", root.transform);
		button.descriptionLabel = Make.Add<UILabel>("Description", root.transform);
		button.amountLabel = Make.Add<UILabel>("Amount", root.transform);
		button.alreadyGotLabel = Make.Add<UILabel>("AlreadyGot", root.transform).gameObject;
		button.alreadyGotLabel.GetComponent<UILabel>().text = "OWNED";
		button.lockedSprite = Make.Object("Locked", root.transform);
		button.priceTag = Make.Object("PriceTag", root.transform);
		button.Set("price", Make.Add<UILabel>("Price", button.priceTag.transform));
		button.equippedSprite = Make.Add<UILabel>("Equipped", root.transform).gameObject;
		button.equippedSprite.GetComponent<UILabel>().text = "EQUIPPED";
		button.gemIcon = Make.Object("GemIcon", root.transform);
		button.bestValueIcon = Make.Object("BestValue", root.transform);
		button.wheel = Make.Object("Wheel", root.transform);
		button.wheel.SetActive(false);
		return Host.MakePrefab(root);
	}

	static IAPCategory Category(GameObject handler, string name, string niceName, int minAmount, int maxAmount)
	{
		IAPCategory category = Make.Add<IAPCategory>(name, handler.transform);
		category.niceName = niceName;
		category.minAmount = minAmount;
		category.maxAmount = maxAmount;
		return category;
	}

	static T Item<T>(IAPCategory category, string name, int cost) where T : IAP
	{
		T item = Make.Add<T>(name, category.transform);
		item.cost = cost;
		item.index = itemIndex++;
		return item;
	}

	static void Gems(IAPCategory category, string name, string id, int amount, bool bestValue)
	{
		IAPGems pack = Item<IAPGems>(category, name, 0);
		pack.idAndroid = id;
		pack.gemAmount = amount;
		pack.bestValue = bestValue;
	}
}
