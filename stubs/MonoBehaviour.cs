// Stand-in for the Unity engine: MonoBehaviour (life cycle state, Invoke timers, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, on;
		internal List<Coroutine> coroutines;
		internal List<Invocation> invokes;

		// Brings Awake/OnEnable/OnDisable in line with the object's state (scene building defers it).
		internal void Refresh()
		{
			if (destroyed || Engine.building) return;
			bool live = gameObject.activeInHierarchy;
			if (live && !awoken)
			{
				awoken = true;
				Engine.Call(this, "Awake");
				if (destroyed) return;
				live = gameObject.activeInHierarchy;
			}
			if (!live) StopAllCoroutines();
			if (live && enabled != on || !live && on)
			{
				on = !on;
				Engine.Call(this, on ? "OnEnable" : "OnDisable");
			}
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			(invokes ??= new List<Invocation>()).Add(new Invocation { name = methodName, at = Time.t + time, rate = repeatRate, frame = Time.frameCount });
		}

		/// <summary>
		/// This starts even on an inactive GameObject, while Unity refuses there and logs an error.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine();
			c.stack.Push(routine);
			(coroutines ??= new List<Coroutine>()).Add(c);
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public void StopAllCoroutines()
		{
			if (coroutines == null) return;
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
		}

		// Invoke timers and coroutines, once a frame after Update.
		internal void Tick()
		{
			if (invokes != null)
				foreach (Invocation i in invokes.ToArray())
				{
					if (destroyed || i.frame >= Time.frameCount || Time.t + 1e-6 < i.at || !invokes.Contains(i)) continue;
					if (i.rate > 0f) i.at += i.rate;
					else invokes.Remove(i);
					Engine.Call(this, i.name);
				}
			if (coroutines != null)
			{
				foreach (Coroutine c in coroutines.ToArray())
					if (!destroyed && !c.done && c.frame < Time.frameCount) c.Step();
				coroutines?.RemoveAll(c => c.done);
			}
		}
	}

	internal class Invocation
	{
		public string name;
		public double at;
		public float rate;
		public int frame;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal double until;
		internal Coroutine wait;
		internal int frame;
		internal bool done;

		// Runs to the next yield: null waits a frame, WaitForSeconds scaled time, a Coroutine its end,
		// an IEnumerator runs nested.
		internal void Step()
		{
			if (Time.t + 1e-6 < until || wait != null && !wait.done) return;
			wait = null;
			frame = Time.frameCount;
			while (stack.Count > 0)
			{
				IEnumerator e = stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.LogException(x); break; }
				if (!more) { stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator n) { stack.Push(n); continue; }
				if (y is WaitForSeconds w) until = Time.t + w.seconds;
				else wait = y as Coroutine;
				return;
			}
			done = true;
		}
	}
}
