/*
 * Runs an environment switch when a collider without a CartObstacleHandler enters this trigger. A
 * coroutine loads the next environment asynchronously and waits out any pause. It then takes the
 * transition animation of whichever environment has the higher priority, parents it to the main
 * camera and plays it. After warpDelay, scaled by the animator speed, it swaps the environment in
 * ModuleManager and refreshes the spline materials. After the rest of the animation it parks the
 * transition object and unloads the old environment, while Abandon, hooked to game end, stops the
 * routine and puts the transition object back.
 */
using UnityEngine;
using System.Collections;

public class EnvironmentSwitchTrigger : TriggerBase
{
    public float warpDelay;
    public float totalAnimationLength;

    public int newEnvironment;
    public float newModuleStartPercentage;

    private PooledArtObject[] transitionSprites;

    private Animator animator;

    [System.Serializable]
    public class SoundEvents
    {
        public string transition;
    }
    public SoundEvents sounds;

    private bool loading = false;

    private void Awake()
    {
        transitionSprites = GetComponentsInChildren<PooledArtObject>();
        // Subscribed here and removed in OnDestroy, so a destroyed trigger is no longer called
        // when the game ends.
        GameManager.onGameEnd += Abandon;
    }

    private void OnDestroy()
    {
        GameManager.onGameEnd -= Abandon;
    }

    public override bool TriggerEnter(Collider2D other)
    {
        if(hasTriggered)
        {
            return false;
        }

        // Colliders carrying a CartObstacleHandler are ignored, so only other colliders start the
        // transition.
        CartObstacleHandler handler = other.GetComponent<CartObstacleHandler>();
        if(handler)
        {
            return false;
        }

        // hasTriggered is set before the routine starts so a second enter cannot start a second
        // transition; the end of the routine or Abandon clears it again.
        hasTriggered = true;
        StartCoroutine(TransitionRoutine());
        return base.TriggerEnter(other);
    }

    private IEnumerator TransitionRoutine()
    {
        loading = true;
        // Loads the index ModuleManager reports as next; loading stays true during the load so
        // TriggerExit can stop time until the load has finished.
        yield return AssetManager.instance.LoadEnvironmentAsync(ModuleManager.Instance.nextEnvironmentIndex);
        System.GC.Collect();
        yield return 0;
        loading = false;

        // Waits while paused, then forces timeScale back to 1, which also undoes the zero that
        // TriggerExit sets during loading.
        while (PauseButton.paused)
        {
            yield return 0;
        }
        Time.timeScale = 1f;

        EnvironmentScene next = AssetManager.instance.PreLoadedEnvironment;
        EnvironmentScene current = AssetManager.instance.CurrentEnvironment;
		if (next == null)
		{
			Debug.LogError("Activating Transition module but no new environment is loaded!");
			yield break;
		}

        // When both environments exist, a tie goes to the incoming one; for example, priority 2
        // against 2 uses next's transition, while 1 against 2 uses current's.
        if (current == null || next.transitionPrio >= current.transitionPrio)
        {
            next.transition.parent = Camera.main.transform;
            next.transition.localPosition = Vector3.zero;
            animator = next.transition.GetComponent<Animator>();
        }
        else
        {
            current.transition.parent = Camera.main.transform;
            current.transition.localPosition = Vector3.zero;
            animator = current.transition.GetComponent<Animator>();
        }

        Transform sprites = animator.transform;
        var player = PlayerController.Instance;
        animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        // Speed 3 while flying shortens both waits below by the same factor; for example, a
        // warpDelay of 0.6 becomes 0.2 seconds.
        animator.speed = player.IsFlying ? 3: 1;
        animator.Play("Transition");
        SoundManager.PlaySoundEvent(sounds.transition);
        ModuleManager.Instance.RegisterSwitchTime();
        yield return new WaitForSeconds(warpDelay / animator.speed);

        ModuleManager.Instance.ChangeEnvironment();

        PlayerController.Instance.GetCurrentModule().UpdateSplineMaterials();
        PlayerController.Instance.GetNextModule().UpdateSplineMaterials();
        player.ConsiderNotFlyingAnymore();

        yield return new WaitForSeconds((totalAnimationLength - warpDelay) / animator.speed);

        // After totalAnimationLength in all, the transition object is reparented under the
        // environment that is now current and moved to Constants.AWAY.
        sprites.parent = AssetManager.instance.CurrentEnvironment.transform;
        sprites.transform.position = Constants.AWAY;
        hasTriggered = false;
        AssetManager.instance.UnloadOldEnvironment();
		animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
    }

    public override bool TriggerExit(Collider2D other)
    {
        CartObstacleHandler handler = other.GetComponent<CartObstacleHandler>();
        if(handler)
        {
            return false;
        }

		if(loading)
		{
			Time.timeScale = 0;
		}
        return true;
    }

    void Abandon()
    {
        StopAllCoroutines();
        hasTriggered = false;
        loading = false;
        if (animator)
        {
            // If the current environment is the start one, the animation object goes back under
            // this trigger; otherwise it is parked under the current environment at
            // Constants.AWAY.
            if(ModuleManager.Instance.CurrentEnvironment == ModuleManager.Instance.environments[ModuleManager.Instance.startEnvironmentIndex])
            {
                animator.transform.parent = transform;
            }
            else
            {
                animator.transform.parent = AssetManager.instance.CurrentEnvironment.transform;
                animator.transform.transform.position = Constants.AWAY;
            }
        }
    }
}
