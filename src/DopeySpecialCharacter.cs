/*
 * Drives a companion character that skates along module splines near the player and jumps on
 * either screen-side press or on Space. While it holds a ModuleSpline, FixedUpdate moves it by the
 * parameter passedTime and steers its speed toward a point playerPositionOffset ahead of the
 * player. Without a spline it flies ballistically and looks for a spline to land on in the
 * player's current or next module. CalculateMovement advances the parameter and hands over to
 * another spline at the end, LateUpdate eases the rotation, and Update starts Death after a deep
 * fall.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class DopeySpecialCharacter : MonoBehaviour
{
    /// <summary>
    /// Death sets this flag, and Update checks it so that Death runs only once.
    /// </summary>
    public bool isDying { get; set; }
    /// <summary>
    /// This is true from SetPosition until 1.5 s after death.
    /// </summary>
    public bool isLiving { get; private set; }
    [SerializeField] private CameraShake landCameraShake;
    [SerializeField] private CameraShake deathCameraShake;
    [SerializeField]
    private float playerPositionOffset = 7f;
    [SerializeField]
    private float playerPositionOffsetSpeed = 4f;

    [SerializeField]
    private float minimumSpeed = 0.1f;

    [SerializeField]
    private float maximumSpeed = 5;

    [SerializeField]
    private float acceleration = 1;

    [SerializeField]
    private float deceleration = .5f;

    /// <summary>
    /// This is per-second retention: speed is multiplied by friction^deltaTime, so .95 loses 5% per
    /// second whatever the step size.
    /// </summary>
    [SerializeField]
    private float friction = .95f;

    [SerializeField]
    private float rotationSpeed = 14;

    [SerializeField]
    private float airRotationSpeed = 8;

    [SerializeField]
    private float jumpStrength = 14;

    [SerializeField]
    private float gravity = 20;
    

    private ModuleSpline currentSpline;
    /// <summary>
    /// Parameter on currentSpline, normally 0..1; CalculateMovement carries any excess past 1 onto
    /// the next spline.
    /// </summary>
    private float passedTime;
    private Vector3 lastPosition;
    private Vector3 velocity;

    private float jumpingVelocity;
    private float currentSpeed;
    private float currentClampedParam;

    /// <summary>
    /// Scratch transform for reading spline orientations and building flight rotations; it is
    /// created in Start and destroyed in OnDestroy.
    /// </summary>
    private Transform referenceTransform;

    private bool wasGrounded;
    private float airTime;
    /// <summary>
    /// DoJump sets this between steps and every FixedUpdate clears it at the end, so a press is
    /// used by at most one fixed step.
    /// </summary>
    private bool jump;

    private Animator animator;

    public Sounds sounds;
    [System.Serializable]
    public class Sounds
    {
        public string jump;
        public string land;
        public string death;
        public string skate;
    }

    

    #region Unity Functions

    void Awake()
    {
        InputManager.onRightSidePress += DoJump;
        InputManager.onLeftSidePress += DoJump;

        GameManager.onStartGame += StartGame;

        animator = GetComponentInChildren<Animator>();
    }

    void OnDestroy()
    {
        InputManager.onRightSidePress -= DoJump;
        InputManager.onLeftSidePress -= DoJump;
		GameManager.onStartGame -= StartGame;
        if (referenceTransform != null)
        {
            Destroy(referenceTransform.gameObject);
        }
    }

    void Start()
    {
        referenceTransform = new GameObject("ReferenceTransform").transform;
    }
    
    void StartGame()
    {
    }

    /// <summary>
    /// The grounded branch runs first and may drop the spline on a jump or at a dead end, and then
    /// the airborne branch below runs in the same step.
    /// </summary>
    void FixedUpdate()
    {
        if (currentSpline != null)
        {
            if (jump)
            {
                // wasGrounded stays true so that the airborne branch applies the jump impulse in
                // this same step.
                wasGrounded = true;
                currentSpline = null;
                animator.Play("Jump");
                SoundManager.StopSound(sounds.skate);
            }
            else
            {
                airTime = 0;

                referenceTransform.rotation = currentSpline.GetSpline().GetOrientationOnSpline(passedTime);
                // The dot measures how far the spline's up leans along world x; its sign picks
                // acceleration or deceleration and its size scales that term.
                float dot = Vector3.Dot(referenceTransform.up, Vector3.right);

                // On a flat spline (dot 0), 2 units short of the target point with the default
                // offset speed 4, speed grows by 8 per second before friction and clamping.
                currentSpeed += Time.deltaTime * ((dot > 0 ? acceleration : deceleration) * dot + (PlayerController.Instance.transform.position.x + playerPositionOffset - transform.position.x) * playerPositionOffsetSpeed);
                currentSpeed *= Mathf.Pow(friction, Time.deltaTime);
                // With the defaults, speed is held between 0.1 and 5, so the character never stops
                // or reverses on a spline.
                currentSpeed = Mathf.Clamp(currentSpeed, minimumSpeed, maximumSpeed);

                jumpingVelocity = 0;

                // Do movement on spline
                CalculateMovement();

                // Set position on spline
                if (currentSpline != null)
                {
                    // Mathf.Repeat maps the parameter into [0,1) for sampling, and passedTime
                    // itself keeps its value.
                    currentClampedParam = WrapValue(passedTime, 0, 1f);
                    transform.position = currentSpline.GetSpline().GetPositionOnSpline(currentClampedParam);

                    if (Time.deltaTime > 0)
                    {
                        // Velocity is taken from the change in position, and the flight code
                        // inherits it when the spline is left.
                        velocity = (transform.position - lastPosition) / Time.deltaTime;
                    }

                    wasGrounded = true;
                }
            }
        }

        if (currentSpline == null)
        {
            // The jump keeps the whole ground speed as horizontal speed, so velocity (3,4) gives x
            // = 5, and the character then rises at jumpStrength.
            if (wasGrounded && jump)
            {
                jumpingVelocity = jumpStrength;
                velocity.x = velocity.magnitude;
                SoundManager.PlaySoundEvent(sounds.jump);
                currentSpline = null;
                wasGrounded = false;
            }

            // Simple Euler step: gravity lowers jumpingVelocity, then position moves by velocity.x
            // and jumpingVelocity times the step.
            jumpingVelocity -= gravity * Time.deltaTime;
            transform.position += (Vector3.right * velocity.x + Vector3.up * jumpingVelocity) * Time.deltaTime;

            bool landed = false;

            // Try to find spline again
            currentSpline = PlayerController.Instance.GetCurrentModule().GetSpline(transform.position, lastPosition, ref passedTime, true);
            // The current module is tried first and the next module second; passedTime goes in by
            // ref so the lookup can set the landing parameter.
            if (currentSpline == null)
            {
                currentSpline = PlayerController.Instance.GetNextModule().GetSpline(transform.position, lastPosition, ref passedTime, true);
            }
            

            // Check if new spline was found
            if (currentSpline)
            {
                currentClampedParam = WrapValue(passedTime, 0, 1f);
                transform.position = currentSpline.GetSpline().GetPositionOnSpline(currentClampedParam);
                wasGrounded = true;
                landed = true;

                animator.Play("Land");
                SoundManager.PlaySoundEvent(sounds.land);
                SoundManager.PlaySoundEvent(sounds.skate);
                CartCamera.Instance.ShakeCam(landCameraShake);
                airTime = 0;
            }

            if (!landed)
            {
                airTime += Time.deltaTime;
                // wasGrounded survives 0.1 s of flight, so a jump pressed just after leaving a
                // spline still counts.
                if (wasGrounded && airTime >= .1f)
                {
                    wasGrounded = false;
                }
            }
        }

        // lastPosition feeds the next velocity estimate, and the spline lookups receive it
        // together with the new position.
        lastPosition = transform.position;
        jump = false;
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            DoJump();
        }

        // Death starts once the character is 8 units below the current module's minimum y; isDying
        // prevents repeats.
        if (transform.position.y < PlayerController.Instance.GetCurrentModule().GetMinYPosition() - 8f && !isDying)
        {
            Death();
        }
    }

    void LateUpdate()
    {
        // Check if we're on a spline or in air
        if (currentSpline != null)
        {
            // The rotation eases toward the spline instead of snapping; at 60 fps with speed 14,
            // each frame closes about 23% of the gap.
            transform.rotation = Quaternion.Lerp(transform.rotation, currentSpline.GetSpline().GetOrientationOnSpline(currentClampedParam), Time.deltaTime * rotationSpeed);
        }
        else
        {
            if (!wasGrounded) // Don't tilt while landing
            {
                // The flight direction is built in the scratch transform, whose rotation is
                // restored afterwards; jumpingVelocity 10 aims along (1,1,0), 45° up.
                Quaternion original = referenceTransform.rotation;
                referenceTransform.forward = Vector3.right + Vector3.up * jumpingVelocity * .1f;

                transform.rotation = Quaternion.Lerp(transform.rotation, referenceTransform.rotation, Time.deltaTime * airRotationSpeed);
                referenceTransform.rotation = original;
            }
        }
    }

    #endregion Unity Functions


    #region Calculation Functions

    void CalculateMovement()
    {
        // length comes from the starting spline, and the code below uses it to turn the leftover
        // parameter into the new spline's parameter.
        float length = currentSpline.GetSpline().Length;

        // The parameter step is distance over length, so speed 5 on a 50-unit spline adds 0.1 per
        // second.
        passedTime += currentSpeed / currentSpline.GetSpline().Length * Time.deltaTime;
        while (passedTime > 1f)
        {
            // A spline whose end matches neither module's end position is left at its end, and the
            // character flies off from there.
            if (currentSpline.GetSpline().GetPositionOnSpline(1) != PlayerController.Instance.GetCurrentModule().GetEndPosition() &&
                currentSpline.GetSpline().GetPositionOnSpline(1) != PlayerController.Instance.GetNextModule().GetEndPosition())
            {
                currentSpline.DopeySpecialDeactivate();
                currentSpline = null;
                SoundManager.StopSound(sounds.skate);

                // The launch follows the last sampled direction, so forward.y 0.5 at velocity.x 8
                // gives 4 upward.
                jumpingVelocity = referenceTransform.forward.y * velocity.x;
                break;
            }

            // Only the overshoot carries over, so 1.2 becomes 0.2.
            passedTime -= 1;
            if (passedTime > 0 && currentSpline != null)
            {
                // Pick next spline; a spline from the lookup sets passedTime as its own parameter.
                bool lookedUp = false;
                // A current-module spline hands over to the next module, and a next-module spline
                // hands over to the current module, first through FindIntersectingSpline and then
                // through a position lookup.
                if(currentSpline.module == PlayerController.Instance.GetCurrentModule())
                {
                    currentSpline = PlayerController.Instance.GetNextModule().FindIntersectingSpline(currentSpline);
                    if (currentSpline == null)
                    {
                        currentSpline = PlayerController.Instance.GetNextModule().GetSpline(transform.position, lastPosition, ref passedTime, false);
                        lookedUp = true;
                    }
                }
                else
                {
                    currentSpline = PlayerController.Instance.GetCurrentModule().FindIntersectingSpline(currentSpline);
                    if (currentSpline == null)
                    {
                        currentSpline = PlayerController.Instance.GetCurrentModule().GetSpline(transform.position, lastPosition, ref passedTime, false);
                        lookedUp = true;
                    }
                }

                //Recalculate time for new spline

                if (currentSpline != null && !lookedUp)
                {
                    // The leftover is rescaled by the length ratio to keep the distance, so 0.2 of
                    // a 50-unit spline becomes 0.1 on a 100-unit spline.
                    passedTime = passedTime * length;
                    passedTime = passedTime / currentSpline.GetSpline().Length;
                }
            }
        }
    }
    

    float WrapValue(float v, float start, float end)
    {
        // Mathf.Repeat wraps into [start, end), so 1.25 with 0..1 gives 0.25.
        return Mathf.Repeat(v, end - start) + start;
    }

    #endregion Calculation Functions


    #region Public Interface

    public bool WasGrounded()
    {
        return wasGrounded;
    }

    private void Death()
	{
		isDying = true;
        
        SoundManager.PlaySoundEvent("Dialog/Dopey/SpecialEnd");
        SoundManager.PlaySoundEvent(sounds.death);
        SoundManager.StopSound(sounds.skate);
		
		// isLiving stays true, and the death shake waits, until 1.5 s after the fall is detected.
		Delayer.DelaySeconds(1.5f, delegate() {
			isLiving = false;
            CartCamera.Instance.ShakeCam(deathCameraShake);
		});
	}
    
    private void DoJump()
    {
        jump = true;
    }

    /// <summary>
    /// Same launch as a pressed jump, but applied at once and without the jump sound or animation.
    /// </summary>
    public void ObstacleJump()
    {
        jumpingVelocity = jumpStrength;
        velocity.x = velocity.magnitude;
        currentSpline = null;
        wasGrounded = false;
    }

    public float GetJumpingVelocity()
    {
        return jumpingVelocity;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public Vector3 GetVelocity()
    {
        return velocity;
    }
    
    public void SetPosition(Vector3 position)
    {
        isLiving = true;
        transform.position = position;
        currentSpline = null;
        // The character drops in with a small upward speed and 10 units/s more x speed than the
        // player, airborne until it finds a spline.
        jumpingVelocity = 2;
        velocity = PlayerController.Instance.GetVelocity() + Vector3.right * 10;
        lastPosition = position;
    }

    public void PlaceOnSpline(ModuleSpline spline, float time)
    {
        StartCoroutine(PlaceOnSplineRoutine(spline, time));
    }

	/// <summary>
	/// The placement happens after the next fixed step and overwrites any flight state that step
	/// produced.
	/// </summary>
	IEnumerator PlaceOnSplineRoutine(ModuleSpline spline, float time)
	{
		// We have to wait for some reason...
		yield return new WaitForFixedUpdate();
		currentSpline = spline;
		wasGrounded = true;
		//time this value between 0 to 1
		transform.position = spline.GetSpline().GetPositionOnSpline(time);
		passedTime = time;
	}
    #endregion Public Interface
}
