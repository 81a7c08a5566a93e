/*
 * Runs a cart's special move as a coroutine: ActivateSpecial clears specialCancel, plays the start
 * dialog, logs the event and returns the started SpecialRoutine. The routine makes the player
 * invincible, takes over the player controller and freezes the world. On each fixed step it drives
 * speed, and gravity while airborne, from curves over a normalized time t. Once t passes
 * cantJumpTimer the camera shakes, the world unfreezes and control returns, while the overrides
 * keep running until t reaches 1 or the move is cancelled. Afterwards it waits for ground, drops
 * invincibility and reports the distance travelled.
 */
using UnityEngine;
using System.Collections;

public class CartSneezy : CartBase
{
	
	/// <summary>
	/// Each loop adds Time.deltaTime / animationLength to t, so a value of 2 makes the move take
	/// twice as long.
	/// </summary>
	[SerializeField] private float animationLength = 1f;
    [SerializeField] private GameObject specialParticlePrefab;
	[SerializeField] private float speedValue = 20f;
	[SerializeField] private AnimationCurve speedCurve;
	[SerializeField] private AnimationCurve inAirGravityCurve;
	[SerializeField] private float gravityValue = 40f;
	/// <summary>
	/// This is a fraction of t, not seconds; with animationLength 1 and the default .3, the release
	/// comes about 0.3 s in.
	/// </summary>
	[SerializeField] private float cantJumpTimer = .3f;
	[SerializeField] private CameraShake sneezeCameraShake;
	
	protected int specialID = Animator.StringToHash("Base Layer.Special");
	
	public Sounds sounds;
	[System.Serializable]
	public class Sounds
	{
		public string sneeze;
	}
	
	public override Coroutine ActivateSpecial()
    {
        specialCancel = false;
        SoundManager.PlayDialog("SpecialStart", this, true);
        FlurryHandler.TrackGameEvent("ingame", "SpecialMove_start_" + niceName, "n/a");
        return StartCoroutine(SpecialRoutine());
    }

    private IEnumerator SpecialRoutine()
	{
        MissionHandler.Instance.AddOrthogonalProgressA((int) MetricType.UseAllSpecials, 6, true);
        float startPos = transform.position.x;
		
		yield return new WaitForFixedUpdate();
		
		PlayerController plyc = PlayerController.Instance;
		if(plyc != null)
		{
			plyc.SetInvincibleState(true);
			plyc.SetOverrideVelocity(Vector3.zero);
			plyc.OverridePlayerController(true, true);
		}
		
		animator.CrossFade(specialID,.3f);
		
		float t = 0;
		// inAir is read once at the start and can only turn false later, so touching ground during
		// the move ends the airborne handling for the rest of it.
		bool inAir = !plyc.WasGrounded();
		
		SoundManager.PlaySoundEvent(sounds.sneeze);
		
		bool shakeStarted = false;
		
		FreezeWorld(true);
		
		while (t < 1f && !specialCancel) {
			t += Time.deltaTime / animationLength;

			if(plyc.WasGrounded())
			{
				inAir = false;
			}
			if(inAir)
			{
				plyc.SetCurrentSpeed(speedCurve.Evaluate(t)*speedValue);
			}
			
			// Speed goes into the first two slots; the gravity slot gets the curve value only
			// while inAir and -1000 otherwise, like the other slots set to -1000.
			plyc.SetOverrideValues(speedCurve.Evaluate(t)*speedValue, speedCurve.Evaluate(t)*speedValue, -1000, -1000, -1000, -1000, inAir?inAirGravityCurve.Evaluate(t)*gravityValue:-1000, -1, -1);
			
			// shakeStarted makes this release happen once, on the first step past cantJumpTimer.
			if(t > cantJumpTimer && !shakeStarted)
			{
				CartCamera.Instance.ShakeCam(sneezeCameraShake);
				shakeStarted = true;
				FreezeWorld(false);
				plyc.OverridePlayerController(false, false);
				plyc.ResetTimeSinceGrounded();
			}
			
			yield return new WaitForFixedUpdate();
		}
		
		// A sneeze cancelled before it let the world go (the run ended) lets it go now.
		if(!shakeStarted)
		{
			FreezeWorld(false);
			plyc.OverridePlayerController(false, false);
		}
		plyc.ResetOverrideValues();
		
		// Invincibility lasts until the cart is grounded, unless the move is cancelled first.
		while(!plyc.WasGrounded() && !specialCancel)
		{
			yield return new WaitForFixedUpdate();
		}
		plyc.SetInvincibleState(false);
		
        SoundManager.PlayDialog("SpecialEnd", this, false);

        // Progress is the horizontal distance from startPos, which was taken before the first
        // fixed-step wait.
        MissionHandler.Instance.CompareProgressA(5, transform.position.x-startPos);
		
		Debug.Log("finished special move: "+name, this);
	}
}
