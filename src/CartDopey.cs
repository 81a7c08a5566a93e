/*
 * Runs the Dopey cart's special move, in which a companion character appears beside the cart and
 * stays until it dies or the special is cancelled. While the cart is playable, it listens to the
 * player controller's land, fall and jump events and cross-fades its own animations to match. Each
 * frame of the special, the coroutine reports to the mission system how far the cart has moved
 * along x. Two one-shot particle effects are created once in Start, then moved to the cart and
 * played when the companion appears and when it leaves.
 */
using System.Collections;
using UnityEngine;

public class CartDopey : CartBase
{
    [System.Serializable]
    public class Sounds
    {
        public string spawnElephant;
    };

    [SerializeField] private DopeySpecialCharacter dopeySpecialCharacter;

    [SerializeField] private GameObject onSpecialActivateParticlePrefab;
    [SerializeField] private GameObject onSpecialDeactivateParticlePrefab;
    private ParticleSystem onSpecialActivateParticle;
    private Transform onSpecialActivateParticleTransform;
    private ParticleSystem onSpecialDeactivateParticle;
    private Transform onSpecialDeactivateParticleTransform;

    public Sounds sounds;

    private void Start()
    {
        dopeySpecialCharacter.gameObject.SetActive(false);
        // Unparenting lets the companion move through the world on its own instead of following
        // the cart's transform.
        dopeySpecialCharacter.transform.parent = null;
        if (onSpecialActivateParticlePrefab != null)
        {
            // The effect is instantiated once and reused, so each use only moves it to the cart
            // and replays it.
            onSpecialActivateParticleTransform = (Instantiate(onSpecialActivateParticlePrefab, transform.position,
                transform.rotation) as GameObject).transform;
            onSpecialActivateParticle = onSpecialActivateParticleTransform.GetComponentInChildren<ParticleSystem>();
        }

        if (onSpecialDeactivateParticlePrefab != null)
        {
            onSpecialDeactivateParticleTransform = (Instantiate(onSpecialDeactivateParticlePrefab, transform.position,
                transform.rotation) as GameObject).transform;
            onSpecialDeactivateParticle = onSpecialDeactivateParticleTransform.GetComponentInChildren<ParticleSystem>();
        }
    }

    public override bool BecomePlayable(PlayerController playerController)
    {
        // Handlers are attached only when the base accepts the controller, so a refused cart never
        // receives its events.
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
        // Without a controller there is nothing to detach, so the base is not called and false is
        // returned.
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

    public override void Deactivate()
    {
        // The companion was taken out of the cart's hierarchy in Start, so it is hidden here
        // directly.
        dopeySpecialCharacter.gameObject.SetActive(false);
        base.Deactivate();
    }
    
    public override void Death(bool invertFall = false)
    {
        base.Death(invertFall);
        SoundManager.StopSound(dopeySpecialCharacter.sounds.skate);
    }

    public override Coroutine ActivateSpecial()
    {
        // Cleared before the coroutine starts, so a cancel flag left set from earlier does not end
        // this run at once.
        specialCancel = false;
        SoundManager.PlayDialog("SpecialStart", this, true);
        FlurryHandler.TrackGameEvent("ingame", "SpecialMove_start_" + niceName, "n/a");
        return StartCoroutine(SpecialRoutine());
    }

    private IEnumerator SpecialRoutine()
    {
        MissionHandler.Instance.AddOrthogonalProgressA((int) MetricType.UseAllSpecials, 2, true);
        var plyc = PlayerController.Instance;

        // Shared with the player controller for as long as the special runs, and set back to null
        // after the loop ends.
        plyc.dopeyCompanion = dopeySpecialCharacter;
        dopeySpecialCharacter.isDying = false;

        SoundManager.PlaySoundEvent(sounds.spawnElephant);

        Transform t = transform;

        float startMileage = t.position.x;

        overrideParticles = true;

        if (onSpecialActivateParticle != null)
        {
            onSpecialActivateParticleTransform.position = t.position;
            onSpecialActivateParticle.Play();
        }

        dopeySpecialCharacter.gameObject.SetActive(true);
        // Placed 0.1 units along the cart's own up axis, so on a tilted track it starts just off
        // the cart's surface rather than straight above it.
        dopeySpecialCharacter.SetPosition(t.TransformPoint(Vector3.up * 0.1f));

        // Each frame both metrics get the x distance covered since the special began; starting at
        // x 100 and now at 130, they receive 30.
        while (dopeySpecialCharacter.isLiving && !specialCancel)
        {
            MissionHandler.Instance.CompareProgress((int) MetricType.DopeyGround, t.position.x - startMileage);
            MissionHandler.Instance.CompareProgressA((int) MetricType.DopeyAssist, t.position.x - startMileage);
            yield return null;
        }

        dopeySpecialCharacter.gameObject.SetActive(false);

        if (onSpecialDeactivateParticle != null)
        {
            onSpecialDeactivateParticleTransform.position = t.position;
            onSpecialDeactivateParticle.Play();
        }

        overrideParticles = false;


        plyc.dopeyCompanion = null;

        // Reset so the flag does not carry into the next activation.
        specialCancel = false;
        Debug.Log("finished special move: " + name, this);
    }

    private void OnSpecialJump()
    {
        animator.CrossFade(jumpID, 0.3f);
    }

    private void OnSpecialLand()
    {
        animator.CrossFade(landID, 0.3f);
    }

    private void OnSpecialFall()
    {
        animator.CrossFade(fallID, 0.3f);
    }

    private void OnSpecialCollision()
    {
    }

    public override void SetOverrideGroundedParticles(bool state)
    {
    }
}
