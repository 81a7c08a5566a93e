/*
 * Fills a store scroll view with one purchase button per in-app item, and each button carries a
 * copy of the cart that belongs to its category. Name dividers are added when there is more than
 * one category. Setup builds the items and buttons arrays in parallel, registers the buttons and
 * lays them out, then collects the tray sprites that SetBackgroundColor tints. Show and Hide also
 * play an optional button scale tween, and each freeze or unfreeze warms up the cart animation on
 * every button.
 */
using UnityEngine;
using System.Collections.Generic;

public class CartIAPSelector : IAPSelector{
	[SerializeField] private TweenScale dwarfButtonScaler;
	public CartBase[] connectedDwarfs;
	public float cartScale = 120f;
	private UISprite backgroundObject;
	private List<UISprite> backgroundDetail;

	public Color backgroundColor = Color.white;
	public Color detailColor = Color.white;

	protected override void SetLabelTexts(){//Overridden to prevent default functionality
	}

	public override void Setup(){
		List<Transform> allObjects = new List<Transform>();
		List<IAPButton> allButtons = new List<IAPButton>();

		// The category index c also picks the cart from connectedDwarfs, so that array needs at
		// least as many entries as there are categories.
		for(int c=0; c<categories.Length; c++){
			IAPCategory cat = categories[c];

			if(categories.Length>1){
				Transform divider = MakeDivider(categories[c].NiceName);
				divider.transform.parent = scrollParent;
				divider.name = "Divider";
				allObjects.Add(divider);
				// A null entry keeps iapButtons aligned index for index with items, since a
				// divider is an item but not a button.
				allButtons.Add(null);
			}

			foreach(IAP iap in cat.AllIAPs){
				GameObject buttonObj = (GameObject)Instantiate(IapButtonPrefab);
				buttonObj.name = iap.name+" button";
				IAPButton iapButton = buttonObj.GetComponentInChildren<IAPButton>();

				buttonObj.transform.parent = scrollParent;
				buttonObj.transform.localScale = Vector3.one;

				GameObject go = (GameObject)Instantiate(connectedDwarfs[c].gameObject);
				CartBase cart = go.GetComponent<CartBase>();
				go.GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
				foreach(GameObject h in cart.hideInMenu){
					Destroy(h);
				}
				Misc.SetLayerRecursively(go,10);
				foreach(GameObject h in cart.hideInStore){
					h.SetActive(false);
				}
				go.transform.parent = iapButton.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one*cartScale;
				// The button receives the first hideInStore object, so each cart prefab needs at
				// least one entry in that list.
				iapButton.SetCartGraphicsObject(go,cart.hideInStore[0],cart.hideInStoreWhileStill);
				cart.enabled = false;
				// Once the button holds what it needs, the CartBase is disabled so it stops
				// running, then destroyed at the end of the frame, leaving the copy with only its
				// visuals and animator.
				Destroy(cart);

				iapButton.IapName = iap.name;
				iapButton.SetScrollView(this);
				allObjects.Add(buttonObj.transform);
				allButtons.Add(iapButton);
			}
		}

		//scroll
			items = allObjects.ToArray();
			iapButtons = allButtons.ToArray();

			GUIManager.instance.RegisterButtons(iapButtons);
			PositionItems();

		//background
		backgroundDetail = new List<UISprite>();
		// The tray sprites are found by name two levels up. Everything under TrayBack_Holder
		// except TrayBack itself counts as detail, plus the NamePlate beside this object.
		backgroundDetail.AddRange(transform.parent.parent.Find("TrayBack_Holder").GetComponentsInChildren<UISprite>());
		backgroundObject = transform.parent.parent.Find("TrayBack_Holder").Find("TrayBack").GetComponent<UISprite>();
		backgroundDetail.Remove(backgroundObject);
		backgroundDetail.Add(transform.parent.Find("NamePlate").GetComponent<UISprite>());
	}

	protected override void Awake(){
		base.Awake();
		if(dwarfButtonScaler){
			dwarfButtonScaler.Play(false);
		}
	}

	public override void Show(){
		base.Show();
		if(dwarfButtonScaler){
			dwarfButtonScaler.Play(true);
		}
	}

	public override void Hide(){
		base.Hide();
		scrollParent.gameObject.SetActive(false);
		if(dwarfButtonScaler){
			dwarfButtonScaler.Play(false);
		}
	}

	protected override void Freeze(bool freeze){
		base.Freeze(freeze);
		foreach(IAPButton b in iapButtons){
			if(b!=null){
				b.WarmUpCartAnim();
			}
		}
	}

	public void SetBackgroundColor(){
		foreach(UISprite sprite in backgroundDetail){
			sprite.color = detailColor;
		}
		backgroundObject.color = backgroundColor;
	}

	protected override void Update(){
		UpdateWithoutSpaceInput();
	}
}
