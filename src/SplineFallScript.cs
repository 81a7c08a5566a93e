/*
 * Makes a track spline drop away once the player reaches it. Awake records the start poses of the
 * spline and its supports, puts a particle system on each inner segment node and picks the fall
 * acceleration depending on whether the Brakes purchase is active. FixedUpdate waits until the
 * player's current spline is this one, then starts particles and sound and accelerates the spline
 * downward while the supports drift apart and spin. A world freeze from CartBase pauses all of
 * this. Before the fall, RotationLoop rocks the supports, and ResetSpline restores the recorded
 * values so the spline can be used again.
 */
using UnityEngine;
using System.Collections;

public class SplineFallScript : MonoBehaviour 
{
	private ModuleSpline thisSpline;
	private bool frozen;
	
	public float breakFallAcc; // with breaks
	public float normalFallAcceleration; // without breaks
	private float fallAcceleration = 5;
	private bool falling = false;
	private float fallSpeed = 0;

	private PlayerController playerController;

    public GameObject particlePrefab;
    private Vector3 startPos;

    private Vector3[] supportStartPos;
    private Vector3[] supportStartRotation;
    
    private int alternator = 1;

	public Transform[] fallingSupports;
	private ParticleSystem[] particles;
    public int rotationSpeed = 30;

    private string fallSound = "SFX/General/RailFall";

    public float flipTimer = 0.2f;
    public float flipDistance = 15;

	private void Awake()
	{
		CartBase.freezeWorld += Freeze;

        startPos = transform.localPosition;
        thisSpline = GetComponent<ModuleSpline>();
        supportStartPos = new Vector3[fallingSupports.Length];
        supportStartRotation = new Vector3[fallingSupports.Length];
        for (int i = 0; i < fallingSupports.Length; i++)
        {
            supportStartPos[i] = fallingSupports[i].transform.localPosition;
            supportStartRotation[i] = fallingSupports[i].transform.localEulerAngles;
        }

        // Only inner nodes get a system: N segment nodes give N-2 systems on nodes 1 through N-2,
        // so 5 nodes give 3; fewer than two nodes would make a negative array size.
        particles = new ParticleSystem[thisSpline.GetSpline().SegmentNodes.Length - 2];
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i] = ((GameObject)Instantiate(particlePrefab)).GetComponent<ParticleSystem>();
            particles[i].transform.parent = thisSpline.GetSpline().SegmentNodes[i + 1].transform;
            particles[i].transform.localPosition = Vector3.zero;
        }

        // Same choice as in ResetSpline: breakFallAcc applies when Brakes is active,
        // normalFallAcceleration otherwise.
        if (InAppPurchaseHandler.Instance.GetIAP("Brakes").Active)
        {
            fallAcceleration = breakFallAcc;
        }
        else
        {
            fallAcceleration = normalFallAcceleration;
        }
        StartCoroutine(RotationLoop(flipTimer));
	}

	private void OnDestroy()
	{
		CartBase.freezeWorld -= Freeze;
	}

	private void FixedUpdate()
	{
		if (frozen)
			return;

		if(falling)
		{
			// Speed rises by fallAcceleration each second, so the drop grows quadratically; for
			// example, at 5 units per second squared the spline falls at 5 units per second after
			// one second.
			fallSpeed += fallAcceleration * Time.fixedDeltaTime;
			transform.Translate(Vector3.down * fallSpeed * Time.fixedDeltaTime);

            // alternator flips before its first use, so the first support moves left, the second
            // right, and so on.
            alternator = 1;
            foreach (Transform t in fallingSupports)
            {
                alternator *= -1;
                // Half a unit sideways for every 1.8 down, to alternating sides.
                t.Translate(new Vector3(alternator / 2f, -1.8f, 0) * fallSpeed * Time.fixedDeltaTime, Space.World);
                t.Rotate(new Vector3(0,0, alternator * rotationSpeed)*Time.fixedDeltaTime);
            }

			return;
		}

		if(playerController == null)
		{
			playerController = PlayerController.Instance;
		}

		// The !falling test always holds here because the falling branch has already returned, so
		// the start actions run once per fall.
		if(playerController.GetCurrentSpline() == thisSpline && !falling)
		{	
			foreach(ParticleSystem p in particles)
			{
				p.Play();
			}
            SoundManager.PlaySoundEvent(fallSound);
            falling = true;
		}
	}

    public void ResetSpline()
    {
        for (int i = 0; i < fallingSupports.Length; i++)
        {
            fallingSupports[i].localPosition = supportStartPos[i];
            fallingSupports[i].localEulerAngles = supportStartRotation[i];
        }

        if (InAppPurchaseHandler.Instance.GetIAP("Brakes").Active)
        {
            fallAcceleration = breakFallAcc;
        }
        else
        {
            fallAcceleration = normalFallAcceleration;
        }

        // Clearing falling and fallSpeed lets FixedUpdate and RotationLoop treat the spline as
        // untouched; the acceleration is chosen again in case the Brakes state changed.
        transform.localPosition = startPos;
        falling = false;
        fallSpeed = 0;
    }

    private IEnumerator RotationLoop(float waitTime)
    {
        float direction = 1;
        float timer = 0;
        while (true)
        {
            if (!falling)
            {
                timer = 0;
                // Each swing lasts waitTime seconds. During it, the support turns by flipDistance
                // degrees per second divided by its y scale and moves 1 unit per second along its
                // local y. The direction then flips so the next swing undoes it. A swing already
                // under way finishes even if the fall starts.
                while (timer < 1.0f)
                {
                    timer += Time.deltaTime/waitTime;
                    foreach (var item in fallingSupports)
                    {
                        item.Rotate(new Vector3(0, 0, direction * flipDistance * Time.deltaTime / item.localScale.y));
                        item.Translate(new Vector3(0, direction * 1f, 0) * Time.deltaTime);
                    }
                    yield return 0;
                }
                direction *= -1;
            }
            else
            {
                yield return null;
            }
        }
    }

	private void Freeze(bool freeze)
	{
		this.frozen = freeze;
	}
}
