/*
 * Drives one store button. Setup finds the item named IapName, caches it under each subtype it
 * matches and subscribes RefreshVisuals to its GuiChanged event until OnDestroy. Press and drag
 * messages decide whether a touch is a tap or a scroll. A tap runs ButtonPressRoutine, which
 * finishes any real-money billing through IAPRoutine before it buys, toggles or redirects, and
 * then redraws. RefreshVisuals turns purchased, active and price state into labels, markers and
 * optional cart art, and SetCartGraphicsObject must supply that art before the cart methods run.
 */
using UnityEngine;
using System.Collections;

public class IAPButton : MonoBehaviour
{
	public string IapName;
	
	/// <summary>
	/// Null until Setup finds a match; OnDestroy, ButtonPressRoutine, RefreshVisuals and
	/// WarmUpCartAnim skip their work while it is null.
	/// </summary>
	private IAP iap
	{
		get;
		set;
	}

	public IAP Iap
	{
		get
		{
			return iap;
		}
	}

	public PooledArtObject descriptiveSprite
	{
		get;
		set;
	}
	
	//references to labels
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel amountLabel;
	public GameObject alreadyGotLabel;
	
	//references to sprites/objects
	public GameObject lockedSprite;
	public GameObject priceTag;
	public GameObject equippedSprite;
	public GameObject gemIcon;
	public GameObject bestValueIcon;
	
	public bool cartButton;
	public TabButton packagesButton;
	private GameObject cartGraphicsObject;
	private GameObject dwarfGraphicsObject;
	private GameObject[] onlyWhenAnimatingObjects;
	public GameObject wheel;
	public Transform border;
	
	private Animator anim;
	
	
	/// <summary>
	/// Typed views of iap filled by Setup; each stays null when iap is not that type, and the
	/// branches below test them as booleans.
	/// </summary>
	private IAPPackagesScrollView packagesScrollView;
	private ScrollView scrollView;
	private Consumable consumable;
	private IAPBundle bundle;
	private MoneyIAPBase realMoney;
	private IAPGems gems;
	[SerializeField]
	private UILabel price;
	/// <summary>
	/// Set on press-down and cleared once a drag passes the threshold; a release only counts as a
	/// tap while it is still true.
	/// </summary>
	private bool countAsPress;
	private Vector2 totalDelta;
	/// <summary>
	/// Fraction of screen height; for example 0.2 on a 1080-pixel-tall screen means more than 216
	/// pixels of accumulated drag turn the touch into a scroll.
	/// </summary>
	public float maxDelta = 0.2f;
	public float lockedAlpha = 0.5f;
	private string packageText = "PACKAGED";
	
	private bool completedIAP;
	private bool repurchase;
	private bool workingOnIAP;

	public void SetPackagesScrollView(IAPPackagesScrollView pkgScrollView)
	{
		packagesScrollView = pkgScrollView;
	}
	
	public void SetScrollView(ScrollView view)
	{
		scrollView = view;
	}

	void OnDestroy()
	{
		if (iap != null)
		{
			iap.GuiChanged -= RefreshVisuals;
		}
	}

	/// <summary>
	/// When border is assigned, SetScrollView must be called first, because border is moved under
	/// the scroll view's scrollParent.
	/// </summary>
	public void Setup()
	{
		iap = InAppPurchaseHandler.Instance.GetIAP(IapName);
		if (iap != null)
		{
			if (iap is Consumable)
			{
				consumable = (Consumable)iap;
				if (lockedSprite) lockedSprite.SetActive(false);
                equippedSprite.SetActive(false);
			}
			else if (amountLabel)
			{
				amountLabel.text = string.Empty;
			}
			if (iap is MoneyIAPBase)
			{
				realMoney = (MoneyIAPBase)iap;
				if (iap is IAPBundle)
				{
					bundle = (IAPBundle)iap;
				}
				if (iap is IAPGems)
				{
					gems = (IAPGems)iap;
				}
				if (gemIcon)
				{
					gemIcon.SetActive(false);
				}
			}
			if (border)
			{
				border.parent = scrollView.scrollParent;
			}
			iap.GuiChanged += RefreshVisuals;
			RefreshVisuals(false);
		}
	}

	void OnPress(bool isDown)
	{
		if (!isDown)
		{
			if (countAsPress) ButtonPress();
			totalDelta = Vector2.zero;
		}
		else
		{
			countAsPress = true;
			totalDelta = Vector2.zero;
		}
	}
	
	void OnDragStart()
	{
		
	}

	void OnDrag(Vector2 delta)
    {
		// When the running total first exceeds the threshold the scroll view takes over the drag;
		// clearing countAsPress stops that handover from being forwarded twice.
		totalDelta += delta;
        if (totalDelta.magnitude > maxDelta * Screen.height)
        {
			if (countAsPress && scrollView != null)
			{
				scrollView.OnDragStart();
			}
			countAsPress = false;
        }
	}
	
	void OnDragEnd()
	{
		if (scrollView != null) scrollView.OnDragEnd();
	}
	
	private void ButtonPress()
	{
		GUIManager.instance.StartCoroutine(ButtonPressRoutine());
	}
	
	private IEnumerator ButtonPressRoutine()
	{
		if (!iap) yield break;
		
		// An item the scroll view won't accept a press for is scrolled toward instead.
		if (scrollView != null && !scrollView.CanPressItem(transform.parent))
		{
			scrollView.SelectItemSlowly(transform.parent);
			yield break;
		}
		
		// Owned products stop here, and if WarningHeeded is set after the age gate nothing is
		// bought; completedIAP is cleared before billing so only a success from this IAPRoutine
		// reaches the grant branches below.
		if (realMoney)
		{
			if (realMoney.Purchased) yield break;
			
			yield return StartCoroutine(GUIManager.instance.AgeGateRoutine());
			if (GUIManager.WarningHeeded) yield break;
			
			completedIAP = false;
			yield return GUIManager.instance.StartCoroutine(IAPRoutine(realMoney.id));
			if (!completedIAP) yield break;
		}
		// For CurrentAmount 3 of maxAmount 3 the full message shows; for 2 of 3 at cost 50 with 40
		// gems the gem message shows; otherwise one unit is added, saved and tracked.
		if (consumable)
		{
			if (consumable.CurrentAmount == consumable.maxAmount)
			{
				GUIManager.instance.ShowError("There's no room for more of those!", "OK", string.Empty);
			}
			else if (SaveManager.instance.Gems < consumable.cost)
			{
				GUIManager.instance.ShowError("Not enough gems!", "OK", string.Empty);
			}
			else
			{

				if (iap.cost > 0) MissionHandler.Instance.AddProgress(2, 1);
				MissionHandler.Instance.SaveProgress();

				consumable.CurrentAmount++;
				SaveManager.instance.SaveConsumablePurchase(consumable);
				FlurryHandler.TrackGemEvent(-consumable.cost, iap.index, "consumable", "consumable", consumable.CurrentAmount, "store", SaveManager.instance.Gems);
			}
		}
		else if (iap.Purchased)
		{
			if (!iap.Active)
			{
				InAppPurchaseHandler.Instance.ActivateIAP(iap);
				FlurryHandler.TrackGameEvent("store", "item_activated", iap.NiceName);
			}
			else if (!bundle)//make sure you can't deactivate bundles
			{
				InAppPurchaseHandler.Instance.DeactivateIAP(iap);
				FlurryHandler.TrackGameEvent("store", "item_deactivated", iap.NiceName);
			}
		}
		else if (iap.Bundle && !realMoney)
		{
			packagesButton.OnPress(true);
		}
		else if (realMoney)
		{
			if (gems)
			{
				SaveManager.instance.SaveGems(gems.gemAmount);
			}
			else
			{
				iap.Purchased = true;
				if (bundle)
				{
					bundle.ActivateAllIAPs(false);
					if (bundle.Bundle)
					{
						bundle.Bundle.ConsiderDisabling();
					}
				}
				InAppPurchaseHandler.Instance.SavePurchasedIAP(iap);
			}
		}
		else if (SaveManager.instance.Gems >= iap.cost)
		{
			yield return StartCoroutine(GUIManager.instance.ShowDialogRoutine("Do you really want to purchase this?", "yes", "no", string.Empty, string.Empty, string.Empty));
			if (GUIManager.WarningHeeded) yield break;

			if (iap.cost > 0) MissionHandler.Instance.AddProgress(2, 1);
			MissionHandler.Instance.SaveProgress();

			InAppPurchaseHandler.Instance.ActivateIAP(iap);

			iap.Purchased = true;
			
			if (iap.Category.name == "Environment")
            {
                ModuleManager.Instance.RegisterNewEnvironmentPurchase(iap.name);
            }

			if (bundle)
			{
				bundle.ActivateAllIAPs(false);
			}
			
			InAppPurchaseHandler.Instance.SavePurchasedIAP(iap);
			FlurryHandler.TrackGemEvent(-iap.cost, iap.index, "gadget", "durable", 1, "store", SaveManager.instance.Gems);
			FlurryHandler.TrackGameEvent("store", "item_activated", iap.NiceName);
		}
		else
		{
			GUIManager.instance.ShowError("Not enough gems!", "OK", string.Empty);
		}
		// A bundle activates its contents, so every button in both scroll views redraws; the cast
		// requires scrollView to be an IAPSelector.
		RefreshVisuals();
		if (bundle)
		{
			if (scrollView != null)
			{
				foreach (IAPButton b in ((IAPSelector)scrollView).buttons)
				{
					b.RefreshVisuals();
				}
			}
			if (packagesScrollView != null)
			{
				foreach (IAPButton b in packagesScrollView.buttons)
				{
					b.RefreshVisuals();
				}
			}
		}
	}
	
	/// <summary>
	/// Consumables show a count and a price only below the cap; unpurchased items look locked and
	/// show a price; purchased items unlock, and show the equipped marker and cart art only when
	/// active and not a bundle.
	/// </summary>
	public void RefreshVisuals(bool changeCartGraphics = true)
	{
        changeCartGraphics = true;
		if (iap == null) return;
		if (consumable)
		{
			amountLabel.text = consumable.CurrentAmount + "/" + consumable.maxAmount;
			if (consumable.CurrentAmount < consumable.maxAmount)
			{
				priceTag.SetActive(true);
				if (iap.cost == 0)
				{
					price.text = "FREE!";
				}
				else
				{
					price.text = iap.cost.ToString();
				}
			}
			else
			{
				priceTag.SetActive(false);
			}
		}
		else if (!iap.Purchased)
		{
			if (descriptiveSprite && descriptiveSprite.GetComponentInChildren<SpriteRenderer>())
				descriptiveSprite.GetComponentInChildren<SpriteRenderer>().color = new Color(1, 1, 1, lockedAlpha);
			if (lockedSprite)
			{
				lockedSprite.SetActive(true);
			}
			if (equippedSprite)
			{
				equippedSprite.SetActive(false);
			}
			if (cartButton && changeCartGraphics)
			{
				ActivateCartArt(false);
			}
			if (priceTag)
			{
				priceTag.SetActive(true);
			}
			// Price priority: a bundled item not sold for money shows packageText, real-money
			// products show the store price string, zero cost shows FREE!, and anything else shows
			// its gem cost.
			if (iap.Bundle && !realMoney)
			{
				price.text = packageText;
				if (gemIcon)
				{
					gemIcon.SetActive(false);
				}
			}
			else if (realMoney)
			{
				if (bestValueIcon != null && realMoney.bestValue)
				{
					bestValueIcon.SetActive(true);
				}
				else if (bestValueIcon != null)
				{
					bestValueIcon.SetActive(false);
				}
				price.text = realMoney.realMoneyCost;
				if (gems && lockedSprite)
				{
					lockedSprite.SetActive(false);
				}
			}
			else if (iap.cost == 0)
			{
				price.text = "FREE!";
				if (gemIcon)
				{
					gemIcon.SetActive(false);
				}
			}
			else
			{
				price.text = iap.cost.ToString();
			}
		}
		else
		{
			if (lockedSprite) lockedSprite.SetActive(false);
			if (descriptiveSprite && descriptiveSprite.Art)
				descriptiveSprite.Art.GetComponent<SpriteRenderer>().color = Color.white;
			if (priceTag) priceTag.SetActive(false);
			if (iap.Active)
			{
				if (!bundle)
				{
					if (equippedSprite)
					{
						equippedSprite.SetActive(true);
					}
					if (cartButton && changeCartGraphics)
					{
						ActivateCartArt(true);
					}
				}
			}
			else
			{
				if (equippedSprite)
				{
					equippedSprite.SetActive(false);
				}
				if (cartButton && changeCartGraphics)
				{
					ActivateCartArt(false);
				}
			}
		}
		if (alreadyGotLabel)
		{
			alreadyGotLabel.SetActive(iap.Purchased);
		}
	}
	
	/// <summary>
	/// In the editor the item is granted for free; a store tested as unsupported with no products
	/// found shows an error and leaves completedIAP false. Otherwise it freezes the GUI and polls
	/// each frame until workingOnIAP clears, leaving unfreezing to the callbacks.
	/// </summary>
	private IEnumerator IAPRoutine(string id)
	{
		if (Application.isEditor)
		{
			yield return GUIManager.instance.ShowError("This would require a purchase - in debug mode, you get it for free!", "OK", string.Empty);
			completedIAP = true;
			yield break;
		}
		
		if (!InAppPurchaseHandler.Instance.productsFound && InAppPurchaseHandler.iapSupportTested && !InAppPurchaseHandler.iapSupported)
		{
			yield return GUIManager.instance.ShowError("In App Billing is not supported. Please update your Google Play client.", "OK", string.Empty);
			yield break;
		}
		
		GUIManager.instance.Freeze(true);
		wheel.SetActive(true);
		workingOnIAP = true;
		GoogleIAB.purchaseProduct(id);
		GoogleIABManager.purchaseSucceededEvent += PurchaseSuccessful;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
		while (workingOnIAP)
		{
			yield return 0;
		}
		wheel.SetActive(false);
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSuccessful;
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
	}
	
	private void PurchaseSuccessful(GooglePurchase purchase)
	{
		// Only the Purchased state counts as success; the pending CancelIAP timer is dropped so it
		// can't fire afterwards.
		completedIAP = purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased;
		workingOnIAP = false;
		GUIManager.instance.Freeze(false);
		CancelInvoke("CancelIAP");
		if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
		{
			FlurryHandler.TrackMoneyEvent(realMoney.currency, realMoney.locale, realMoney.amount, iap.index, "IAP", "durable", "store");
		}
	}
	
	private void PurchaseFailed(string errorString)
	{
		workingOnIAP = false;
		// Only this exact cancel message just unfreezes the GUI; any other error is shown to the
		// player.
		if (errorString != "User canceled. (response: -1005:User cancelled)")
		{
			GUIManager.instance.ShowError(errorString, "OK", string.Empty);
		}
		else
		{
			GUIManager.instance.Freeze(false);
		}
		CancelInvoke("CancelIAP");
	}
	
	private void PurchaseCancelled(string cancelString)
	{
		print("Purchase cancelled: " + cancelString);
		GUIManager.instance.Freeze(false);
		workingOnIAP = false;
		CancelInvoke("CancelIAP");
	}
	
	/// <summary>
	/// On resume CancelIAP is scheduled five seconds out; every purchase callback cancels it, so it
	/// only ends a wait that got no answer.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			Invoke("CancelIAP", 5f);
			return;
		}
	}
	
	private void CancelIAP()
	{
		// Clearing workingOnIAP ends the IAPRoutine loop with completedIAP still false.
		if (workingOnIAP)
		{
			workingOnIAP = false;
			GUIManager.instance.ShowError("Purchase was cancelled.", "OK", string.Empty);
		}
	}
	
	public void SetCartGraphicsObject(GameObject cart, GameObject dwarf, GameObject[] onlyWhenAnimating)
	{
		cartGraphicsObject = cart;
		dwarfGraphicsObject = dwarf;
		anim = cartGraphicsObject.GetComponent<Animator>();
		onlyWhenAnimatingObjects = onlyWhenAnimating;
	}
	
	public void WarmUpCartAnim()
	{
		if (!iap) return;
		anim.enabled = true;
		// The state name is Cart plus the last character of the item name, so an item named Wagon2
		// plays Cart2; afterwards the animator stays on only for an active item.
		anim.Play("Cart" + iap.name[iap.name.Length - 1]);
		anim.enabled = iap.Active;
	}
	
	public void PlayCartAnim()
	{
		if (!anim) return;
		anim.enabled = true;
		anim.Play("Cart" + iap.name[iap.name.Length - 1]);
		Delayer.DelayFrames(2, delegate {
			anim.enabled = iap.Active;
		});
	}
	
	public void ActivateCartArt(bool activate)
	{
		if (activate)
		{
			dwarfGraphicsObject.SetActive(true);
			anim.enabled = true;
			foreach (GameObject theObject in onlyWhenAnimatingObjects)
			{
				theObject.SetActive(true);
			}
		}
		else
		{
			dwarfGraphicsObject.SetActive(false);
			anim.enabled = false;
			foreach(GameObject theObject in onlyWhenAnimatingObjects)
			{
				theObject.SetActive(false);
			}
		}
	}
	
	public void RestoreIAP()
	{
		
	}
	
	public void Shrink()
	{
		// Needs a GRAPHICS child with a UIPanel under the parent, otherwise it logs and changes
		// nothing; when it is found, fixed compact sizes and positions are applied.
		Transform graphics = transform.parent.FindChild("GRAPHICS");
		UIPanel panel = null;
		if (graphics)
		{
			panel = graphics.GetComponent<UIPanel>();
		}
		if (!panel)
		{
			Debug.Log("NO PANEL", this);
			return;
		}
		Vector4 clipRegion = panel.baseClipRegion;
		clipRegion.w = 280;
		panel.baseClipRegion = clipRegion;
		BoxCollider box = GetComponent<BoxCollider>();
		Vector2 size = box.size;
		size.y = 200;
		box.size = size;
		priceTag.transform.localPosition = new Vector3(75, -82, 0);
		alreadyGotLabel.transform.localPosition = new Vector3(75, -82, 0);
		nameLabel.transform.localPosition = new Vector3(0, 80, 0);
		descriptionLabel.transform.localPosition = new Vector3(0, 65, 0);
		descriptionLabel.fontSize = 16;
	}
}
