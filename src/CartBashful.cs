/*
 * A cart whose special move swaps its visible model for a second one and, for a set time, makes
 * the player invincible with overridden movement values and a changed collision size. Start
 * creates the optional effect objects once, so later events only move and replay them.
 * BecomePlayable and StopBeingPlayable attach and detach the player's land, fall, jump and
 * collision events, which drive the special model's animator and effects. ActivateSpecial starts
 * SpecialRoutine, which raises a soft and then a hard alarm near the end and afterwards restores
 * every player setting it changed; specialCancel ends the loop early and skips the closing dialog.
 */
using System;
using System.Collections;

using UnityEngine;

public class CartBashful : CartBase
{
	[SerializeField] float duration = 10.0f;
	[SerializeField] Transform	normalRoot;
	[SerializeField] Transform	specialRoot;
	[SerializeField] Animator specialAnimator;
	[SerializeField] GameObject onSpecialActivateParticlePrefab;
	[SerializeField] GameObject onSpecialDeactivateParticlePrefab;
	[SerializeField] GameObject onSpecialLandParticlePrefab;
	[SerializeField] GameObject onSpecialCollisionParticlePrefab;
	[SerializeField] GameObject specialGroundedParticlePrefab;
	/// <summary>
	/// Passed to the player's SetCollisionRadius while the special runs; ResetCollisionRadius
	/// undoes it afterwards.
	/// </summary>
	[SerializeField] float specialCollisionHeight = -1.0f;
	[SerializeField] float specialCollisionWidth = -1.0f;

	[SerializeField] CameraShake bullLandCameraShake;
	[SerializeField] CameraShake bullRunCameraShake;

	[SerializeField] GameObject softAlarmObject;
	/// <summary>
	/// Seconds before the end of duration at which the soft alarm shows; with duration 10 and
	/// softAlarmTime 3 it appears once progress passes 0.7, about 7 seconds in.
	/// </summary>
	[SerializeField] float softAlarmTime;
	[SerializeField] GameObject hardAlarmObject;
	[SerializeField] float hardAlarmTime;

	/// <summary>
	/// These nine values go unchanged to SetOverrideValues in SpecialRoutine, so the defaults here
	/// (-1, and -1000 for gravity) are exactly what the player receives unless set in the
	/// inspector.
	/// </summary>
	[SerializeField] float overrideMinimumSpeed = -1.0f;
	[SerializeField] float overrideMaximumSpeed = -1.0f;
	[SerializeField] float overrideAcceleration = -1.0f;
	[SerializeField] float overrideDeceleration = -1.0f;
	[SerializeField] float overrideFriction = -1.0f;
	[SerializeField] float overrideJumpStrength = -1.0f;
	[SerializeField] float overrideGravity = -1000.0f;
	[SerializeField] float overrideMaxFallSpeed = -1.0f;
	[SerializeField] float overrideJumpExtendTime = -1.0f;

	public Sounds sounds;
	[Serializable]
	public class Sounds
	{
		public string bullSpawn;					// Spawn sound
		public string bullLoop;
		public string bullWarning;					// Before game over
		public string stopBullWarning;				// Stop before game over
		public string bullEnd;						// Die sound
		public string stopBullLoop;					// Stop before game over
	}

	//Activate instantiated stuff if found
	ParticleSystem onSpecialActivateParticle;
	Transform onSpecialActivateParticleTransform;
	ParticleSystem onSpecialDeactivateParticle;
	Transform onSpecialDeactivateParticleTransform;

	ParticleSystem onSpecialLandParticle;
	Transform onSpecialLandParticleTransform;

	ParticleSystem onSpecialCollisionParticle;
	Transform onSpecialCollisionParticleTransform;

	ParticleSystem specialGroundedParticle;
	Transform specialGroundedParticleTransform;

	void Start()
	{
		if (onSpecialLandParticlePrefab != null)
		{
			// The instance is not parented to the cart, so each handler moves it to the cart's
			// current position before playing it.
			onSpecialLandParticleTransform = ((GameObject)Instantiate(onSpecialLandParticlePrefab, transform.position, transform.rotation)).transform;
			onSpecialLandParticle = onSpecialLandParticleTransform.GetComponentInChildren<ParticleSystem>();
		}

		if (onSpecialCollisionParticlePrefab != null)
		{
			onSpecialCollisionParticleTransform = ((GameObject)Instantiate(onSpecialCollisionParticlePrefab, transform.position, transform.rotation)).transform;
			onSpecialCollisionParticle = onSpecialCollisionParticleTransform.GetComponentInChildren<ParticleSystem>();
		}

		if( specialGroundedParticlePrefab != null )
		{
			specialGroundedParticleTransform = ((GameObject)Instantiate(specialGroundedParticlePrefab, transform.position, transform.rotation)).transform;
			specialGroundedParticle = specialGroundedParticleTransform.GetComponentInChildren<ParticleSystem>();
		}

		if (onSpecialActivateParticlePrefab != null)
		{
			onSpecialActivateParticleTransform = ((GameObject)Instantiate(onSpecialActivateParticlePrefab, transform.position, transform.rotation)).transform;
			onSpecialActivateParticle = onSpecialActivateParticleTransform.GetComponentInChildren<ParticleSystem>();
		}

		if (onSpecialDeactivateParticlePrefab != null)
		{
			onSpecialDeactivateParticleTransform = ((GameObject)Instantiate(onSpecialDeactivateParticlePrefab, transform.position, transform.rotation)).transform;
			onSpecialDeactivateParticle = onSpecialDeactivateParticleTransform.GetComponentInChildren<ParticleSystem>();
		}
	
		if( softAlarmObject )
			softAlarmObject.SetActive(false);

		if( hardAlarmObject )
			hardAlarmObject.SetActive(false);

		// The normal model starts visible and the special model hidden; SpecialRoutine flips both
		// and flips them back when it ends.
		normalRoot.gameObject.SetActive(true);
		specialRoot.gameObject.SetActive(false);
	}

	public override bool BecomePlayable(PlayerController playerController)
	{
		// Handlers are only attached when the base accepts the player; StopBeingPlayable removes
		// the same four.
		if (base.BecomePlayable(playerController))
		{
			this.playerController.onLand += OnSpecialLand;
			this.playerController.onFall += OnSpecialFall;
			this.playerController.onJump += OnSpecialJump;
			this.playerController.onCollision += OnSpecialCollision;
			return true;
		}
		return false;
	}

	public override bool StopBeingPlayable()
	{
		// With no player controller nothing was attached, so it returns false without calling the
		// base.
		if (playerController != null)
		{
			playerController.onLand -= OnSpecialLand;
			playerController.onFall -= OnSpecialFall;
			playerController.onJump -= OnSpecialJump;
			playerController.onCollision -= OnSpecialCollision;
			
			base.StopBeingPlayable();
			
			return true;
		}
		return false;
	}
	
	public override void Activate (Transform parent, Vector3 localPosition, Vector3 localEulerAngles)
	{
		// Each activation resets which model is shown, so a reused cart begins with the normal
		// model.
		normalRoot.gameObject.SetActive(true);
		specialRoot.gameObject.SetActive(false);

		base.Activate(parent, localPosition, localEulerAngles);
	}

	public override Coroutine ActivateSpecial()
	{
		SoundManager.PlayDialog("SpecialStart",this,true);

		// The loop in SpecialRoutine stops as soon as specialCancel is true, so it is cleared
		// first to keep an earlier cancel from ending this run at once.
		specialCancel = false;

		FlurryHandler.TrackGameEvent("ingame","SpecialMove_start_" + niceName,"n/a");

		return StartCoroutine(SpecialRoutine());
	}

	IEnumerator SpecialRoutine()
	{
		MissionHandler.Instance.AddOrthogonalProgressA((int) MetricType.UseAllSpecials,0,true);
		PlayerController plyc = PlayerController.Instance;

		plyc.parachuteBlocked = true;
		plyc.jelloBlocked = true;
		// While grounded the rail sound is stopped and restarted around the isBull change; in the
		// air only the flag is set.
		if (plyc.WasGrounded())
		{
			plyc.StopRailSound();
			plyc.isBull = true;
			plyc.StartRailSound();
		}
		else
		{
			plyc.isBull = true;
		}

		normalRoot.gameObject.SetActive(false);
		specialRoot.gameObject.SetActive(true);
		// Lets OnSpecialLand and OnSpecialCollision play their effects only while the special
		// runs.
		overrideParticles = true;

		SoundManager.PlaySoundEvent(sounds.bullSpawn);
		SoundManager.PlaySoundEvent(sounds.bullLoop);

		if(onSpecialActivateParticle != null)
		{
			onSpecialActivateParticleTransform.position = transform.position;
			onSpecialActivateParticle.Play();
		}
			
		plyc.SetInvincibleState(true);
		plyc.SetOverrideValues( overrideMinimumSpeed,
							overrideMaximumSpeed,
							overrideAcceleration,
							overrideDeceleration,
							overrideFriction,
							overrideJumpStrength,
							overrideGravity,
							overrideMaxFallSpeed,
							overrideJumpExtendTime );

		plyc.SetCollisionRadius(specialCollisionHeight, specialCollisionWidth);

		bool softAlarmOn = false;
		bool hardAlarmOn = false;
		// f is progress from 0 to 1; adding deltaTime / duration each frame makes the loop last
		// about duration seconds.
		float f = 0;
		while (f < 1.0f && !specialCancel)
		{
			if( plyc.WasGrounded() )
			{
				CartCamera.Instance.ShakeCam(bullRunCameraShake);
			}

			// Raised at most once; with duration 10 and softAlarmTime 3 this fires when f passes 1
			// - 0.3 = 0.7.
			if( softAlarmObject && !softAlarmOn && ( f > (1-(softAlarmTime/duration)) ) )
			{
				softAlarmOn = true;
				//warning sound
				SoundManager.PlaySoundEvent(sounds.bullWarning);
				softAlarmObject.SetActive(true);
			}

			// Raised at most once; it plays the stop and end sounds and hides the soft alarm. With
			// hardAlarmTime 1 and duration 10 it fires past f = 0.9.
			if( hardAlarmObject && !hardAlarmOn && ( f > (1-(hardAlarmTime/duration)) ) )
			{
				hardAlarmOn = true;
				//bullloop			
				SoundManager.PlaySoundEvent(sounds.stopBullLoop);
				//warning sound
				SoundManager.PlaySoundEvent(sounds.stopBullWarning);
				//die sound
				SoundManager.PlaySoundEvent(sounds.bullEnd);

				hardAlarmObject.SetActive(true);
				if( softAlarmObject )
					softAlarmObject.SetActive(false);

			}

			f += Time.deltaTime / duration;
			yield return null;
		}

		// Cleanup runs after both a timeout and a cancel, undoing invincibility, overrides and
		// collision size.
		plyc.SetInvincibleState(false);
		plyc.ResetOverrideValues();
		plyc.ResetCollisionRadius();

		if(onSpecialDeactivateParticle != null)
		{
			onSpecialDeactivateParticleTransform.position = transform.position;
			onSpecialDeactivateParticle.Play();
		}

		overrideParticles = false;
		
		if( softAlarmObject )
			softAlarmObject.SetActive(false);

		if( hardAlarmObject )
			hardAlarmObject.SetActive(false);

		//bullloop			
		SoundManager.PlaySoundEvent(sounds.stopBullLoop);
		//warning sound
		SoundManager.PlaySoundEvent(sounds.stopBullWarning);
		normalRoot.gameObject.SetActive(true);
		specialRoot.gameObject.SetActive(false);
		plyc.jelloBlocked = false;
		plyc.parachuteBlocked = false;
		if (plyc.WasGrounded())
		{
			plyc.StopRailSound();
			plyc.isBull = false;
			plyc.StartRailSound();
		}
		else
		{
			plyc.isBull = false;
		}
		
		// The closing dialog plays only when time ran out; the flag is then cleared for the next
		// activation.
		if (!specialCancel)
		{
			SoundManager.PlayDialog("SpecialEnd",this,true);
		}
		specialCancel = false;

		Debug.Log("finished special move: " + name, this);

	}

	void OnSpecialJump()
	{
		specialAnimator.CrossFade(jumpID, 0.3f);
	}

	void OnSpecialLand()
	{
		specialAnimator.CrossFade(landID, 0.3f);
		// The camera shake and land effect happen only during the special and only if the land
		// prefab was set.
		if (overrideParticles && onSpecialLandParticle != null)
		{
			CartCamera.Instance.ShakeCam(bullLandCameraShake);
			onSpecialLandParticleTransform.position = transform.position;
			onSpecialLandParticleTransform.rotation = transform.rotation;
			onSpecialLandParticle.Play();
		}

	}

	void OnSpecialFall()
	{
		specialAnimator.CrossFade(fallID, 0.3f);
	}

	void OnSpecialCollision()
	{
		if (overrideParticles && onSpecialCollisionParticle != null)
		{
			onSpecialCollisionParticleTransform.position = transform.position;
			onSpecialCollisionParticleTransform.rotation = transform.rotation;
			onSpecialCollisionParticle.Play();
		}
	}

	/// <summary>
	/// Returns early when no grounded prefab was set; the emitter is moved to the cart only when
	/// turned on, and emission is then set to state.
	/// </summary>
	public override void SetOverrideGroundedParticles( bool state )
	{
		if( specialGroundedParticleTransform == null )
			return;

		if( state )
			specialGroundedParticleTransform.transform.position = transform.position;

		specialGroundedParticle.enableEmission = state;
	}
}
