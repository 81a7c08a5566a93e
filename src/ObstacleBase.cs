/*
 * Base behaviour for track obstacles. Activate puts the obstacle back at the pose recorded in
 * Awake, or, when random is set, parks it offset by Constants.AWAY about half the time. A trigger
 * contact or GetEaten then runs TriggerEnter, which at most once per activation notifies the
 * cart's handler, adds mission progress and optional score, and starts DestructionRoutine. The
 * isActive and hasTriggered flags gate every TriggerEnter until the next Activate; subclasses
 * override the virtual methods and reuse these flags.
 */
using System.Collections;
using Fabric;
using UnityEngine;
using UnityEngine.SceneManagement;


public class ObstacleBase : MonoBehaviour
{
	[SerializeField]
	private bool random;
	
	// Properties
	public bool IsActive
	{
		get { return isActive; }
	}

	protected bool hasTriggered;
	protected bool isActive;

	protected Transform ownTransform;
	protected int scoreValue = 10;

	/// <summary>
	/// Filled in Awake from the local pose so that Activate can restore it; Awake must run before
	/// the first Activate.
	/// </summary>
	protected Vector3 initialPosition = Vector3.zero;
	protected Quaternion initialRotation = Quaternion.identity;

	[SerializeField]
	private AnimationCurve destructionXPositionCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(0.25f, 1.0f), new Keyframe(1.0f, 2.0f));
	[SerializeField]
	private AnimationCurve destructionYPositionCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(0.1f, 0.5f), new Keyframe(1.0f, -20.0f));
	[SerializeField]
	private float knockDist = 0.3f;
	[SerializeField]
	private Vector3 knockRotation = new Vector3(0, 0, 300);

	void Awake() {
		ownTransform = transform;
		initialPosition = ownTransform.localPosition;
		initialRotation = ownTransform.localRotation;
	}

	public virtual void Activate()
	{
		// With random off the obstacle is always placed; with random on, Random.value >= 0.5
		// places it, and otherwise it stays inactive and moved away by Constants.AWAY.
		if(!random || random && Random.value >= 0.5f) {
			isActive = true;
			hasTriggered = false;

			ownTransform.localPosition = initialPosition;
			ownTransform.localRotation = initialRotation;
		} else {
			isActive = false;
			hasTriggered = false;

			ownTransform.localPosition = initialPosition - Constants.AWAY;
			ownTransform.localRotation = initialRotation;
		}
	}

	public virtual void Deactivate() {
		isActive = false;
	}

	public virtual bool TriggerEnter(Collider2D other, bool giveScore = false)
	{
		if (hasTriggered || !isActive)
		{
			return false;
		}

		if (other != null)
		{
			CartObstacleHandler handler = other.GetComponent<CartObstacleHandler>();
			if (handler != null)
			{
				if (!handler.enabled)
				{
					return false;
				}

				handler.HandleCollision(this);
				
				SoundManager.PlaySoundEvent("SFX/General/HitObstacle");
			}
		}

		// Spline movers, which reach this code through base.TriggerEnter, and treasure chests add
		// no generic Obstacle mission progress here.
		if(this is ObstacleSplineMovement == false && this is ObstacleTreasureChest == false) {
			MissionHandler.Instance.AddProgress(MissionHandler.TaskType.Obstacle, 1);
		}

		hasTriggered = true;

		StartCoroutine(DestructionRoutine());

		if (giveScore)
		{
			GameManager.instance.AddScore(scoreValue);
		}

		return true;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		TriggerEnter(other);
	}

	/// <summary>
	/// Runs for about one second of frame time: curveValue grows by deltaTime until it reaches 1,
	/// and each frame the obstacle spins by -knockRotation*deltaTime and sits at its hit position
	/// plus (xCurve(t)*hitSpeed*knockDist, yCurve(t)). With the default curves and hitSpeed 10, the
	/// final offset is (2*10*0.3, -20) = (6, -20).
	/// </summary>
	protected IEnumerator DestructionRoutine()
	{
		// The player's speed is sampled once at the hit, so later speed changes do not alter the
		// arc.
		float hitSpeed = PlayerController.Instance.GetVelocity().x;
		
		float curveValue = 0;
		Vector3 pos = ownTransform.position;

		while(curveValue < 1) {
			curveValue += Time.deltaTime;
			ownTransform.Rotate(-knockRotation * Time.deltaTime);
			Vector3 vec = new Vector3(destructionXPositionCurve.Evaluate(curveValue) * (hitSpeed*knockDist), destructionYPositionCurve.Evaluate(curveValue));

			ownTransform.position = pos + vec;

			yield return null;
		}

		// Rotation ends at identity, not at the stored initial rotation; Activate restores the
		// latter.
		ownTransform.rotation = Quaternion.identity;
	}

	public virtual void GetEaten() {
		TriggerEnter(null, true);
	}
}
