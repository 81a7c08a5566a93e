/*
 * Runs the Sleepy cart's dream special, in which the cart is swapped for a sleepwalking figure
 * that the player steers by tapping. For duration seconds of fixed steps, the coroutine takes over
 * the player controller and moves the player's transform directly: horizontal speed eases toward
 * xSpeed, gravity pulls down, and each press adds upward force, limited by the current module's
 * height bounds. Near the end, a soft alarm and then a hard alarm signal that the dream is ending.
 * Afterwards the controller is restored with the dream's last velocity. Static events announce the
 * dream's start and end to any listeners.
 */
using System.Collections;
using UnityEngine;

public class CartSleepy : CartBase
{
    [System.Serializable]
    public class Sounds
    {
        public string dreamStarts;
        
        public string dreamSong;
        public string stopDreamSong;
        
        public string jump;
        
        public string alarmTick;
        public string stopAlarmTick;
        public string alarmRing;
    };

    [SerializeField] private GameObject specialParticlePrefab;

    [SerializeField] private float gravity = 2;
    [SerializeField] private float maxFallSpeed = 5;
    [SerializeField] private float maxRiseSpeed = 8;
    [SerializeField] private float jumpForce = 12;
    [SerializeField] private float startJumpForce = 12;

    [SerializeField] private GameObject softAlarmObject;
    [SerializeField] private float softAlarmTime;
    [SerializeField] private GameObject hardAlarmObject;
    [SerializeField] private float hardAlarmTime;

    [SerializeField] private float duration = 8;

    [SerializeField] private float xSpeed = 5;


    [SerializeField] private GameObject puffParticlesPrefab;
    [SerializeField] private int particlePoolSize = 4;

    [SerializeField] private GameObject sleepwalkTransform;
    [SerializeField] private GameObject kartTransform;

    public Sounds sounds;
    private bool buttonJustPressed;
    private ParticleSystem[] puffParticles;
    /// <summary>
    /// Next slot in the puff particle pool, used in turn and wrapping round.
    /// </summary>
    private int lastParticleIndex;
    private Animator specialAnimator;

    protected int specialID = Animator.StringToHash("Base Layer.Special");
    
    public delegate void SleepySpecialEvent();
    public static event SleepySpecialEvent onDreamStart;
    public static event SleepySpecialEvent onDreamEnd;
    
    private void OnEnable()
    {
        // A press on either side of the screen counts.
        InputManager.onRightSidePress += SetPress;
        InputManager.onLeftSidePress += SetPress;
    }

    private void OnDisable()
    {
        InputManager.onRightSidePress -= SetPress;
        InputManager.onLeftSidePress -= SetPress;
    }

    private void SetPress()
    {
        // Consumed and cleared once per fixed step of the dream loop, so each press gives at most
        // one jump.
        buttonJustPressed = true;
    }

    private void Start()
    {
        sleepwalkTransform.SetActive(false);
        if (softAlarmObject)
        {
            softAlarmObject.SetActive(false);
        }

        if (hardAlarmObject)
        {
            hardAlarmObject.SetActive(false);
        }
        puffParticles = new ParticleSystem[particlePoolSize];
        for (int a = 0; a < puffParticles.Length; a++)
        {
            // Pool of puff effects, created once and reused in turn, one per jump.
            puffParticles[a] = ((GameObject)Instantiate(puffParticlesPrefab)).GetComponentInChildren<ParticleSystem>();
        }

        specialAnimator = sleepwalkTransform.GetComponent<Animator>();
    }

    protected override void StartGame()
    {
        // Restores the kart and clears the dream visuals and rotation for a new game.
        base.StartGame();
        sleepwalkTransform.SetActive(false);
        if (softAlarmObject)
        {
            softAlarmObject.SetActive(false);
        }

        if (hardAlarmObject)
        {
            hardAlarmObject.SetActive(false);
        }

        if (kartTransform)
        {
            kartTransform.SetActive(true);
        }

        transform.localRotation = Quaternion.identity;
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
        Debug.Log("started special move: " + name, this);

        if (onDreamStart != null)
        {
            onDreamStart();
        }

        var plyc = PlayerController.Instance;

        MissionHandler.Instance.AddOrthogonalProgressA((int) MetricType.UseAllSpecials, 5, true);
        int startScore = GameManager.instance.GetScore();

        yield return new WaitForFixedUpdate();

        SoundManager.PlaySoundEvent(sounds.dreamStarts);
        SoundManager.PlaySoundEvent(sounds.dreamSong);

        // Normal movement, sounds and cart swapping are switched off for the dream; most of these
        // are undone after the loop.
        plyc.StopSpeedShield();
        plyc.StopRailSound();
        plyc.COH.enabled = false;
        plyc.OverridePlayerController(true, true);
        plyc.HideFollowCart(true);
        plyc.AvailableForNewCart = false;
        plyc.SetGrounded(true);
        plyc.DismissSpaceJump();
        SoundManager.PlaySoundEvent(plyc.sounds.stopRail);

        float f = 0;

        kartTransform.SetActive(false);
        sleepwalkTransform.SetActive(true);
        transform.rotation = Quaternion.identity;
        // Keeps the player's current forward speed and starts with an upward kick of
        // startJumpForce.
        Vector2 speed = new Vector2(plyc.GetVelocity().x, startJumpForce);

        bool softAlarmOn = false;
        bool hardAlarmOn = false;

        while (f < 1 & !specialCancel)
        {
            // f runs from 0 to 1 over duration seconds; with duration 8 and softAlarmTime 2, the
            // tick starts once f passes 0.75, six seconds in.
            if (!softAlarmOn && f > 1f - softAlarmTime / duration)
            {
                softAlarmOn = true;
                SoundManager.PlaySoundEvent(sounds.alarmTick);
                if (softAlarmObject)
                {
                    softAlarmObject.SetActive(true);
                }
            }

            if (!hardAlarmOn && f > 1f - hardAlarmTime / duration)
            {
                // The ring replaces both the tick sound and the soft alarm object.
                hardAlarmOn = true;
                if (hardAlarmObject)
                {
                    hardAlarmObject.SetActive(true);
                }

                SoundManager.StopSound(sounds.alarmTick);
                SoundManager.PlaySoundEvent(sounds.alarmRing);
                if (softAlarmObject)
                {
                    softAlarmObject.SetActive(false);
                }
            }

            f += Time.fixedDeltaTime / duration;

            // Eases x speed toward xSpeed, closing roughly a fixedDeltaTime share of the gap each
            // step.
            speed.x = Mathf.Lerp(speed.x, xSpeed, Time.fixedDeltaTime);

            // More than 5 units above the module's top, the fall rate is doubled and presses are
            // ignored, which caps how high tapping can carry the player.
            if (transform.position.y >
                plyc.GetCurrentModule().GetMaxYPosition() + 5)
            {
                speed.y -= gravity * Time.fixedDeltaTime * 2;
            }
            else
            {
                if (buttonJustPressed)
                {
                    speed.y += jumpForce;
                    specialAnimator.Play("Jump");
                    // Plays the next pooled puff at the player; with a pool of 4, the slots go 0,
                    // 1, 2, 3, 0.
                    puffParticles[lastParticleIndex].transform.position = transform.position;
                    puffParticles[lastParticleIndex].Play();
                    SoundManager.PlaySoundEvent(sounds.jump);
                    lastParticleIndex++;
                    if (lastParticleIndex == puffParticles.Length)
                    {
                        lastParticleIndex = 0;
                    }
                }

                // Below the module's bottom, vertical speed is eased toward zero instead of
                // gaining more fall.
                if (transform.position.y <
                    plyc.GetCurrentModule().GetMinYPosition())
                {
                    speed.y = Mathf.Lerp(speed.y, 0f, Time.deltaTime * 3);
                }
                else
                {
                    speed.y -= gravity * Time.fixedDeltaTime;
                }
            }

            // For example, a speed.y of 12 after a jump, with maxRiseSpeed 8, is cut to 8.
            speed.y = Mathf.Clamp(speed.y, -maxFallSpeed, maxRiseSpeed);
            // Moves the player's transform directly, since the controller is overridden for the
            // dream.
            plyc.transform.position += (Vector3) speed * Time.fixedDeltaTime;
            buttonJustPressed = false;

            yield return new WaitForFixedUpdate();
        }

        // A dream cancelled between the alarms leaves the tick playing.
        SoundManager.StopSound(sounds.alarmTick);
        if (softAlarmObject)
        {
            softAlarmObject.SetActive(false);
        }

        if (hardAlarmObject)
        {
            hardAlarmObject.SetActive(false);
        }

        plyc.COH.enabled = true;
        plyc.OverridePlayerController(false, true);
        // Hands the dream's last velocity to the controller so the motion carries on from it.
        plyc.SetOverrideVelocity(speed);
        plyc.HideFollowCart(false);
        plyc.AvailableForNewCart = true;
        plyc.SetGrounded(false);
        SoundManager.PlaySoundEvent(sounds.stopDreamSong);

        kartTransform.SetActive(true);
        sleepwalkTransform.SetActive(false);
        transform.localRotation = Quaternion.identity;
        // The end dialog plays only when the dream ran its full length.
        if (!specialCancel)
        {
            SoundManager.PlayDialog("SpecialEnd", this, true);
        }

        if (onDreamEnd != null)
        {
            onDreamEnd();
        }
        int newScore = GameManager.instance.GetScore();
        int diff = newScore - startScore;
        // The mission gets the score gained during the dream.
        MissionHandler.Instance.CompareProgressA((int) MetricType.SleepyAssist, diff);
        Debug.Log("finished special move: " + name, this);
    }

    private void Update()
    {
        // The space key is an extra source of presses alongside the input manager events.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            SetPress();
        }
    }
}
