// Stand-in for UnityEngine's yield instructions (the Unity engine is not on these machines):
// YieldInstruction, Coroutine, WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		/// <summary>
		/// Runner state Unity's Coroutine keeps hidden: the last yield, its frame and a
		/// WaitForSeconds' end time.
		/// </summary>
		internal object wait;
		internal int waitFrame;
		internal double waitUntil;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
