// Part of the stand-in for the Unity engine (not on these machines): runs coroutines and timed invokes
// the way the player does. StartCoroutine runs the routine up to its first yield at once; the host
// resumes it in the frame phase its yield asks for (a frame, scaled seconds, a fixed step, the end of the
// frame, another coroutine or a nested IEnumerator, an AsyncOperation). Invoke calls a method by name
// once its scaled delay is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string methodName;
			internal double due;
			internal int frame;
			internal bool cancelled;
		}

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static void Clear()
		{
			running.Clear();
			invokes.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			running.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			// A routine stopped during its own step ends here, and its yield is ignored.
			if (c.done)
			{
				return;
			}
			if (!more)
			{
				c.done = true;
				foreach (Coroutine waiter in c.waiters)
				{
					if (!waiter.done && waiter.owner.gameObject.activeInHierarchy)
					{
						Advance(waiter);
					}
				}
				return;
			}
			object wait = c.routine.Current;
			c.wait = wait;
			c.waitFrame = Time.frameCount;
			if (wait is WaitForSeconds)
			{
				c.waitUntil = Time.timeExact + ((WaitForSeconds)wait).seconds;
			}
			else if (wait is IEnumerator)
			{
				// A yielded IEnumerator starts at once as a child; if it has already finished,
				// wait is cleared below, so the parent resumes next frame.
				c.wait = Start(c.owner, (IEnumerator)wait, null);
			}
			Coroutine child = c.wait as Coroutine;
			if (child != null)
			{
				if (child.done)
				{
					c.wait = null;
				}
				else
				{
					child.waiters.Add(c);
				}
			}
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object wait = c.wait;
			if (wait is WaitForFixedUpdate)
			{
				return phase == Phase.Fixed;
			}
			if (wait is WaitForEndOfFrame)
			{
				return phase == Phase.EndOfFrame;
			}
			// Other waits never resume in the frame they were yielded in: a WaitForSeconds(0)
			// yielded in frame 5 is first checked in frame 6's Update.
			if (phase != Phase.Update || Time.frameCount <= c.waitFrame || wait is Coroutine)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.timeExact >= c.waitUntil;
			}
			if (wait is AsyncOperation)
			{
				return ((AsyncOperation)wait).isDone;
			}
			return true;
		}

		internal static void Run(Phase phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (!c.done && !c.owner.destroyed && Ready(c, phase))
				{
					Advance(c);
				}
			}
			running.RemoveAll(c => c.done);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in running)
			{
				if (c.owner == owner && which(c))
				{
					c.done = true;
				}
			}
		}

		internal static void StopAll(GameObject go)
		{
			foreach (Coroutine c in running)
			{
				if (!ReferenceEquals(c.owner, null) && c.owner.gameObjectField == go)
				{
					c.done = true;
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
		{
			invokes.Add(new Invocation { owner = owner, methodName = methodName, due = Time.timeExact + time, frame = Time.frameCount });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation i in invokes)
			{
				if (ReferenceEquals(i.owner, owner) && (methodName == null || i.methodName == methodName))
				{
					i.cancelled = true;
				}
			}
		}

		internal static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.owner.destroyed)
				{
					i.cancelled = true;
				}
				// The frame check keeps Invoke(name, 0) from firing in the frame it was made.
				if (i.cancelled || Time.frameCount <= i.frame || Time.timeExact < i.due)
				{
					continue;
				}
				i.cancelled = true;
				Messages.Invoke(i.owner, i.methodName, null);
			}
			invokes.RemoveAll(i => i.cancelled);
		}
	}
}
