/*
 * Builds and runs the menu's dwarf carousel. CreateDwarfs copies each cart prefab into a scroll
 * item with a collider, a widget and a MenuDwarf driver, and darkens locked dwarfs into
 * silhouettes. Show rechecks unlocks, unveils or re-veils items, and can scroll slowly to a newly
 * unlocked dwarf. Each late update tells the cutscene animator whether a locked dwarf is selected,
 * and spins the wheels while the view moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DwarfSelector : ScrollView{
	public Color darkColor;
	public Material silhouetteMaterial;
	public Material spriteMaterial;
	private bool showcaseNewDwarf;

	public Animator cutsceneAnimator;
	public float cartScale = 150f;
	public float maxDelta = 0.2f;
	private MenuDwarf[] dwarfs;
	public bool IsStuck{get{return stuck;}}

	public void CreateDwarfs(CartBase[] originals){
		// Both arrays hold seven slots, and only the first originals.Length of them are filled
		// here.
		items = new Transform[7];
		dwarfs = new MenuDwarf[7];
		baseScale = cartScale;

		for(int x=0;x<originals.Length;x++){
			CartBase original = originals[x];
			GameObject go = (GameObject)Instantiate(original.gameObject);
			CartBase copiedCart = go.GetComponent<CartBase>();
			go.transform.parent = scrollParent;
			MenuDwarf cart = go.AddComponent<MenuDwarf>();
			BoxCollider col = go.AddComponent<BoxCollider>();
			UIWidget w = go.AddComponent<UIWidget>();
			w.depth = 5;
			cart.maxDelta = maxDelta;
			cart.niceName = copiedCart.niceName;
			cart.connectedDwarf = original;
			cart.SetScrollView(this);
			cart.wheels = copiedCart.wheels;
			foreach(GameObject h in copiedCart.hideInMenu){
				Destroy(h);
			}
			Destroy(copiedCart);
			items[x] = go.transform;
			dwarfs[x] = cart;
			// Indices from DwarfsUnlocked upward are locked: with 3 unlocked, items 3 to 6 are
			// veiled. The material swap waits one frame, and the closure uses this iteration's go
			// because go is declared inside the loop.
			if(x>=CartManager.instance.DwarfsUnlocked){//Veil the dwarfs that are locked
				Delayer.DelayOneFrame(new Delayer.Delayed(delegate{
					SpriteRenderer[] rends = go.GetComponentsInChildren<SpriteRenderer>();
					foreach(SpriteRenderer r in rends){
						r.material = silhouetteMaterial;
						r.color = darkColor;
					}
				}));
			}
			Misc.SetLayerRecursively(go,10);
			go.transform.localScale = Vector3.one*cartScale;
			// The collider is sized and centered one frame later, on this iteration's own col.
			Delayer.DelayOneFrame(new Delayer.Delayed(delegate{
				col.size = new Vector3(2,2,0f);
				col.center = new Vector3(0,1,0);
			}));
		}
		PositionItems();
		// A showcase requested before creation runs here, one frame after layout: the view scrolls
		// slowly to the newest unlocked dwarf and the unlock count is saved.
		if(showcaseNewDwarf){
			showcaseNewDwarf = false;
			Delayer.DelayOneFrame(new Delayer.Delayed(delegate{
				SelectItemSlowly(CartManager.instance.DwarfsUnlocked-1);
				SaveManager.instance.SaveDwarfsUnlocked();
			}));
		}
	}

	/// <summary>
	/// Gives the first originals.Length items, the available carts, their normal material and white
	/// color again.
	/// </summary>
	void UnveilDwarfs(CartBase[] originals){
		for(int x=0;x<originals.Length;x++){
			SpriteRenderer[] rends = items[x].GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer r in rends){
				r.material = spriteMaterial;
				r.color = Color.white;
			}
		}
	}

	/// <summary>
	/// Darkens every item from the available count to the end of the array.
	/// </summary>
	void VeilDwarfs(CartBase[] originals){
		for(int x=originals.Length;x<items.Length;x++){
			SpriteRenderer[] rends = items[x].GetComponentsInChildren<SpriteRenderer>();
			foreach(SpriteRenderer r in rends){
				r.material = silhouetteMaterial;
				r.color = darkColor;
			}
		}
	}
	
	public override void Show(){
		base.Show();
		CartManager.instance.LookForNewDwarfs();
		if(CartManager.instance.NewDwarf){
			UnveilDwarfs(CartManager.instance.AvailableCarts);
			CartManager.instance.NewDwarf = false;
		}
		if(CartManager.instance.ForbiddenDwarf){
			VeilDwarfs(CartManager.instance.AvailableCarts);
			CartManager.instance.ForbiddenDwarf = false;
		}

        // A pending showcase scrolls to index DwarfsUnlocked - 1, the newest unlocked dwarf.
        if (showcaseNewDwarf) {
            SelectItemSlowly(CartManager.instance.DwarfsUnlocked - 1);
        }

		StartDwarfAnimations();
	}

	public void StartDwarfAnimations(){
		foreach(MenuDwarf d in dwarfs){
			d.StartAnimations();
		}
	}
	
	protected override void SetLabelTexts(){
		if(nameLabel == null){
			return;
		}
		// With 3 dwarfs unlocked, indices 3 and above show "???" instead of a name.
		if(selectedItemIndex>=CartManager.instance.DwarfsUnlocked){
			nameLabel.text = "???";
		}else{
			nameLabel.text = dwarfs[selectedItemIndex].niceName;
		}
	}

	public void ShowcaseNewDwarf(){
		// The showcase is set only when the save already holds a HasStartedGame entry.
		if(SaveManager.instance.HasValue("HasStartedGame")){//Only for existing save files
			showcaseNewDwarf = true;
		}
	}

	protected override void Freeze(bool freeze){
		base.Freeze(freeze);
		foreach(MenuDwarf d in dwarfs){
			// Colliders are off while frozen, so the dwarfs can't be tapped.
			d.collider.enabled = !freeze;
		}
	}

	void LateUpdate(){
		// badDwarfSelected is true when the selected index is at or past the unlocked count.
		cutsceneAnimator.SetBool("badDwarfSelected",CartManager.instance.DwarfsUnlocked <= selectedItemIndex);

		// The wheels turn with the scroll velocity vel only while the view has not settled.
		if(!stuck){
			foreach(MenuDwarf d in dwarfs){
				d.RotateWheels(vel);
			}
		}
	}

	public Coroutine CalmDown(){
		return StartCoroutine(CalmDownRoutine());
	}

	/// <summary>
	/// Yields every frame until stuck becomes true, so a caller can yield on CalmDown to wait for
	/// scrolling to stop.
	/// </summary>
	IEnumerator CalmDownRoutine(){
		while(!stuck){yield return 0;}
	}
}
