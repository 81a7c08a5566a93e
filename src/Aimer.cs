/*
 * Draws a projectile's predicted path as a row of markers that fade in and out. BuildAim runs a
 * gravity simulation each time it is called, puts one marker after every timeSteps steps, and
 * passes fade-in amount down the row. Update fades the row out from its front once BuildAim has
 * not been called for a few frames. Both methods share the per-marker fade levels in aimCount.
 */
using UnityEngine;

public class Aimer : MonoBehaviour
{
    /// <summary>
    /// BuildAim overwrites this on each call, so the fade-out in Update uses whatever step the last
    /// BuildAim used.
    /// </summary>
    private float dT = 1.0f / 60.0f;
    public float fadeInSpeed = 0.2f;
    public float fadeOutSpeed = 0.2f;
    public float alphaScale = 0.5f;

    public bool showAim;
    public int aimSegments;
    public int timeSteps;

    public GameObject aimerMarker;
    GameObject[] aimLine;
    float[] aimCount;
    /// <summary>
    /// This counts frames of grace before fading: BuildAim raises it by one up to 3, and Update
    /// lowers it by one each frame.
    /// </summary>
    int isBlendingIn;

    // Use this for initialization
    void Start()
    {
        if (aimerMarker != null)
        {
            aimLine = new GameObject[aimSegments];
            aimCount = new float[aimSegments];

            for (int i = 0; i < aimSegments; i++)
            {
                // An already active marker is reused as the first segment; every other segment is
                // a new copy.
                if (i == 0 && aimerMarker.active)
                {
                    aimLine[i] = aimerMarker;
                }
                else
                {
                    aimLine[i] = (GameObject)Instantiate(aimerMarker, aimerMarker.transform.position, Quaternion.identity);
                }

                aimCount[i] = 0f;
            }
        }
        else
        {
            // With no marker there are zero segments, so no loop touches the arrays, which were
            // never allocated.
            aimSegments = 0;
        }

        showAim = true;
        isBlendingIn = 0;

        HideAim();
    }

    public void HideAim()
    {
        for (int i = 0; i < aimSegments; i++)
        {
            aimLine[i].active = false; 
            aimCount[i] = 0f;
        }
    }

    public void BuildAim(Vector3 position, Vector3 velocity)
    {
        BuildAim(position, velocity, -1f);
    }

    public void BuildAim(Vector3 position, Vector3 velocity, float deltaT)
    {
        Vector3 pos = position;
        Vector3 vel = velocity;
        Vector3 G = Vector3.down;

        if (deltaT <= 0.0f)
        {
            dT = Time.deltaTime;
        }
        else
        {
            dT = deltaT;
        }

        float cro = 0f;

        for (int i = 0; i < aimSegments; i++)
        {
            float amt = aimCount[i];

            // add in the cro from the previous
            if (i == 0)
            {
                // Only the first marker gains fade from time; later markers gain only the overflow
                // from the one before. With fadeInSpeed 0.2 and dT 1/60, the first marker takes
                // 300 calls to reach 1, and after that each call's 0.0033 spills into the second.
                amt += fadeInSpeed * dT;
            }
            else
            {
                amt += cro;
                cro = 0.0f;
            }

            // clamp it and save cro
            if (amt > 1.0f)
            {
                cro = amt - 1.0f;
                amt = 1.0f;
            }

            // save the count
            aimCount[i] = amt;

            // do the sim
            for (int j = 0; j < timeSteps; j++)
            {
                // Gravity is Vector3.down, one unit per second squared. pos and vel carry over
                // between segments, so marker i ends up (i+1)*timeSteps steps along the path.
                vel += G * dT;
                pos += vel * dT;
            }

            // transfer to the object
            aimLine[i].transform.position = pos;

            // activate ?
            if (amt > 0.0f)
            {
                aimLine[i].active = true;
            }
            else
            {
                aimLine[i].active = false;
            }
        }

        isBlendingIn++;

        if (isBlendingIn > 3)
        {
            isBlendingIn = 3;
        }
    }

    void BlendIn()
    {
    }

    void BlendOut()
    {
    }

    // Update is called once per frame
    void Update()
    {
        bool vis = true;
        if (isBlendingIn > 0)
        {
            isBlendingIn--;
            if (isBlendingIn < 0)
            {
                isBlendingIn = 0;
            }
        }
        else
        {
            float cro = 0f;
            bool cull = false;
            for (int i = 0; i < aimSegments; i++)
            {
                float amt = aimCount[i];

                if (amt == 0.0f)
                {
                    aimLine[i].active = false;
                }
                else
                {
                    cull |= vis;

                    // Only the first marker that is not yet zero loses fadeOutSpeed*dT. Any amount
                    // that takes it below zero is taken from the next marker instead, and the loop
                    // stops at the first marker that does not run out.
                    if (cro == 0.0f)
                    {
                        amt -= fadeOutSpeed * dT;
                    }
                    else
                    {
                        amt -= cro;
                        cro = 0.0f;
                    }

                    bool faded = false;
                    if (amt < 0.0f)
                    {
                        cro = -amt;
                        amt = 0.0f;
                        faded = true;
                    }

                    aimCount[i] = amt;

                    if (faded)
                    {
                        aimLine[i].active = false;
                    }

                    if (cro == 0.0f)
                    {
                        break;
                    }
                }
            }

            if (!cull)
            {
                HideAim();
            }
        }
    }

}
