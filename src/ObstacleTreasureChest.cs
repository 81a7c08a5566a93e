/*
 * Chest obstacle that, when opened, spills scoreValue items from a named pool and pulls score
 * pickups toward the player. A cart that lands on it while falling opens it, completes the chest
 * tutorial and bounces; other cart contacts knock it away and open it only if the player
 * auto-opens chests. A Dopey character, or a call with no collider that asks for score, opens it
 * without setting hasTriggered. Open pays out once per activation through givenScore, and
 * Deactivate deactivates each spawned item still referenced.
 */
using Fabric;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObstacleTreasureChest : ObstacleBase
{
	private Animator animator;
	private bool givenScore = false;
	
	[SerializeField]
	private float bigJumpStrength;
	[SerializeField]
	private float autoJumpStrength;
	[SerializeField]
	private float jumpJuice;
	[SerializeField]
	private GameObject[] wingObjects;
	[SerializeField]
	private string contentPoolName;
	[SerializeField]
	private float contentSuckForce;
	[SerializeField]
	private float contentSpread;
	[SerializeField]
	private GameObject tutorialArrow;
	public SoundEvents soundsChest;

	private PoolBase pool;
	private PooledBase[] pooledContent;

	private Transform chestRoot;

	public bool HasBeenOpened {
		get { return givenScore; }
	}

	[Serializable]
	public class SoundEvents {
		public string open;
		public string openFlying;
		public string bounce;
	}

	void Start()
	{
		animator = GetComponent<Animator>();
		pool = PoolManager.instance.GetPool(contentPoolName);
		chestRoot = transform.Find("Chest_Root");
	}

	public override void Activate()
	{
		base.Activate();

		// Sized by scoreValue (10 by default) so Open can record each spawned item for cleanup in
		// Deactivate.
		pooledContent = new PooledBase[scoreValue];

		if (animator != null)
		{
			animator.enabled = true;
			animator.Play("TreasureChestClosed");
		}

		givenScore = false;
        tutorialArrow.SetActive(!SaveManager.instance.HasValue("ChestTutorialCompleted"));
    }

	public override void Deactivate()
	{
		base.Deactivate();

		chestRoot.position = Vector3.zero;
        
		foreach (PooledBase pooledBase in pooledContent)
		{
			if (pooledBase != null)
			{
				pooledBase.Deactivate();
			}
		}

		if (animator != null)
		{
			animator.enabled = false;
		}
	}

	public void SetFlyingState(bool state)
	{
		// Animator layer 1 is switched fully on or off along with the wing objects.
		animator.SetLayerWeight(1, state ? 1 : 0);

		foreach(GameObject wing in wingObjects)
		{
			wing.SetActive(state);
		}
	}

	public override bool TriggerEnter(Collider2D other, bool giveScore = false)
	{
		if (hasTriggered || !isActive)
		{
			return false;
		}

		if (other != null)
		{
			CartObstacleHandler handler = other.GetComponent<CartObstacleHandler>();
			if (handler != null && handler.enabled)
			{
				// Set before branching, so the stomp or knock-away outcome happens only once per
				// activation.
				hasTriggered = true;
                tutorialArrow.SetActive(false);
				// Counts as a stomp only if the cart was airborne and moving downward.
				if (!handler.WasGrounded() && handler.GetJumpVelocity() < 0)
				{
					Open();
                    SaveManager.instance.CompleteTutorial("ChestTutorialCompleted");
					handler.ObstacleJump(bigJumpStrength, autoJumpStrength, jumpJuice);
					SoundManager.PlaySoundEvent(soundsChest.bounce);
				}
				else
				{
					StartCoroutine(DestructionRoutine());
					SoundManager.PlaySoundEvent("SFX/General/HitObstacle");
                    if(handler.GetPlayerController().AutoOpenChests) { 
                        Open();
                    }
				}

				return true;
			}
			else
			{
				DopeySpecialCharacter dopey = other.GetComponent<DopeySpecialCharacter>();
				if(dopey != null) {
					Open();
                    return true;
				}
			}
		}
		else if (giveScore)
		{
            Open();
            return true;
		}
		

		// Any other case, such as a collider with neither an enabled handler nor Dopey, returns
		// true without changing state.
		return true;
	}
	
	public void Open()
	{
		if (!givenScore)
		{

			// Checked before givenScore is set, so opening while the player is airborne also
			// counts the JumpChest mission.
			if (!PlayerController.Instance.WasGrounded())
			{
				MissionHandler.Instance.AddProgressA(MissionHandler.TaskType.JumpChest, 1);
			}
			givenScore = true;

			if(MissionHandler.Instance) {
				MissionHandler.Instance.AddProgress(MissionHandler.TaskType.Chest, 1);
				MissionHandler.Instance.AddProgress(MissionHandler.TaskType.OpenChests, 1);
			}
			SoundManager.PlaySoundEvent(soundsChest.open);

			// Each item starts at the chest; only TriggerPickupScore items are sent toward the
			// player using contentSuckForce and contentSpread, and other types are only
			// positioned.
			for (int i = 0; i < scoreValue; ++i)
			{
				PooledBase pooledBase = pool.GetPooledObject();
				pooledContent[i] = pooledBase;
				pooledBase.transform.position = transform.position;

				if(pooledBase is PooledTriggerBase) {
					PooledTriggerBase triggerBase = (PooledTriggerBase) pooledBase;
					TriggerBase trigger = triggerBase.triggerBase;
					if(trigger is TriggerPickupScore) {
						TriggerPickupScore score = (TriggerPickupScore) trigger;
						score.GetSuckedIn(PlayerController.Instance.transform, contentSuckForce, contentSpread);
					}
				}
			}
		}

		// Plays on every call, including repeat calls that skip the payout above.
		if (animator != null)
		{
			animator.Play("TreasureChestOpen");
		}
	}
	
	/// <summary>
	/// Hides the base GetEaten instead of overriding it, so a call through an ObstacleBase
	/// reference runs the base version, which reaches this class's TriggerEnter with giveScore and
	/// opens the chest.
	/// </summary>
	public void GetEaten()
	{
		if (!givenScore)
		{
			Open();
		}

		// Knocks the chest away even if it was already opened.
		StartCoroutine(DestructionRoutine());
	}
}
