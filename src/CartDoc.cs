using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Cart whose special is helicopter flight: holding a side of the screen or Space rises, releasing
/// drifts, and after "duration" the cart can only glide until it touches the ground.
/// </summary>
public class CartDoc : CartBase
{
	private bool buttonPressed;
	private bool sputtering;			//are we in the last few seconds of fuel?
	/// <summary>
	/// Set once f passes duration; from then on boosting only slows the fall.
	/// </summary>
	private bool descending;			//are we not allowed to boost any more?

	public Sounds sounds;
	[Serializable]
	public class Sounds
	{
		public string helicopterBegins;				// Spawn sound
		public string helicopterUp;					// Flight sound
		public string helicopterDown;				// Falling sound
		public string sputter;						// Sputter sound when near death
		public string helicopterEnds;				// Die sound
	}

	[SerializeField] float duration = 10.0f;
	[SerializeField] GameObject onSpecialActivateParticlePrefab;
	[SerializeField] GameObject onSpecialDeactivateParticlePrefab;
	[SerializeField] GameObject onSpecialLandParticlePrefab;
	[SerializeField] GameObject onSpecialCollisionParticlePrefab;
	[SerializeField] GameObject specialGroundedParticlePrefab;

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

	/// <summary>
	/// Picks the flight mode. useFreeFlight takes the hold-to-rise branch; otherwise flight is
	/// limited to a jump-based flutter when useFlutterJump is set.
	/// </summary>
	[SerializeField] bool useFlutterJump;
	[SerializeField] bool useFreeFlight;
	/// <summary>
	/// Height above the current module's max Y beyond which rising stops: the jump velocity cap
	/// drops to 0 and gravity becomes 0.
	/// </summary>
	[SerializeField] float maximumYThreshold = 5.0f;
	[SerializeField] float maximumJumpVelocity = 4.0f;
	/// <summary>
	/// With flutter jump, the upward velocity must fall below this before the second boost is
	/// allowed.
	/// </summary>
	[SerializeField] float flyGravityVelocityThreshold = -4.0f;
	/// <summary>
	/// Seconds before duration when sputtering starts and rising is no longer possible.
	/// </summary>
	[SerializeField] float warningTime = 1.0f;
	[SerializeField] ParticleSystem sputterParticles;

	[SerializeField] float overrideMinimumSpeed = -1.0f;
	[SerializeField] float overrideMaximumSpeed = -1.0f;
	[SerializeField] float overrideAcceleration = -1.0f;
	[SerializeField] float overrideDeceleration = -1.0f;
	[SerializeField] float overrideFriction = -1.0f;
	[SerializeField] float overrideJumpStrength = -1.0f;
	[SerializeField] float overrideFlyGravity = -1000.0f;
	[SerializeField] float overrideGravity = -1000.0f;
	[SerializeField] float overrideMaxFallSpeed = -1.0f;
	[SerializeField] float overrideJumpExtendTime = -1.0f;

	/// <summary>
	/// Both screen sides feed the same flag, so either side held counts as holding fly.
	/// </summary>
	void OnEnable()
	{
		InputManager.onRightSidePress += SetPress;
		InputManager.onRightSideRelease += SetRelease;
		InputManager.onLeftSidePress += SetPress;
		InputManager.onLeftSideRelease += SetRelease;
	}

	void OnDisable()
	{
		InputManager.onRightSidePress -= SetPress;
		InputManager.onRightSideRelease -= SetRelease;
		InputManager.onLeftSidePress -= SetPress;
		InputManager.onLeftSideRelease -= SetRelease;
	}

	void SetPress()
	{
		buttonPressed = true;
	}

	void SetRelease()
	{
		buttonPressed = false;
	}

	void Start()
	{
		if (onSpecialLandParticlePrefab != null)
		{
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
	}

	public override void Activate (Transform parent, Vector3 localPosition, Vector3 localEulerAngles)
	{
		base.Activate(parent, localPosition, localEulerAngles);
		animator.Play("SpecialInactive");
	}

	public override bool BecomePlayable(PlayerController playerController)
	{
		if (base.BecomePlayable(playerController))
		{
			this.playerController.onLand += OnSpecialLand;
			this.playerController.onFall += OnSpecialFall;
			this.playerController.onJump += OnSpecialJump;
			this.playerController.onCollision += OnSpecialCollision;
			return true;
		}

		// Stops sputter effects left over when the cart cannot become playable.
		sputterParticles.Stop();
		return false;
	}

	public override bool StopBeingPlayable()
	{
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
	
	public override Coroutine ActivateSpecial()
	{
		specialCancel = false;
		SoundManager.PlayDialog("SpecialStart",this,true);

		FlurryHandler.TrackGameEvent("ingame","SpecialMove_start_" + niceName,"n/a");

		return StartCoroutine(SpecialRoutine());
	}

	/// <summary>
	/// The timer counts real seconds here, and the loop continues past duration until the player is
	/// grounded, so the special never ends in mid-air unless cancelled.
	/// </summary>
	IEnumerator SpecialRoutine()
	{

		MissionHandler.Instance.AddOrthogonalProgressA((int) MetricType.UseAllSpecials,1,true);
		PlayerController plyc = PlayerController.Instance;

		plyc.parachuteBlocked = true;
		plyc.doubleJumpBlocked = true;
		overrideParticles = true;

		if( onSpecialActivateParticle != null )
		{
			onSpecialActivateParticleTransform.position = transform.position;
			onSpecialActivateParticle.Play();
		}

		animator.CrossFade("SpecialStart", 0.3f);

		//Start130_Doc_special_Heli_inRail
		SoundManager.PlaySoundEvent(sounds.helicopterBegins);
		//Start 136_Doc_special_Turbine_Down
		SoundManager.PlaySoundEvent(sounds.helicopterDown);

		descending = false;	//this goes true after "duration", unless they were landing

		// Waits one physics step before the loop; every later iteration also waits for
		// FixedUpdate, because the loop changes physics values on the player.
		yield return new WaitForFixedUpdate();
		float f = 0.0f;
		bool isFlying = false;
		bool isGliding = false;
		bool hasSpecialUse = false;
		bool chopperSoundPlaying = false;
		
		sputtering = false;	//this goes true 1 sec before the end of duration

		// Runs while time remains or while still airborne, and stops at once on cancel.
		while ((f < duration || plyc != null && !plyc.WasGrounded()) && !specialCancel)
		{
			if (plyc != null)
			{
				//prevent air control from helping you get higher
				plyc.AirFriction();
				// Recomputed each step because the current module changes as the cart moves along
				// the track.
				bool atMaximum = transform.position.y > plyc.GetCurrentModule().GetMaxYPosition() + maximumYThreshold;

				if (useFreeFlight)
				{
                    if (plyc.GetCurrentSpline() == null)
                    {
                        plyc.DoAirRotation();
                    }

					//Doc copter sounds

					//first, let's make sure the camera is on top of him 
					CartCamera.Instance.SetAlwaysGrounded( true );

					//before he runs out of juice, start up the PFFHHHTT FFFTTTTTT sounds
					if ( f > (duration - warningTime) && !sputtering)
					{
						sputtering = true;

						//turn down the chopper sound			
						SoundManager.StopSound(sounds.helicopterUp);
						SoundManager.PlaySoundEvent(sounds.helicopterDown);

						// need this for the loop-do!
						sputterParticles.Play();

						//chopper sounds off
						chopperSoundPlaying= false;
						SoundManager.PlayDialog("SpecialSputter",this,true);
					}

					//Once "duration" expires, we're now coasting down, we can't do any more jumps
					if (f > duration && !descending)
					{
						descending = true;
					}

					//in descent mode, we can only glide.	We can move from 1 to 2.	We can't go back up.
					if (descending == false)
					{
						//do you press and hold the button to keep boosting?
						if (Input.GetKey(KeyCode.Space) || buttonPressed == true)
						{
							//if we weren't going up	
							if (chopperSoundPlaying == false &&
								plyc.WasGrounded() == false &&
								sputtering == false)
							{	
								SoundManager.PlaySoundEvent(sounds.helicopterUp);
								
								//turn down the descent sound			
								SoundManager.StopSound(sounds.helicopterDown);
								chopperSoundPlaying = true;

								animator.SetBool("Rising", true);
							}

							// At the height cap the velocity cap is 0, so holding keeps altitude
							// rather than climbing further.
							plyc.SetMaximumJumpVelocity(atMaximum ? 0.0f : maximumJumpVelocity);
							plyc.ResetTimeSinceGrounded();
							isFlying = true;
							isGliding = false;
						}
						// otherwise, you're just drifting?
						else
						{
							//start the floating down sounds
							if ( chopperSoundPlaying == true && sputtering == false )
							{
								SoundManager.StopSound(sounds.helicopterUp);
								
								SoundManager.PlaySoundEvent(sounds.helicopterDown);

								chopperSoundPlaying = false;

								animator.SetBool("Rising", false);
							}

							// An infinite cap removes the upward velocity limit, so the normal
							// jump physics take over.
							plyc.SetMaximumJumpVelocity(float.PositiveInfinity);
							isFlying = false;
						}

						if ( plyc.WasGrounded() == true )
						{
							animator.SetBool("Rising", false);
						}
					}
					//we're definitely coasting down here, but we can still increase our fall speed if we need to
					else
					{
						plyc.SetMaximumJumpVelocity(float.PositiveInfinity);
						isFlying = false;

						// After duration, holding sets isGliding, which applies
						// overrideMaxFallSpeed below to slow the descent.
						if (Input.GetKey(KeyCode.Space) || buttonPressed == true)	//do you press and hold the button to keep boosting?
						{
							if( chopperSoundPlaying == false )
							{
								SoundManager.StopSound(sounds.helicopterUp);

								SoundManager.StopSound(sounds.helicopterDown);
								
								SoundManager.PlaySoundEvent(sounds.sputter);

								animator.SetBool("Rising", true);

								sputterParticles.Play();
							}	

							chopperSoundPlaying = true;
							
							isGliding = true;
							
							//cancel the superjump?
							plyc.ResetTimeSinceGrounded();
						}
						else
						{
							if (chopperSoundPlaying == true) 
							{
								SoundManager.StopSound(sounds.sputter);
								animator.SetBool("Rising", false);
								sputterParticles.Stop();
							}
							chopperSoundPlaying = false;
							isGliding = false;
						}
					}
				}
				else if (!plyc.WasGrounded())//if we're not grounded
				{
					if (isFlying)//and we're successfully holding the fly button
					{
						// Flight ends when the target velocity is reached or the button is let go,
						// so the cart can then fall freely from there.
						if (plyc.GetJumpingVelocity() >= maximumJumpVelocity //if we've reached our destination velocity, disable the maximum velocity so that we can slowly fall from there
							|| (!Input.GetKey(KeyCode.Space) && !buttonPressed))//or if we've let go (or the player has let go on mobile) of the button, disable the maximum velocity for free movement
						{
							plyc.SetMaximumJumpVelocity(float.PositiveInfinity);
							isFlying = false;
						}
					}
					else
					{
						//if we're going "up" but we've already done the flutter jump once
						if (useFlutterJump && hasSpecialUse == true
							&& f < duration //if we've expired, we can't go up anymore
							&& plyc.GetJumpingVelocity() < flyGravityVelocityThreshold)//we're far enough into the fall to allow this button to boost us
						{
							if (Input.GetKey(KeyCode.Space) || buttonPressed)//if we're holding the fly button
							{
								hasSpecialUse = false;
								plyc.SetMaximumJumpVelocity(maximumJumpVelocity);
								isFlying = true;
								isGliding = false;
							}
							else
							{
								isGliding = false;
							}
						}
						//if we're going "up" and we haven't used up the flutter jump, or if the flutter jump is disabled
						else if ((useFlutterJump && hasSpecialUse == false) || (useFlutterJump == false && plyc.GetJumpingVelocity() < 0))
						{
							if (Input.GetKey(KeyCode.Space) || buttonPressed)//if we're holding the fly button
							{
								isGliding = true;
							}
							else
							{
								isGliding = false;
							}
						}
						else
						{
							isGliding = false;
						}
					}
				}
				else//we're not going "up"
				{
					// Landing gives back the flutter use and clears the flight state.
					hasSpecialUse = true;
					isFlying = false;//reset if grounded, in case we gained jump height from rails etc instead of pressing the button
					isGliding = false;
				}

				// Reapplied every step because gravity and fall speed depend on the current flight
				// state; -1 max fall speed is passed whenever not gliding.
				plyc.SetOverrideValues(	overrideMinimumSpeed,
										overrideMaximumSpeed,
										overrideAcceleration,
										overrideDeceleration,
										overrideFriction,
										overrideJumpStrength,
										CalculateGravity(isFlying, isFlying && atMaximum),
										isGliding ? overrideMaxFallSpeed : -1.0f,
										overrideJumpExtendTime);
			}

			//you're still or again in the air, advance the timer
			f += Time.deltaTime;

			//for premature landings, we need to shut off all the helicopter sounds
			//you're back on the ground, so shut off all the sounds
			if ( plyc.WasGrounded() == true)
			{
				SoundManager.StopSound(sounds.sputter);
				SoundManager.StopSound(sounds.helicopterDown);
				SoundManager.StopSound(sounds.helicopterUp);
				chopperSoundPlaying = false;
			}

			yield return new WaitForFixedUpdate();
		}

		//don't forget to turn off the always grounded flag, otherwise you'll loop into the ground!	Idiot!
		CartCamera.Instance.SetAlwaysGrounded( false );

		//special's timer ran out or it was cancelled.	Kill the all engine sounds.	death sound will play seperately
		
		sputterParticles.Stop();

		SoundManager.StopSound(sounds.sputter);
		SoundManager.StopSound(sounds.helicopterDown);
		SoundManager.StopSound(sounds.helicopterUp);

		//Doc Copter Ending
		if (!specialCancel)
		{
			SoundManager.PlaySoundEvent(sounds.helicopterEnds);
		}

		//special ended, so cancel the flying animation
		animator.CrossFade("SpecialEnd", 0.3f);

		// Removes the velocity cap before the overrides are reset, so no flight limit is left on
		// the player.
		plyc.SetMaximumJumpVelocity(float.PositiveInfinity);
		plyc.ResetOverrideValues();
		plyc.parachuteBlocked = false;
		plyc.doubleJumpBlocked = false;
		if (onSpecialDeactivateParticle != null)

		{
			onSpecialDeactivateParticleTransform.position = transform.position;
			onSpecialDeactivateParticle.Play();
		}
		overrideParticles = false;

		if (!specialCancel)
		{
			SoundManager.PlayDialog("SpecialEnd",this,true);
		}
		specialCancel = false;


		Debug.Log("finished special move: " + name, this);
	}

	/// <summary>
	/// Order of checks matters: being at maximum overrides the flying gravity. For example,
	/// isFlying true with atMaximum true returns 0, not overrideFlyGravity.
	/// </summary>
	public float CalculateGravity(bool isFlying, bool atMaximum)
	{
		if (atMaximum)
			return 0.0f;

		if (isFlying)
			return overrideFlyGravity;
		return overrideGravity;
	}

	void OnSpecialJump()
	{
		animator.CrossFade(jumpID, 0.3f);
	}

	void OnSpecialLand()
	{
		animator.CrossFade(landID, 0.3f);
		if (overrideParticles && onSpecialLandParticle != null)
		{
			onSpecialLandParticleTransform.position = transform.position;
			onSpecialLandParticleTransform.rotation = transform.rotation;
			onSpecialLandParticle.Play();
		}
	}

	void OnSpecialFall()
	{
		animator.CrossFade(fallID, 0.3f);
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

	public override void SetOverrideGroundedParticles( bool state )
	{
		if( specialGroundedParticleTransform == null )
			return;

		if( state )
			specialGroundedParticleTransform.transform.position = transform.position;

		specialGroundedParticle.enableEmission = state;
	}
}
