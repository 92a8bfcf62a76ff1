// Stand-in for Unity's MonoBehaviour (coroutines, Invoke), YieldInstruction, WaitForSeconds and
// Coroutine. Coroutines are resumed by EngineLoop once per frame after Update; WaitForSeconds uses scaled time.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Unity's MonoBehaviour also has StopCoroutine, InvokeRepeating, CancelInvoke and
	/// StartCoroutine by method name, which are absent in this stub.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public MonoBehaviour() { }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (go is null || destroyed || !go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			EngineLoop.coroutines.Add(co);
			EngineLoop.StepCoroutine(co);
			return co;
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this);
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.invokes.Add(new EngineLoop.PendingInvoke { owner = this, method = methodName, due = Time.time + time });
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		internal object waitFor;
		internal int yieldFrame;
		internal float resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}
	}
}
