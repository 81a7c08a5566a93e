/*
 * A score pickup that adds its score on the first entry, with the sound depending on whether its
 * value was raised. Besides direct contact, it can be collected by GetEaten or pulled in by
 * GetSuckedIn, whose fixed-step routine flies it to the sucker and then calls TriggerEnter with
 * the player's collider. Grow scales it up and multiplies its score. Activate restores the score,
 * scale and flags and stops running routines so the pickup can be reused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TriggerPickupScore : TriggerBase
{
	[SerializeField]
	private int score = 1;
	private bool sucked;
	private bool growing;
	private int originalScore;

    [System.Serializable]
    public class SoundEvents
    {
        public string pickup;
        public string bigPickup;
    }
    public SoundEvents sounds;

    private Animator animator;

	private void Awake()
	{
		originalScore = score;
		animator = GetComponent<Animator>();
	}

	public override void Activate()
	{
		base.Activate();
		hasTriggered = false;
		sucked = false;
		growing = false;
		score = originalScore;
		if (animator)
		{
			animator.enabled = true;
		}
		transform.localScale = Vector3.one;
		StopAllCoroutines();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		if (animator)
		{
			animator.enabled = false;
		}
	}

	public override bool TriggerEnter(Collider2D other)
	{
		if(hasTriggered)
		{
			return false;
		}

		hasTriggered = true;

		// Ends any suck or grow routine still running once the pickup has been collected.
		StopAllCoroutines();

		base.TriggerEnter(other);
		MissionHandler.Instance.AddProgress(16, 1);
		GameManager.instance.AddScore(score);
        // A Grow that changes the value picks bigPickup; for example, newValue 3 on a score of 1
        // gives 3 and the big sound.
        SoundManager.PlaySoundEvent(score == originalScore ? sounds.pickup : sounds.bigPickup);
		return true;
	}

	public override bool TriggerExit(Collider2D other)
	{
		base.TriggerExit(other);
		return false;
	}
	
	public void GetSuckedIn(Transform sucker, float suckForce, float startRandomForce = 0)
	{
		if(sucked)
		{
			return;
		}
		sucked = true;
		StartCoroutine(SuckRoutine(sucker, suckForce, startRandomForce));
	}
	
	private IEnumerator SuckRoutine(Transform sucker, float force, float startRandomForce = 0)
	{
		float speed = force;
		float t = 0;
		// With startRandomForce 0 the starting velocity is zero and the first loop is skipped.
		Vector3 vel = (Random.insideUnitSphere * startRandomForce) + (Vector3.up * startRandomForce) + (Vector3.right * startRandomForce);
		float diff = Vector3.Distance(transform.position, sucker.position);
		while (t < 0.2f && startRandomForce > 0)
		{
			// For up to 0.2 seconds, an inverse-square pull toward the sucker, using the distance
			// measured at the start, bends the random kick.
			vel += (sucker.position - transform.position).normalized / Mathf.Pow(diff, 2) * speed * Time.fixedDeltaTime;
			transform.position += vel * Time.fixedDeltaTime;
			t += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	    // The homing speed starts as the velocity component toward the sucker, which may be
	    // negative, then grows by force each fixed step until the pickup is within 0.5 units.
	    speed = Vector3.Dot(vel, (sucker.position - transform.position).normalized);
		while(diff > 0.5f)
		{
			diff = Vector3.Distance(transform.position, sucker.position);
			transform.position += (sucker.position - transform.position).normalized * speed * Time.fixedDeltaTime;
			speed += force;
			yield return new WaitForFixedUpdate();
		}
		TriggerEnter(PlayerController.Instance.collider2D);
	}

    public void GetEaten()
    {
        TriggerEnter(null);
    }

	public bool IsSucked
	{
		get
		{
			return sucked;
		}
	}

	public void Grow(float size, float time, float newValue)
	{
		if(growing)
		{
			return;
		}
		StartCoroutine(GrowRoutine(size, time, newValue));
	}
	
	private IEnumerator GrowRoutine(float size, float time, float newValue)
	{
		// growing is cleared only by Activate, so only the first Grow call takes effect until the
		// pickup is reactivated.
		growing = true;
		float t = 0;
		Vector3 targetScale = Vector3.one * size;
		float duration = time;
		Vector3 startScale = transform.localScale;
		// The cast truncates; for example, originalScore 2 with newValue 2.5 gives 5, and with 1.4
		// gives 2.
		score = (int)(originalScore * newValue);
		while(t < 1)
		{
			t += Time.deltaTime / duration;
			transform.localScale = Vector3.Lerp(startScale, targetScale, t);
			yield return 0;
		}
		transform.localScale = targetScale;
	}
}
