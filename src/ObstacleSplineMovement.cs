/*
 * Enemy obstacle that waits until the player is horizontally within its activation distance, then
 * travels along a spline at a rate tied to the player's horizontal velocity, and is knocked away
 * once it leaves the spline's 0..1 range. A cart landing on it while falling bounces the cart and
 * kills it, while any other cart contact goes to the handler as a collision; both paths count kill
 * missions. Each fresh activation alternates between two character models through a flag shared by
 * all instances. Externally set overrides replace speed, activation distance and start position
 * until Deactivate clears them, and CartBase.freezeWorld pauses movement.
 */
using UnityEngine;

public class ObstacleSplineMovement : ObstacleBase
{
	public ModuleSpline targetSpline;

	[SerializeField]
	private float movementSpeed = -1.0f;
	[SerializeField]
	private float normalizedStartPosition = 1.0f;
	[SerializeField]
	private float activationDistance = 5.0f;
	[SerializeField]
	private float bigJumpStrength;
	[SerializeField]
	private float autoJumpStrength;
	[SerializeField]
	private float jumpJuice;
	[SerializeField]
    private GameObject tutorialArrow;
	protected bool moving;
	
	private float passedTime;

	/// <summary>
	/// -1000 means no override: speed and passed time treat values below -500 as unset, while
	/// activation distance treats any negative value as unset.
	/// </summary>
	private float overrideMovementSpeed = -1000.0f;
	private float overrideActivationDistance = -1000.0f;
	private float overridePassedTime = -1000.0f;

	private PlayerController playerController;
	private Animator animator;
	
	private bool frozen = false;
	
	public GameObject grim;
	public GameObject hildy;

	/// <summary>
	/// Static, so the grim/hildy alternation runs across all enemies rather than per instance.
	/// </summary>
	private static bool showHildy = false;

	public SoundEvents soundsEnemy;
	[System.Serializable]
	public class SoundEvents
	{
		public string bounce;
		public string death;
	}

	void Start()
	{
		playerController = FindObjectOfType<PlayerController>();
		animator = GetComponentInChildren<Animator>();

		CartBase.freezeWorld += Freeze;
	}

	void OnDestroy() {
		// Unsubscribing stops the static event from calling Freeze on a destroyed instance.
		CartBase.freezeWorld -= Freeze;
	}

	public override void Activate()
	{
		// Toggled only when the enemy was not already active, so repeated Activate calls on a live
		// enemy do not swap its model.
		if (!isActive)
		{
			showHildy = !showHildy;
		}
		
		base.Activate();

		if(animator) {
			animator.enabled = true;
			animator.Play("Idle");
		}

		moving = false;

		frozen = false;

		// Starting position on the spline: an override from SetPassedTime wins, else
		// normalizedStartPosition (1 by default, the spline's end).
		passedTime = overridePassedTime >= -500.0f ? overridePassedTime : normalizedStartPosition;
		hildy.SetActive(showHildy);
		grim.SetActive(!showHildy);
		tutorialArrow.SetActive(!SaveManager.instance.HasValue("EnemyTutorialCompleted"));
	}

	public override void Deactivate()
	{
		base.Deactivate();

		ResetOverrideSettings();

		moving = false;

		if (animator)
		{
			animator.enabled = false;
		}
	}

	void FixedUpdate()
	{
		if (hasTriggered || !isActive || frozen)
		{
			return;
		}

		if(!moving) {
			// Once within range, moving latches true and the distance is not checked again until
			// the next Activate.
			if (Mathf.Abs(playerController.GetPosition().x - transform.position.x) < (overrideActivationDistance >= 0.0f ? overrideActivationDistance : activationDistance)) {
				moving = true;
			} else {
				return;
			}
		}

		// Converts player speed into normalized spline units by dividing by spline length.
		// Example: velocity 10, speed -1, length 50 and a 0.02 step give -0.004 per step, so from
		// 1 the enemy reaches 0 after 250 steps.
		passedTime += playerController.GetVelocity().x*(overrideMovementSpeed >= -500.0f ? overrideMovementSpeed : movementSpeed) / targetSpline.GetSpline().Length * Time.fixedDeltaTime;

		if (passedTime > 1.0f || passedTime < 0.0f) // Baby is outta sight
		{
			// Leaving the range takes the base path with no collider, which marks the enemy
			// triggered and knocks it away without mission kills or score.
			base.TriggerEnter(null, false);
		}
		else // Yay, we're still in the game!
		{
			ownTransform.position = targetSpline.GetSpline().GetPositionOnSpline(passedTime);
			ownTransform.rotation = targetSpline.GetSpline().GetOrientationOnSpline(passedTime);
		}
	}

	public override bool TriggerEnter(Collider2D other, bool giveScore = false)
	{
		if (hasTriggered || !isActive)
		{
			return false;
		}
		
		
		if (other != null) {
			CartObstacleHandler handler = other.GetComponent<CartObstacleHandler>();
			if (handler != null)
			{
				if (!handler.enabled)
				{
					return false;
				}

				if (playerController.isBull) {
					MissionHandler.Instance.AddProgressA(MissionHandler.TaskType.Obstacle, 1);
				}
				// Counts as a stomp only if the cart was airborne and its jump velocity is
				// downward.
				if(!handler.WasGrounded() && handler.GetJumpVelocity() < 0) {
					handler.ObstacleJump(bigJumpStrength, autoJumpStrength, jumpJuice);
					
					SoundManager.PlaySoundEvent(soundsEnemy.bounce);
                    SaveManager.instance.CompleteTutorial("EnemyTutorialCompleted");
                }
				else {
					handler.HandleCollision(this);
				}
				SoundManager.PlaySoundEvent(soundsEnemy.death);
				
				if (MissionHandler.Instance)
				{
					MissionHandler.Instance.AddProgress(MissionHandler.TaskType.Kill, 1);
					MissionHandler.Instance.AddProgress(MissionHandler.TaskType.Enemy, 1);
					MissionHandler.Instance.AddProgress(MissionHandler.TaskType.Thugs, 1);
					GameManager.instance.noKills = false;
				}
			}
		}

		// Reached for cart contacts and for calls with no collider such as GetEaten;
		// base.TriggerEnter then sets hasTriggered, starts the destruction and adds score when
		// giveScore is set.
		animator.Play("Die");
		tutorialArrow.SetActive(false);
		base.TriggerEnter(null, giveScore);

		return true;
	}

	public void SetOverrideSettings(float overrideMovementSpeed, float overrideActivationDistance)
	{
		this.overrideMovementSpeed = overrideMovementSpeed;
		this.overrideActivationDistance = overrideActivationDistance;
	}

	public void ResetOverrideSettings()
	{
		overrideMovementSpeed = -1000.0f;
		overrideActivationDistance = -1000.0f;
		overridePassedTime = -1000.0f;
	}

	public void SetPassedTime(float passedTime)
	{
		this.passedTime = passedTime;
		overridePassedTime = passedTime;
	}

	public override void GetEaten() {
		// isActive is forced so that an inactive enemy can still pass the guard in TriggerEnter
		// and be eaten for score.
		isActive = true;
		TriggerEnter(null, true);
	}
	
	private void Freeze(bool freeze)
	{
		frozen = freeze;
	}
}
