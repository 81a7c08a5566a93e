/*
 * Runs the Grumpy cart's special move. With the world frozen and the player controller overridden,
 * a goat scans the camera's view, queues what it can eat, hops from target to target eating each
 * one, and then jumps back to the cart. Each kind of eatable has its own chewing time, set in the
 * inspector. A normalised t, stepped each fixed update, drives the motion, so how long a hop or a
 * chew takes depends on distance and on those times. At the end, the score gained during the move
 * picks a burp sound and is reported to missions; the goat then shrinks away and the world is
 * unfrozen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CartGrumpy : CartBase
{
    [System.Serializable]
    public class Sounds
    {
        public string intro;

        public string eatLoop;
        public string stopEat;
        public string jump;

        public string hiccup;
        public string burpSmall;
        public string burpMedium;
        public string burpBig;
    };

    /// <summary>
    /// Pairs a target's transform with how many seconds the goat chews on it.
    /// </summary>
    public class Edible
    {
        public Transform transform;
        public float eatTime;

        public Edible(Transform t, float EatTime)
        {
            eatTime = EatTime;
            transform = t;
        }
    }

    [SerializeField] private GameObject goat;
    [SerializeField] private LayerMask chestMask;

    [SerializeField] private AnimationCurve jumpCurve;
    [SerializeField] private AnimationCurve introScaleCurve;
    [SerializeField] private AnimationCurve eatCurve;
    [SerializeField] private AnimationCurve outroScaleCurve;

    [SerializeField] private float introTime = 0.25f;
    [SerializeField] private float outroTime = 0.25f;
    [SerializeField] private float moveTime;

    [SerializeField] private float eatGemTime;
    [SerializeField] private float eatRockTime;
    [SerializeField] private float eatEnemyTime;

    [SerializeField] private float eatChestTime;

    [SerializeField] private float eatFlyingGemTime;

    [SerializeField] private float eatRadius = 3;
    [SerializeField] private float jumpHeight = 0.2f;

    [SerializeField] private CameraShake burpCameraShake;

    public Sounds sounds;

    private Collider2D[] colliders;
    private Animator goatAnimator;

    private void Start()
    {
        goat.gameObject.SetActive(false);
        goatAnimator = goat.GetComponent<Animator>();
        // Buffer for the screen-wide overlap query, so at most 128 colliders are considered per
        // special.
        colliders = new Collider2D[128];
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
        MissionHandler.Instance.AddOrthogonalProgressA((int) MetricType.UseAllSpecials, 3, true);
        // The score is sampled here so the burp and mission metrics measure only what the goat
        // gathered.
        int initialScore = GameManager.instance.GetScore();

        FreezeWorld(true);

        var plyc = PlayerController.Instance;


        //initialize goat
        goat.SetActive(true);
        plyc.OverridePlayerController(true, true);

        //queue up edible objects
        for (int g = 0; g < colliders.Length; g++)
        {
            // The non-allocating query writes only as many entries as it finds, so stale colliders
            // from a previous run would otherwise remain past that count.
            colliders[g] = null;
        }

        // The top-left and bottom-right viewport corners span the whole camera view.
        Physics2D.OverlapAreaNonAlloc(Camera.main.ViewportToWorldPoint(new Vector3(0, 1, 0)),
            Camera.main.ViewportToWorldPoint(new Vector3(1, 0, 0)), colliders);
        Queue<Edible> edibles = new Queue<Edible>();

        foreach (Collider2D c in colliders)
        {
            if (c == null) continue;

            ObstacleBase obstacle = c.GetComponent<ObstacleBase>();
            ObstacleSplineMovement enemy = c.GetComponent<ObstacleSplineMovement>();
            TriggerPickupScore gem = c.GetComponent<TriggerPickupScore>();
            ObstacleTreasureChest chest = c.GetComponent<ObstacleTreasureChest>();
            FlyingPickup flyingGem = c.GetComponent<FlyingPickup>();

            // Checked in this order, so a collider with more than one of these components is
            // queued by the first match; an enemy that is also an obstacle gets the enemy chew
            // time.
            if (gem)
            {
                // Gems that have already triggered or report IsSucked are left out.
                if (!gem.HasTriggered && !gem.IsSucked)
                {
                    edibles.Enqueue(new Edible(c.transform, eatGemTime));
                }
            }
            else if (chest)
            {
                edibles.Enqueue(new Edible(c.transform, eatChestTime));
            }
            else if (enemy)
            {
                if (enemy.IsActive)
                {
                    edibles.Enqueue(new Edible(c.transform, eatEnemyTime));
                }
            }
            else if (obstacle)
            {
                if (obstacle.IsActive)
                {
                    edibles.Enqueue(new Edible(c.transform, eatRockTime));
                }
            }
            else if (flyingGem)
            {
                edibles.Enqueue(new Edible(c.transform, eatFlyingGemTime));
            }
        }

        //animate the goat
        float t = 0;
        float dist = 0;
        Vector3 startPos = goat.transform.position;

        SoundManager.PlaySoundEvent(sounds.intro);
        goatAnimator.Play("Goat_JumpOut");
        // The intro grows the goat along introScaleCurve over introTime seconds of fixed steps; a
        // cancel jumps straight to the full scale forced below.
        while (t < 1 && !specialCancel)
        {
            t += Time.fixedDeltaTime / introTime;
            float scaleCurve = introScaleCurve.Evaluate(t);
            goat.transform.localScale = new Vector3(scaleCurve, scaleCurve, 1);
            yield return new WaitForFixedUpdate();
        }

        t = 0;
        goat.transform.localScale = Vector3.one;
        goat.transform.rotation = Quaternion.identity;

        while (edibles.Count > 0 && !specialCancel)
        {
            Edible target = edibles.Dequeue();
            TriggerPickupScore gem = target.transform.GetComponent<TriggerPickupScore>();
            // A gem may already have been eaten in passing by the radius check during an earlier
            // hop, so it is skipped.
            if (gem && gem.HasTriggered)
            {
                continue;
            }
            //goat jumps from spot to spot
            dist = Vector3.Distance(goat.transform.position, target.transform.position);

            if (dist > 1)
            {
                SoundManager.PlaySoundEvent(sounds.jump);
            }

            // The goat is flipped by the sign of the x offset so it faces its target.
            goat.transform.localScale = new Vector3(Mathf.Sign(target.transform.position.x - goat.transform.position.x),
                1, 1);

            while (t < 1 && !specialCancel)
            {
                // Hop time is moveTime times distance; with moveTime 0.1, dist 5 and 0.02-second
                // steps, t gains 0.04 per step and the hop lasts 0.5 seconds.
                t += Time.fixedDeltaTime / moveTime / dist;
                
                Vector3 moveLerp = Vector3.Lerp(startPos, target.transform.position, t);

                float jumpOffsetLerp = 0;

                // Arc height scales with distance: dist 5 and jumpHeight 0.2 give a peak of one
                // unit times the curve's value.
                jumpOffsetLerp = jumpCurve.Evaluate(t) * (dist * jumpHeight);

                goat.transform.position = moveLerp + Vector3.up * jumpOffsetLerp;

                //Check for nearby gems
                Collider2D[] nearbyGems = Physics2D.OverlapCircleAll(goat.transform.position, eatRadius,
                    1 << 13);

                // Only layer bit 13 is searched, and every gem the goat passes near, except the
                // current target, is eaten at once.
                foreach (var c in nearbyGems)
                {
                    var g = c.GetComponent<TriggerPickupScore>();
                    if (g != null && g.transform != target.transform)
                    {
                        g.GetEaten();
                    }
                }
                yield return new WaitForFixedUpdate();
            }

            t = 0;

            //then when it arrives, start chomping:
            goat.transform.position = target.transform.position;

            if (target.eatTime > 0)
            {
                SoundManager.PlaySoundEvent(sounds.eatLoop);
            }

            while (t < 1 && !specialCancel)
            {
                // Chewing lasts eatTime seconds; an eatTime of 0 makes t infinite on the first
                // step, so the goat moves on after one fixed update without the loop sound above.
                t += Time.fixedDeltaTime / target.eatTime;
                goat.transform.position = target.transform.position + Vector3.up * eatCurve.Evaluate(Time.time);
                yield return new WaitForFixedUpdate();
            }

            SoundManager.PlaySoundEvent(sounds.stopEat);

            // The target is told by message, so any component on it with a GetEaten method
            // responds.
            target.transform.SendMessage("GetEaten");

            // The next hop starts from wherever this chew left the goat.
            startPos = goat.transform.position;
            t = 0;
        }

        t = 0f;
        dist = Vector3.Distance(goat.transform.position, transform.position);
        goat.transform.localScale = new Vector3(Mathf.Sign(transform.position.x - goat.transform.position.x), 1, 1);
        SoundManager.PlaySoundEvent(sounds.jump);
        while (t < 1 && !specialCancel)
        {
            // Uses the same distance-scaled timing as the hops, but the return arc peaks at a
            // quarter of the distance instead of using jumpHeight.
            t += Time.fixedDeltaTime / moveTime / dist;

            Vector3 moveLerp = Vector3.Lerp(startPos, transform.position, t);

            float jumpOffsetLerp = 0;

            jumpOffsetLerp = jumpCurve.Evaluate(t) * (dist / 4);

            goat.transform.position = moveLerp + Vector3.up * jumpOffsetLerp;

            yield return new WaitForFixedUpdate();
        }

        t = 0;

        //back into cart:
        goat.transform.rotation = transform.rotation;
        goat.transform.localScale = Vector3.one;

        yield return new WaitForSeconds(0.2f);

        goatAnimator.Play("Goat_Burp");
        CartCamera.Instance.ShakeCam(burpCameraShake);
        SoundManager.StopSound(sounds.intro);

        // For example, 25 points gained picks the medium burp, and 0 gained picks the hiccup.
        int scoreCollected = GameManager.instance.GetScore() - initialScore;

        if (scoreCollected > 40)
        {
            SoundManager.PlaySoundEvent(sounds.burpBig);
        }
        else if (scoreCollected > 20)
        {
            SoundManager.PlaySoundEvent(sounds.burpMedium);
        }
        else if (scoreCollected > 0)
        {
            SoundManager.PlaySoundEvent(sounds.burpSmall);
        }
        else
        {
            SoundManager.PlaySoundEvent(sounds.hiccup);
        }
        
        MissionHandler.Instance.CompareProgress((int) MetricType.GrumpyScore, scoreCollected);
        MissionHandler.Instance.CompareProgressA((int) MetricType.GrumpyAssist, scoreCollected);

        // The cleanup after this loop also runs after a cancel, so the controller override and
        // world freeze are released in that case too.
        while (t < 1 && !specialCancel)
        {
            t += Time.fixedDeltaTime / outroTime;
            float scaleCurve = outroScaleCurve.Evaluate(t);
            goat.transform.localScale = new Vector3(scaleCurve, scaleCurve, 1);
            yield return new WaitForFixedUpdate();
        }

        //cleanup
        goat.SetActive(false);
        plyc.OverridePlayerController(false, false);

        // The rail sound resumes only if the player is on a spline once control is restored.
        if (plyc.GetCurrentSpline())
        {
            SoundManager.PlaySoundEvent(plyc.sounds.rail);
        }

        FreezeWorld(false);

        SoundManager.PlayDialog("SpecialEnd", this, false);

        Debug.Log("finished special move: " + name, this);
    }
}
