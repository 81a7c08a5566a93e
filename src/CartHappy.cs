/*
 * Runs the Happy cart's magnet special. For a set number of seconds, the game music is paused, a
 * song plays, a particle effect is attached above the cart, and each frame every score pickup
 * within reach on the jewel mask is told to fly to the cart. At the end, the effect is detached
 * and parked away and the music resumes. A completed run that gained no score is counted for
 * missions. Death sets the cancel flag so the loop ends, and parks the effect itself.
 */
using System.Collections;
using UnityEngine;

public class CartHappy : CartBase
{
    [System.Serializable]
    public class Sounds
    {
        public string song;
    };

    [SerializeField] private GameObject magnetParticlePrefab;

    [SerializeField] private float duration = 8;
    [SerializeField] private float reach = 4;
    [SerializeField] private float power = 4;
    [SerializeField] private LayerMask jewelMask;

    private ParticleSystem magnetParticle;
    private Transform magnetParticleTransform;

    public Sounds sounds;

    protected int specialID = Animator.StringToHash("Special.SpecialStart");
    protected int specialOutID = Animator.StringToHash("Special.SpecialEnd");
    protected int specialInactiveID = Animator.StringToHash("Special.SpecialInactive");

    private void Start()
    {
        if (magnetParticlePrefab != null)
        {
            magnetParticle = (Instantiate(magnetParticlePrefab, transform.position, transform.rotation) as GameObject)
                .GetComponentInChildren<ParticleSystem>();
            magnetParticleTransform = magnetParticle.transform;
        }
    }

    public override void Activate(Transform parent, Vector3 localPosition, Vector3 localEulerAngles)
    {
        base.Activate(parent, localPosition, localEulerAngles);
        // Each activation starts the cart in the inactive special pose.
        animator.Play(specialInactiveID);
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
        MissionHandler.Instance.AddOrthogonalProgressA((int) MetricType.UseAllSpecials, 4, true);
        int startScore = GameManager.instance.GetScore();
        SoundManager.PlaySoundEvent(sounds.song);
        SoundManager.PauseSound("Music/Game", true);

		//Play the Happy special move particle system to start the magnet powerup
		magnetParticleTransform.parent = transform;
		// Parented one unit above the cart so the effect follows it while the magnet runs.
		magnetParticleTransform.localPosition = Vector3.up;
		magnetParticle.Play();

        float f = 0;

        animator.CrossFade(specialID, 0.3f);

        // Counts frame time, so with a duration of 8 the magnet runs about eight seconds whatever
        // the frame rate.
        while (f < duration && !specialCancel)
        {
            f += Time.deltaTime;

            // A fresh array each frame holds up to 64 hits; unused slots stay null, hence the skip
            // below.
            Collider2D[] pickups = new Collider2D[64];

            Physics2D.OverlapCircleNonAlloc(transform.position, reach, pickups, jewelMask);
            foreach (var c in pickups)
            {
                if (c == null) continue;
                TriggerPickupScore pickup = c.GetComponent<TriggerPickupScore>();
                if (pickup != null)
                {
                    pickup.GetSuckedIn(transform, power, 0);
                }
            }

            yield return null;
        }

        animator.CrossFade(specialOutID, 0.3f);

        //Stop the powerup particle and reset its transform
        magnetParticleTransform.parent = null;
        magnetParticleTransform.position = Constants.AWAY;
        magnetParticle.Stop();

        SoundManager.PauseSound("Music/Game", false);
        // Only a cancelled run stops the song here; a completed run leaves it playing.
        if (specialCancel)
        {
            SoundManager.StopSound(sounds.song);
        }
        
        else if (GameManager.instance.GetScore() == startScore)
        {
            // ZeroHappy counts completed runs in which the score did not change at all.
            MissionHandler.Instance.AddProgressA((int) MetricType.ZeroHappy, 1);
        }

        Debug.Log("finished special move: " + name, this);
    }

    public override void Death(bool invertFall)
    {
        magnetParticleTransform.parent = null;
        magnetParticleTransform.position = Constants.AWAY;
        magnetParticle.Stop();

        // Makes the running loop exit on its next frame and take its cancel branch.
        specialCancel = true;
        base.Death(invertFall);
    }
}
