/*
 * Builds and keeps the store catalogue. Start walks the child IAPCategory objects, names each
 * category and item after its GameObject, and restores owned flags and consumable counts from
 * SaveManager. It then reapplies saved activations, fills empty categories with always-owned
 * items, sets up the selectors and packages view, and starts Google Play billing, whose callbacks
 * fill in prices and restore owned products. Activation is tracked per category in ActiveIAPs
 * between minAmount and maxAmount, and ActivateIAP and DeactivateIAP save each change they make.
 */
using UnityEngine;
using System.Collections.Generic;

public class InAppPurchaseHandler : MonoBehaviour
{
	/// <summary>
	/// This class should handle the following:
	/// 1. Activate &/ deactivate IAPs - way easier, now it's all the same.
	/// 2. Make sure IAP's from SaveManager are activated correctly
	/// </summary>
	private IAPCategory[] categories;
	public List<MoneyIAPBase> products;
	/// <summary>
	/// Ids of the real-money products in discovery order; this is the list sent to the inventory
	/// query.
	/// </summary>
	public List<string> productNames;
	public string currency;
	
	private IAPSelector[] allIAPSelectors;
	[HideInInspector]
	public IAP[] allIAPs;
	
	private static InAppPurchaseHandler instance = null;
	public static InAppPurchaseHandler Instance
	{
		get
		{
			return instance;
		}
	}
	
	public bool productsFound
	{
		get;
		set;
	}
	
	/// <summary>
	/// Static so they outlive this object; iapSupportTested tells an unsupported store apart from
	/// one that has not been checked yet.
	/// </summary>
	public static bool iapSupported;
	public static bool iapSupportTested;
	
	private void Awake()
	{
		instance = this;
		SaveManager.IAPsDeleted += EraseData;
	}
	
	private void Start()
	{
		categories = GetComponentsInChildren<IAPCategory>();
		allIAPSelectors = (IAPSelector[])GameObject.FindObjectsOfType(typeof(IAPSelector));
		products = new List<MoneyIAPBase>();
		foreach (IAPCategory c in categories)
		{
			c.name = c.gameObject.name;
			c.AllIAPs = c.GetComponentsInChildren<IAP>();
			c.ActiveIAPs = new List<IAP>();
			foreach (IAP i in c.AllIAPs)
			{
				i.Category = c;
				i.name = i.gameObject.name;
				if (i is Consumable)
				{
					Consumable cons = (Consumable)i;
					cons.CurrentAmount = SaveManager.instance.GetConsumableAmount(cons.name);
				}
				else
				{
					if (i.alwaysGet)
					{
						i.Purchased = true;
					}
					else
					{
						i.Purchased = SaveManager.instance.IAP(i.name);
					}
				}
				if (i is MoneyIAPBase)
				{
					products.Add((MoneyIAPBase)i);
					productNames.Add(((MoneyIAPBase)i).id);
					if (i is IAPBundle)
					{
						IAPBundle bundle = (IAPBundle)i;
						foreach (IAP bIap in bundle.contents)
						{
							bIap.AddToBundle(bundle);
						}
					}
				}
			}
		}
		// Must be filled before the GetIAP calls below, the saved activations and selector setup,
		// which all look items up by name.
		allIAPs = GetComponentsInChildren<IAP>();
		// When the PlayerPrefs flag isn't 1 and this bundle is owned, its contents are activated
		// and, two frames later, the purchase is saved and a message is shown.
		if (PlayerPrefs.GetInt("Started v1.2") != 1 && IsIAPPurchased("Candy Package"))
		{
			IAPBundle superPack = (IAPBundle)GetIAP("Candy Package");
			superPack.Purchased = true;
			superPack.ActivateAllIAPs(false);
			Delayer.DelayFrames(2, delegate {
				Instance.SavePurchasedIAP(superPack);
				GUIManager.instance.ShowError("For getting the Ultimate 7D Pack so early, here are 5000 gems for you. Enjoy!", "OK", string.Empty);
			});
		}
		// Saved activations go through ActivateIAP, so maxAmount eviction applies, and FillActive
		// then only touches categories left empty.
		foreach (string iapName in SaveManager.instance.ActiveIAPs())
		{
			ActivateIAP(GetIAP(iapName));
		}
		FillActive();
		foreach (IAPSelector selector in (IAPSelector[])GameObject.FindObjectsOfType(typeof(IAPSelector)))
		{
			selector.Setup();
		}
		IAPPackagesScrollView.Instance.Setup();
		productsFound = false;
		RequestProducts();
	}
	
	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
		SaveManager.IAPsDeleted -= EraseData;
	}
	
	/// <summary>
	/// Handlers are attached first; if support was already confirmed, init is skipped and the
	/// inventory query starts at once.
	/// </summary>
	public void RequestProducts()
	{
		GoogleIABManager.billingSupportedEvent += BillingSupported;
		GoogleIABManager.billingNotSupportedEvent += BillingNotSupported;
		if (iapSupported)
		{
			BillingSupported();
			return;
		}
		GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
	}
	
	/// <summary>
	/// Detaches the support handlers and attaches the query handlers for the inventory request.
	/// </summary>
	private void BillingSupported()
	{
		iapSupported = true;
		iapSupportTested = true;
		GoogleIAB.queryInventory(productNames.ToArray());
		GoogleIABManager.billingSupportedEvent -= BillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent += QuerySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += QueryFailed;
		
	}
	
	private void BillingNotSupported(string error)
	{
		Debug.Log("In App Billing is not supported on this device");
		foreach (MoneyIAPBase product in products)
		{
			product.realMoneyCost = "UNAVAILABLE";
		}
		iapSupported = false;
		iapSupportTested = true;
		GoogleIABManager.billingSupportedEvent -= BillingSupported;
		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupported;
	}
	
	/// <summary>
	/// With no SKUs every product is marked UNAVAILABLE. Each SKU matched on idAndroid copies its
	/// currency and price string, and the selectors redraw once per SKU. Purchases matched on id
	/// restore owned non-gem products that are still unmarked, activating bundle contents and
	/// saving.
	/// </summary>
	private void QuerySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (skus.Count == 0)
		{
			print("zero products found...");
			foreach (MoneyIAPBase product in products)
			{
				product.realMoneyCost = "UNAVAILABLE";
			}
			productsFound = false;
		}
		foreach (GoogleSkuInfo sku in skus)
		{
			foreach (MoneyIAPBase product in products)
			{
				if (sku.productId == product.idAndroid)
				{
					print("product found: " + sku.title);
					productsFound = true;
					product.currency = sku.priceCurrencyCode;
					product.amount = sku.price;
					product.realMoneyCost = sku.price;
				}
			}
			foreach (IAPSelector selector in allIAPSelectors)
			{
				selector.SetupVisuals();
			}
		}
		foreach (GooglePurchase purchase in purchases)
		{
			foreach (MoneyIAPBase product in products)
			{
				if (purchase.productId == product.id && !product.Purchased && purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					if (product is IAPGems)
					{
						continue;
					}
					product.Purchased = true;
					if (product is IAPBundle)
					{
						((IAPBundle)product).ActivateAllIAPs(true);
					}
					Instance.SavePurchasedIAP(product);
				}
			}
		}
		GoogleIABManager.queryInventorySucceededEvent -= QuerySucceeded;
		GoogleIABManager.queryInventoryFailedEvent -= QueryFailed;
	}
	
	private void QueryFailed(string error)
	{
		Debug.Log("Failed to retreive products: " + error);
		foreach (MoneyIAPBase product in products)
		{
			product.realMoneyCost = "UNAVAILABLE";
		}
		productsFound = false;
		GoogleIABManager.queryInventorySucceededEvent -= QuerySucceeded;
		GoogleIABManager.queryInventoryFailedEvent -= QueryFailed;
	}
	
	/// <summary>
	/// Linear search of allIAPs that returns the first item with that name, or null when none
	/// matches.
	/// </summary>
	public IAP GetIAP(string name)
	{
		foreach (IAP iap in allIAPs)
		{
			if (iap.name == name)
			{
				return iap;
			}
		}
		return null;
	}
	
	public bool IsIAPActive(string name)
	{
		IAP iap = GetIAP(name);
		if (iap == null)
		{
			return false;
		}
		return iap.Active;
	}
	
	public bool IsIAPPurchased(string name)
	{
		IAP iap = GetIAP(name);
		if (iap == null)
		{
			return false;
		}
		return iap.Purchased;
	}
	
	public IAPCategory GetCategory(string name)
	{
		foreach (IAPCategory category in categories)
		{
			if (category.name == name)
			{
				return category;
			}
		}
		return null;
	}
	
	/// <summary>
	/// A full category evicts its oldest entry first: with maxAmount 1 and ActiveIAPs [A],
	/// activating B deactivates and redraws A and leaves [B]; the new list is then saved.
	/// </summary>
	public void ActivateIAP(IAP iap)
	{
		IAPCategory category = iap.Category;
		if (category.ActiveIAPs.Count == category.maxAmount)
		{
			//disable first one
			IAP firstIap = category.ActiveIAPs[0];
			category.ActiveIAPs.RemoveAt(0);
			firstIap.Active = false;
			firstIap.ChangeGui();
		}
		category.ActiveIAPs.Add(iap);
		iap.Active = true;
		SaveActiveIAPs();
	}
	
	/// <summary>
	/// Refuses while the count is at or below minAmount, so with minAmount 1 and [A] nothing
	/// changes; an item not in the list is left alone, but the list is still saved.
	/// </summary>
	public void DeactivateIAP(IAP iap)
	{
		IAPCategory category = iap.Category;
		if (category.ActiveIAPs.Count <= category.minAmount)
		{
			return;
		}
		if (category.ActiveIAPs.Contains(iap))
		{
			category.ActiveIAPs.Remove(iap);
			iap.Active = false;
			iap.ChangeGui();
		}
		SaveActiveIAPs();
	}
	
	public void ConsumeConsumable(Consumable c)
	{
		c.CurrentAmount--;
		SaveManager.instance.SaveConsumption(c.name);
	}
	
	private void SaveActiveIAPs()
	{
		List<string> activeIAPs = new List<string>();
		foreach (IAPCategory category in categories)
		{
			foreach (IAP iap in category.ActiveIAPs)
			{
				activeIAPs.Add(iap.name);
			}
		}
		SaveManager.instance.SaveActiveIAPs(activeIAPs.ToArray());
	}
	
	/// <summary>
	/// Saves the names of every purchased item, not only newIAP, which is passed along separately.
	/// </summary>
	public void SavePurchasedIAP(IAP newIAP)
	{
		List<string> purchasedIAPs = new List<string>();
		foreach (IAP iap in allIAPs)
		{
			if (iap.Purchased)
			{
				purchasedIAPs.Add(iap.name);
			}
		}
		SaveManager.instance.SavePurchase(purchasedIAPs.ToArray(), newIAP);
	}
	
	/// <summary>
	/// Runs when SaveManager deletes IAP data: it clears activations and all purchases except
	/// alwaysGet ones, refills the defaults, then redraws every item.
	/// </summary>
	private void EraseData()
	{
		foreach (IAPCategory category in categories)
		{
			category.ActiveIAPs = new List<IAP>();
			foreach (IAP iap in category.AllIAPs)
			{
				if (!iap.alwaysGet)
				{
					iap.Purchased = false;
				}
				iap.Active = false;
			}
		}
		FillActive();
		
		foreach (IAP iap in allIAPs)
		{
			iap.ChangeGui();
		}
	}
	
	/// <summary>
	/// Only categories with items and no active entry are filled, by activating each alwaysGet item
	/// in order; with maxAmount 1 and two such items the later one ends up active, and too few
	/// active items logs an error.
	/// </summary>
	private void FillActive()
	{
		foreach (IAPCategory category in categories)
		{
			if (category.AllIAPs.Length == 0)
			{
				continue;
			}
			if (category.ActiveIAPs.Count > 0)
			{
				continue;
			}
			//we need to activate something automatically
			//first, go through all of the IAP's and see if
			//any of them are free. If so, set them to active.
			foreach (IAP iap in category.AllIAPs)
			{
				if (iap.alwaysGet)
				{
					ActivateIAP(iap);
				}
			}
			//if we've not got enough, report an error.
			if (category.ActiveIAPs.Count < category.minAmount)
			{
				Debug.LogError("IAP Category " + category.name + " had too few IAP's purchased!");
				break;
			}
		}
	}
	
	public IAP ActiveGadget()
	{
		foreach (IAP iap in GetCategory("Gadget").AllIAPs)
		{
			if (iap.Active)
			{
				return iap;
			}
		}
		return null;
	}
	
	public string ActiveGadgetName()
	{
		IAP iap = ActiveGadget();
		if (iap)
		{
			return iap.niceName;
		}
		return "None";
	}
}
