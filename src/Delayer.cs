using UnityEngine;
using System.Collections;

/// <summary>
/// Created to make games waiting easier.
/// </summary>
public static class Delayer
{
    private static bool initialized;
    public delegate void Delayed();

    // The actual functionality for this is handled by a MonoBehaviour script that recieves these callbacks.
    private static NestedDelayer coroutineObject = null;

    /// <summary>
    /// Clears the "delayer".
    /// This should be called whenever switching scenes or you'll keep a reference to a dead game object
    /// </summary>
    public static void Clear()
    {
        coroutineObject = null;
    }

    /// <summary>
    /// Creates the hidden host object on first use; after a scene change Clear must run so a new
    /// host is made.
    /// </summary>
    public static void Init()
    {
        // Only one instance per scene
        if (coroutineObject != null)
        {
            return;
        }

        initialized = true;
        GameObject go = new GameObject("CoroutineHandler");
        coroutineObject = go.AddComponent<NestedDelayer>();
    }

    /// <summary>
    /// Run the sent callback method after a single frame delay
    /// </summary>
    /// <param name="callback">the function/action/delegate to be run after the delay</param>
    public static void DelayOneFrame(Delayed callback)
    {
        Init();

        coroutineObject.StartCoroutine(WaitOneFrame(callback));
    }

    /// <summary>
    /// Run the sent callback method after a delay in frames.
    /// </summary>
    /// <param name="frames">amount of frames to delay</param>
    /// <param name="callback">the function/action/delegate to be run after the delay</param>
    public static void DelayFrames(int frames, Delayed callback)
    {
        Init();

        coroutineObject.StartCoroutine(WaitFrames(frames, callback));
    }

    /// <summary>
    /// Run the sent callback method after a delay in seconds
    /// </summary>
    /// <param name="time">time in seconds to delay</param>
    /// <param name="callback">the function/action/delegate to be run after the delay</param>
    public static void DelaySeconds(float time, Delayed callback)
    {
        Init();

        coroutineObject.StartCoroutine(WaitSeconds(time, callback));
    }

    // Wait the callback ignoring Time.timeScale
    public static void DelayRealSeconds(float time, Delayed callback)
    {
        Init();

        coroutineObject.StartCoroutine(WaitRealSeconds(time, callback));
    }

    public class ChainedDelay
    {
        public delegate void Callback();

        Callback callback;

        public void Execute()
        {
            if (callback != null)
                callback();
        }

        public void Then(Callback callback)
        {
            this.callback = callback;
        }
    }

    public class ChainedDelayWithStop
    {
        public delegate void Callback(bool successful);

        Callback callback;

        public void Execute(bool successful)
        {
            if (callback != null)
                callback(successful);
        }

        public void Then(Callback callback)
        {
            this.callback = callback;
        }
    }

    /// <summary>
    /// Used by RunFor, which is similar to DelaySeconds, but calls 'Running' every frame with a parameter
    /// ranging from 0-1 of the progress of the delay.
    /// </summary>
    public delegate void Running(float interpolatedTime);

    public static ChainedDelay RunFor(float time, Running callback)
    {
        Init();
        ChainedDelay chain = new ChainedDelay();
        coroutineObject.StartCoroutine(RunFor_coroutine(time, callback, chain));
        return chain;
    }

    public delegate bool RunningWithStop(float interpolatedTime);

    public static ChainedDelayWithStop RunForWithStop(float time, RunningWithStop callback)
    {
        Init();
        ChainedDelayWithStop chain = new ChainedDelayWithStop();
        coroutineObject.StartCoroutine(RunFor_coroutine(time, callback, chain));

        return chain;
    }

    public delegate bool Condition();

    public class ChainedWhile
    {
        public delegate void Callback();

        Callback callback;

        public void Execute()
        {
            if (callback != null)
                callback();
        }

        public void Then(Callback callback)
        {
            this.callback = callback;
        }
    }

    /// <summary>
    /// Run the chained callback once the condition becomes true.
    /// </summary>
    /// <param name="condition">the condition to wait for</param>
    public static ChainedWhile WaitFor(Condition condition)
    {
        Init();

        ChainedWhile chain = new ChainedWhile();
        coroutineObject.StartCoroutine(WaitOn(condition, chain));

        return chain;
    }

    #region co-routines

    private static IEnumerator WaitOneFrame(Delayed callback)
    {
        yield return null;
        callback();
    }

    private static IEnumerator WaitFrames(int frames, Delayed callback)
    {
        int i = 0;
        while (i < frames)
        {
            yield return null;
            i++;
        }
        callback();
    }

    private static IEnumerator WaitSeconds(float time, Delayed callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }

    private static IEnumerator WaitRealSeconds(float time, Delayed callback)
    {
        float t = 0f;
        // Counts unscaled time, so the callback still fires while Time.timeScale is 0.
        while (t < time)
        {
            t += RealTime.deltaTime;
            yield return null;
        }
        callback();
    }

    // Waits for the specified condition to be true
    private static IEnumerator WaitOn(Condition condition, ChainedWhile callback)
    {
        // To ensure the condition is not true immediately
        yield return null;

        while (!condition())
        { 
            yield return null;
        }

        callback.Execute();
    }

    private static IEnumerator RunFor_coroutine(float time, Running callback, ChainedDelay chain)
    {
        float t = 0f;
        // Progress runs from 0 and ends with one call at or just below 1; a time of 0 gives a
        // single call with 0/0.
        while (t <= time)
        {
            callback(t / time);
            yield return null;
            t += Time.deltaTime;
        }

        chain.Execute();
    }

    private static IEnumerator RunFor_coroutine(float time, RunningWithStop callback, ChainedDelayWithStop chain)
    {
        bool successful = true;
        float t = 0f;
        while (t <= time)
        {
            // Returning false from the callback ends the run early and the chained callback is
            // told it was not successful.
            if (!callback(t / time))
            {
                successful = false;
                break;
            }

            yield return null;
            t += Time.deltaTime;
        }

        // Then must be attached before this runs, usually in the same frame as the call; a
        // callback set later is never called.
        chain.Execute(successful);
    }
    #endregion

}
