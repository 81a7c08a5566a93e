using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CartBase : MonoBehaviour {

	private bool unlocked = false;
	public bool Unlocked
	{
		get
		{
			return unlocked;
		}
		set
		{
			unlocked = value;
		}
	}
	
	public float specialCooldown = 8f; //the next time the player can use a cart's special ability
	
	public string niceName; //the cart's display name
	public string[] cartIapNames; //the cart's InAppPurchase names
	
	[SerializeField] private GameObject onLandParticlePrefab;
	[SerializeField] private GameObject onCollisionParticlePrefab;
	[SerializeField] private GameObject groundedParticlePrefab;
	public GameObject[] hideInMenu;
	public GameObject[] hideInStore;
	public GameObject[] hideInStoreWhileStill;
	
	public Transform[] wheels; //the cart's wheels
	public float rotateSpeed; //the speed at which the wheels spin

	/// <summary>
	/// Default death path: a small backward drift with a brief hop up to 0.5 before dropping 20
	/// units over one second.
	/// </summary>
	[SerializeField] private AnimationCurve deathXPositionCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, -1f), new Keyframe(1f, -2f));
	[SerializeField] private AnimationCurve deathYPositionCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 0.5f), new Keyframe(1f, -20f));
	
	protected int landID = Animator.StringToHash("Base Layer.Land");
	protected int jumpID = Animator.StringToHash("Base Layer.Jump");
	protected int fallID = Animator.StringToHash("Base Layer.Fall");
	protected int dieID = Animator.StringToHash("Base Layer.Die");
	protected int cart1ID = Animator.StringToHash("Cart.Cart1");
	protected int cart2ID = Animator.StringToHash("Cart.Cart2");
	protected int cart3ID = Animator.StringToHash("Cart.Cart3");

	protected Animator animator; //the cart's animator

	private Vector3 initialPosition = Vector3.zero; //the cart's initial position so we can reset after an effect occurs
	private Quaternion initialRotation = Quaternion.identity; //the cart's initial rotation so we can reset after an effect occurs
	
	protected bool isActive = false; //whether the cart is being used as a gameplay object
	
	protected PlayerController playerController; //the player this cart belongs to
	/// <summary>
	/// Subclasses set this while their special runs so land, collision and grounded dust are
	/// replaced.
	/// </summary>
	protected bool overrideParticles = false; //if the "steam engine" power is being used then we should always play the special particles
	private string fallSound = "Fall"; //the sound to play when we fall into a pit

	public GadgetPosition[] gadgetPositions; // the position a gadget should have if instantiated onto this cart
	public static event SpecialEvent freezeWorld; // an event for when this cart is doing deathsies
	
	private ParticleSystem onLandParticle; //the particle system to play when the cart lands on the ground
	private Transform onLandParticleTransform; //the transform to put the onLandParticle system at
	private ParticleSystem onCollisionParticle; //the particle system to play when the cart collides with something
	private Transform onCollisionParticleTransform; //the transform to put the onCollisionParticle
	private ParticleSystem groundedParticle; //the particle system to play when the cart is touching the ground
	private Transform groundedParticleTransform; //the transform to put the groundedParticle at
	
	/// <summary>
	/// Set on death, deactivation and cancel; specials poll it to stop early.
	/// </summary>
	protected bool specialCancel = false; //whether the cart's ability is active or not
	
	private List<GameObject> shownGadgets; //the IAP gadgets the cart is carrying with it
	private List<ParticleSystem> shownParticles; //the particle systems that are inside the IAP gadgets the cart is carrying with it
	private SpriteRenderer[] spriteRenderers; //the sprite renderers of the cart and it's gadgets

	private int globalCartIndex;
	private float wheelSpeed;
	
	protected virtual void Awake () {
		animator = GetComponent<Animator>();

		initialPosition = transform.position;
		initialRotation = transform.rotation;

		shownGadgets = new List<GameObject>();
		shownParticles = new List<ParticleSystem>();

		// Menu mode sets the art only; gadgets and blinking setup wait for StartGame.
		SetCartArt(true);

		if(onLandParticlePrefab != null) {
			onLandParticleTransform = ((GameObject)Instantiate(onLandParticlePrefab, transform.position, transform.rotation)).transform;
			onLandParticle = onLandParticleTransform.GetComponentInChildren<ParticleSystem>();
		}

		if(onCollisionParticlePrefab != null) {
			onCollisionParticleTransform = ((GameObject)Instantiate(onCollisionParticlePrefab, transform.position, transform.rotation)).transform;
			onCollisionParticle = onCollisionParticleTransform.GetComponentInChildren<ParticleSystem>();
		}

		if(groundedParticlePrefab != null) {
			groundedParticleTransform = ((GameObject)Instantiate(groundedParticlePrefab, transform.position, transform.rotation)).transform;
			groundedParticle = groundedParticleTransform.GetComponentInChildren<ParticleSystem>();
		}
		
		GameManager.onStartGame += StartGame;
	}

	/// <summary>
	/// Handlers must be removed here because the player and the static GameManager event outlive
	/// this cart.
	/// </summary>
	protected virtual void OnDestroy() {
		if(playerController != null) {
			playerController.onLand -= OnLand;
			playerController.onFall -= OnFall;
			playerController.onJump -= OnJump;
			playerController.onCollision -= OnCollision;
		}

		GameManager.onStartGame -= StartGame;
	}

	protected virtual void StartGame() {
		SetCartArt(false);
	}

	private void OnEnable () {
		// Re-picks the art and gadgets whenever the store shows the cart, as purchases may have
		// changed.
		if( GameManager.instance.CurrentState == GameManager.GameState.Menu ) {
			SetCartArt(false);
		}
	}
	
	//finds out which cart to set the in-game object to
	private void SetCartArt (bool forMenu = false) {

		// Without the IAP handler the cart keeps its default art, globalCartIndex stays unchanged
		// and no gadgets are shown.
		InAppPurchaseHandler iapHandler = InAppPurchaseHandler.Instance;

		//iapHandler might not be present
		if( !iapHandler ) {
			return;
		}

		//check through IAPs
		int cartIndex = 0;
		// The first active IAP in array order wins; only indices 0 to 2 have an animator state, so
		// a fourth name never changes the art but still shifts globalCartIndex.
		for(; cartIndex < cartIapNames.Length; cartIndex++) {

			IAP iap = iapHandler.GetIAP(cartIapNames[cartIndex]);
			//if we find an active cart IAP, set our animator to the appropriate gfx
			if(iap != null && iap.Active) {
				if(cartIndex == 0) {
					animator.Play (cart1ID);
				}
				if(cartIndex == 1) {
					animator.Play (cart2ID);
				}
				if(cartIndex == 2) {
					animator.Play (cart3ID);
				}
				break;
			}

		}

		// Each cart type owns a block of three consecutive indices, one per look in cartIapNames,
		// so Sneezy's second look maps to 3 + 1 = 4. If no cart IAP is active the loop ends with
		// cartIndex equal to cartIapNames.Length, so with three names the index lands one past the
		// type's block.
		if( this is CartSleepy ) {
			globalCartIndex = 0 + cartIndex;
		} else if ( this is CartSneezy ) {
			globalCartIndex = 3 + cartIndex;
		} else if ( this is CartHappy ) {
			globalCartIndex = 6 + cartIndex;
		} else if ( this is CartDopey ) {
			globalCartIndex = 9 + cartIndex;
		} else if ( this is CartDoc ) {
			globalCartIndex = 12 + cartIndex;
		} else if ( this is CartBashful ) {
			globalCartIndex = 15 + cartIndex;
		} else {
			globalCartIndex = 18 + cartIndex;
		}

		HideGadgets();

		PlayerController player = PlayerController.Instance;
		//we may internally be referring to the gfx object of a cart rather
		//than the actual player controlled one, which wouldn't have a play Controller component
		if( !player ) {
			return;
		}


		// Only one gadget is shown: the first active IAP in this order, even if several are owned.
		if(!forMenu) {
			//check if any gadget IAPs are active
			if(iapHandler.IsIAPActive("Double Jump")) {
				ShowGadget(player.iapData.doubleJumpPrefab);
			}
			else if(iapHandler.IsIAPActive("Brakes")) {
				ShowGadget(player.iapData.brakesPrefab);
			}
			else if(iapHandler.IsIAPActive("Jewel Stick")) {
				ShowGadget(player.iapData.jewelStickPrefab);
			}
			else if(iapHandler.IsIAPActive("Jumping Jello")) {
				ShowGadget(player.iapData.jelloJumpPrefab);
			}
			else if(iapHandler.IsIAPActive("Landing Boost")) {
				ShowGadget(player.iapData.landingBoostPrefab);
			}
			else if(iapHandler.IsIAPActive("Magic Jewel")) {
				ShowGadget(player.iapData.magicJewelPrefab);
			}
			else if(iapHandler.IsIAPActive("Magic Lens")) {
				ShowGadget(player.iapData.magicLensPrefab);
			}
			else if(iapHandler.IsIAPActive("Parachute")) {
				ShowGadget(player.iapData.parachutePrefab);
			}
			else if(iapHandler.IsIAPActive("Plow")) {
				ShowGadget(player.iapData.plowPrefab);
			}
			else if(iapHandler.IsIAPActive("Speed Demon")) {
				ShowGadget(player.iapData.speedDemonPrefab);
			}
			else if(iapHandler.IsIAPActive("Spike Wheels")) {
				ShowGadget(player.iapData.spikeWheelsPrefab);
			}
			else if(iapHandler.IsIAPActive("Steam Engine")) {
				ShowGadget(player.iapData.steamEnginePrefab);
			}
		}

		// Waits a frame so gadgets destroyed by HideGadgets are gone and new ones are in the
		// hierarchy before the renderer list is rebuilt; the list includes inactive children.
		if(!forMenu) {
			Delayer.DelayOneFrame( () => {
				spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
				StopBlinkingSprites();
			});
		}
	}

	public void ShowAllGadgets () {
		PlayerController player = (PlayerController)FindObjectOfType(typeof(PlayerController));
		ShowGadget(player.iapData.doubleJumpPrefab);
		ShowGadget(player.iapData.brakesPrefab);
		ShowGadget(player.iapData.jewelStickPrefab);
		ShowGadget(player.iapData.jelloJumpPrefab);
		ShowGadget(player.iapData.landingBoostPrefab);
		ShowGadget(player.iapData.magicJewelPrefab);
		ShowGadget(player.iapData.magicLensPrefab);
		ShowGadget(player.iapData.parachutePrefab);
		ShowGadget(player.iapData.plowPrefab);
		ShowGadget(player.iapData.speedDemonPrefab);
		ShowGadget(player.iapData.spikeWheelsPrefab);
		ShowGadget(player.iapData.steamEnginePrefab);
	}

	//hide all the gadgets we're carrying
	private void HideGadgets () {
		foreach(GameObject g in shownGadgets) {
			Destroy(g);
		}
		shownGadgets.Clear();
		shownParticles.Clear();
	}

	//show the IAP gadget we've picked coming out of the gate
	private void ShowGadget (GameObject prefab) {

		if(prefab == null) {
			return;
		}

		if(shownGadgets == null) {
			shownGadgets = new List<GameObject>();
		}
		
		if(shownParticles == null) {
			shownParticles = new List<ParticleSystem>();
		}
		
		// A prefab is placed once for every GadgetPosition whose name matches it, and none are
		// placed if no name matches.
		foreach(GadgetPosition position in gadgetPositions) {
			if(position.name == prefab.name) {
				GameObject obj = (GameObject)Instantiate(prefab);
				obj.name = prefab.name;
				obj.transform.parent = position.parent;
				Transform[] transforms = obj.GetComponentsInChildren<Transform>();
				foreach(Transform t in transforms) {
					// Nodes are matched by transform name; the first node with that name wins and
					// unmatched transforms keep the prefab's values.
					foreach(GadgetPosition.Node node in position.nodes) {
						if(node.nodeName == t.name) {
							t.localRotation = node.rotation;
							t.localPosition = node.position;
							t.localScale = node.scale;
							break;
						}
					}
				}
				shownGadgets.Add(obj);
				ParticleSystem[] particleSystems = obj.GetComponentsInChildren<ParticleSystem>();
				if(particleSystems.Length != 0) {
					shownParticles.AddRange(particleSystems);
				}
			}
		}
	}
	
	public void RotateWheels (float speed) {
		// Negated so a positive forward speed turns the wheels clockwise around Z; scaled by
		// rotateSpeed to give degrees per second used in LateUpdate.
		wheelSpeed = -speed * rotateSpeed;
	}
		
	private void LateUpdate () {

		// Exponential decay independent of frame rate: each second the wheel speed keeps 30% of
		// its value, so after 1s a speed of 100 drops to 30 and after 2s to 9. The decay runs even
		// while the cart is inactive, so menu and store carts spin down too.
		wheelSpeed *= Mathf.Pow(0.3f, Time.deltaTime);
		for(int i = 0; i < wheels.Length; i++) {
			wheels[i].Rotate(0f, 0f, wheelSpeed * Time.deltaTime);
		}
		
		// Everything below is gameplay-only particle handling; menu carts only spin their wheels.
		if(!isActive) {
			return;
		}
		
		if(playerController != null) {
			if(playerController.WasGrounded() == true) {
				// With the override on the subclass plays its own grounded effect and the normal
				// dust is off; otherwise the dust follows the cart while grounded.
				if(overrideParticles == true) {
					SetOverrideGroundedParticles(true);
					if(groundedParticle != null) {
						groundedParticle.enableEmission = false;
					}
				}
				else {
					if(groundedParticle != null) {
						groundedParticleTransform.position = transform.position;
						groundedParticle.enableEmission = true;
					}
					SetOverrideGroundedParticles(false);
				}
			}
			else {
				if(groundedParticle != null) {
					groundedParticle.enableEmission = false;
				}
				SetOverrideGroundedParticles(false);
			}
		}
	}

	public virtual void SetOverrideGroundedParticles (bool state) {

	}
	
	public virtual void Activate (Transform parent, Vector3 localPosition, Vector3 localEulerAngles) {
		//start playing landing animation so we're static on the gate
		animator.Play (landID);
		isActive = true;

		SetPosition(parent, localPosition, localEulerAngles);
	}
	
	public void SetPosition (Transform parent, Vector3 localPosition, Vector3 localEulerAngles) {
		transform.parent = parent;
		transform.localPosition = localPosition;
		transform.localEulerAngles = localEulerAngles;
	}
	
	public virtual void Deactivate () {
		specialCancel = true;
		overrideParticles = false;
		isActive = false;
		transform.parent = null;
		transform.position = initialPosition;
		transform.rotation = initialRotation;
		if(groundedParticle != null) {
			groundedParticle.enableEmission = false;
		}
		StopBeingPlayable();
	}
	
	/// <summary>
	/// Returns true only when this call attached the cart to the player.
	/// </summary>
	public virtual bool BecomePlayable (PlayerController playerController) {
	
		// Binds to only one player at a time; a second call returns false without subscribing,
		// which avoids doubled event handlers.
		if(this.playerController == null) {
			this.playerController = playerController;
			this.playerController.onLand += OnLand;
			this.playerController.onFall += OnFall;
			this.playerController.onJump += OnJump;
			this.playerController.onCollision += OnCollision;

			//break axle achievement
			MissionHandler.Instance.AddOrthogonalProgressA(13, globalCartIndex, true);

			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns true only if a player was attached; afterwards playerController is null so calling
	/// again does nothing.
	/// </summary>
	public virtual bool StopBeingPlayable () {
		if(playerController != null) {
			playerController.ResetOverrideValues();
			playerController.onLand -= OnLand;
			playerController.onFall -= OnFall;
			playerController.onJump -= OnJump;
			playerController.onCollision -= OnCollision;
			playerController = null;
			return true;
		}
			
		return false;
	}
	
	//lerp to the parent (in a cool way!)
	public void LerpToParent (Transform parent) {
		transform.parent = null;
		// Stops any running re-attach by name so two routines never fight over the transform.
		StopCoroutine("LerpToParentRoutine");
		StartCoroutine("LerpToParentRoutine", parent);
	}
	
	private IEnumerator LerpToParentRoutine (Transform parent) {

		// Starts on the physics step and advances by fixedDeltaTime, so the blend takes 0.25s of
		// physics time: with a 0.02s step that is 13 steps, the last overshooting past 1.
		yield return new WaitForFixedUpdate();

		float lerpValue = 0f;
		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;
		while(lerpValue < 1f) {
			lerpValue += Time.fixedDeltaTime / 0.25f;
			transform.position = Vector3.Lerp(pos, parent.position, lerpValue);
		    transform.rotation = Quaternion.Lerp(rot, parent.rotation, lerpValue);
			yield return new WaitForFixedUpdate();
		}
		
		// The loop can end with lerpValue above 1, so the final snap to zero local offset keeps
		// the cart exactly on the parent.
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}
	
	public virtual void Death (bool invertFall = false) {
		SoundManager.PlayDialog(fallSound, this, true);
		specialCancel = true;
		StartCoroutine(DeathRoutine(invertFall));
	}
	
	protected IEnumerator DeathRoutine(bool invertFall)
	{
		// Unsubscribes from the player first so jump, land and fall events can no longer override
		// the death animation.
		StopBeingPlayable();
		
		int invert = invertFall ? -1 : 1;

		animator.CrossFade(dieID, 0.3f);
		
		transform.parent = null;
		Vector3 pos = transform.position;
		float lerpValue = 0f;
		// The fall lasts one second of game time; the curves are sampled from 0 to about 1 and the
		// X curve is mirrored when invertFall is set.
		while(lerpValue < 1f) {
			lerpValue += Time.deltaTime;
			transform.position = pos + new Vector3(deathXPositionCurve.Evaluate(lerpValue) * invert, deathYPositionCurve.Evaluate(lerpValue));
			yield return null;
		}
		
		// Deactivate resets the cart to its Awake position and rotation and unparents it.
		Deactivate();
	}
	
	private void OnJump () {
		animator.CrossFade(jumpID, 0.1f);
	}
	
	private void OnLand () {
		animator.CrossFade(landID, 0.05f);

		if( !overrideParticles ) {
			if( onLandParticle != null ) {
				onLandParticleTransform.position = transform.position;
				onLandParticleTransform.rotation = transform.rotation;
				onLandParticle.Play();
			}
		}
	}
	
	private void OnFall () {
		animator.CrossFade(fallID, 0.3f);
	}
	
	private void OnCollision () {

		if(!overrideParticles) {
			if(onCollisionParticle != null) {
				onCollisionParticleTransform.position = transform.position;
				onCollisionParticleTransform.rotation = transform.rotation;
				onCollisionParticle.Play();
			}
		}
	}
	
	public bool IsActive () {
		return isActive;
	}
	
	public virtual Coroutine ActivateSpecial () { 
		return null; 
	}
	
	public void CancelSpecial () {
		//stop the current special
		specialCancel = true;
	}
	
	//used in the Character Editor (don't change)
	public void AddGadgetObject (Transform t) {
		// Appends by copying into a new array; gadgetPositions must already be non-null.
		List<GadgetPosition> gadgets = new List<GadgetPosition>();
		gadgets.AddRange(gadgetPositions);
		gadgets.Add(new GadgetPosition(t));
		gadgetPositions = gadgets.ToArray();
	}
	
	public void PlayGadgetParticle () {
		foreach(ParticleSystem p in shownParticles) {
			if(p.isPlaying) {
				continue;
			}
			p.Play();
		}
	}
	
	public void StopGadgetParticle () {
		foreach(ParticleSystem p in shownParticles) {
			p.Stop();
		}
	}

	public void ActivateGadgetNode (string nodeName, bool activate, float time = 0) {
		foreach(GameObject g in shownGadgets) {
			Transform node = g.transform.Find(nodeName);
			if(node) {
				node.gameObject.SetActive(activate);
				if(time > 0) {
					// After the delay the node is flipped back to the opposite of activate; a time
					// of zero leaves it as set.
					Delayer.DelaySeconds(time, ()=> {
						node.gameObject.SetActive(!activate);
					});
				}
			}
		}
	}
	
	public void GadgetAnimation (int animID, float crossfadeTime = 0) {
		foreach(GameObject g in shownGadgets) {
			Animator a = g.GetComponent<Animator>();
			if(a) {
				// A zero crossfade time means an instant switch with Play.
				if(crossfadeTime == 0) {
					a.Play(animID);
				} else {
					a.CrossFade(animID, crossfadeTime);
				}
			}
		}
	}
	
	public void BlinkSprites (AnimationCurve blinkCurve) {
		foreach(SpriteRenderer sr in spriteRenderers) {
			// Alpha follows the curve sampled at the absolute game time, so the caller's curve
			// should loop or wrap to keep blinking.
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, blinkCurve.Evaluate(Time.time));
		}
	}
	
	public void StopBlinkingSprites () {
		foreach(SpriteRenderer sr in spriteRenderers) {
			// Resets the full tint to white, not just alpha.
			sr.color = Color.white;
		}
	}

	protected void FreezeWorld(bool freeze) {

		// Null when nothing is subscribed, so the check avoids calling an empty event.
		if(freezeWorld != null) {
			freezeWorld(freeze);
		}
	}

	[System.Serializable]
	public class GadgetPosition {
		public GadgetPosition(Transform t) {
			name = t.name;
			Transform[] ts = t.GetComponentsInChildren<Transform>();
			nodes = new Node[ts.Length];

			// GetComponentsInChildren includes t itself, so the first node records the root's
			// local transform.
			for(int i = 0; i < nodes.Length; i++) {
				nodes[i] = new Node();
				nodes[i].position = ts[i].localPosition;
				nodes[i].scale = ts[i].localScale;
				nodes[i].rotation = ts[i].localRotation;
				nodes[i].nodeName = ts[i].name;
			}

			parent = t.parent;
		}

		public string name;
		public Node[] nodes;
		[System.Serializable]
		public class Node {
			public string nodeName;
			public Vector3 position = Vector3.zero;
			public Vector3 scale = Vector3.one;
			public Quaternion rotation = Quaternion.identity;
		}
		public Transform parent;
	}

	public delegate void SpecialEvent(bool freeze);

}
