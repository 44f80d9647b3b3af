// Stand-in for the Unity engine API (UnityEngine): MonoBehaviour, coroutines and Invoke, not Unity's code.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// The base class always reports done, so a coroutine that yields a plain AsyncOperation
		/// resumes on the next frame, because Ready first waits for the frame count to pass the
		/// frame of the yield. Unity's isDone reports whether the operation has actually finished.
		/// </summary>
		public virtual bool isDone { get { return true; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;
		internal int frame;
		internal bool late, done;
		internal double until;
		internal Coroutine waiter;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started, enabledState;
		internal MethodInfo[] messages;

		internal override void ResetForCopy(Component source)
		{
			base.ResetForCopy(source);
			started = enabledState = false;
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object[] args;
			MethodInfo m = Engine.Pick(GetType(), methodName, value, out args);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutines.Start(this, (IEnumerator)m.Invoke(this, args), methodName);
		}

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.routine == routine); }
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.method == methodName); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

		public void Invoke(string methodName, float time)
		{
			Coroutines.invokes.Add(new Coroutines.Call { owner = this, method = methodName, due = Time.now + time, frame = Time.frameCount });
		}

		public void CancelInvoke() { Coroutines.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Coroutines.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
		public bool IsInvoking() { return Coroutines.invokes.Exists(i => i.owner == this); }
		public bool IsInvoking(string methodName) { return Coroutines.invokes.Exists(i => i.owner == this && i.method == methodName); }
	}

	internal static class Coroutines
	{
		internal sealed class Call
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double due;
			internal int frame;
		}

		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal static readonly List<Call> invokes = new List<Call>();
		internal static bool inEndOfFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.destroyed || owner.go.asset || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, method = method };
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, System.Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running.ToArray())
				if (ReferenceEquals(c.owner, owner) && match(c)) { c.done = true; running.Remove(c); }
		}

		// Runs the coroutine to its next yield and records what it waits for.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (System.Exception e) { Engine.Report(e); more = false; }
				if (c.done) return;
				if (!more) { Finish(c); return; }
				object y = c.routine.Current;
				if (y is IEnumerator) y = Start(c.owner, (IEnumerator)y, null);
				c.wait = y;
				c.frame = Time.frameCount;
				c.late = inEndOfFrame;
				if (y is WaitForSeconds) c.until = Time.now + ((WaitForSeconds)y).seconds;
				Coroutine child = y as Coroutine;
				if (child == null) return;
				if (!child.done) { child.waiter = c; return; }
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
			Coroutine w = c.waiter;
			if (w != null && !w.done && w.wait == c) Step(w);
		}

		static bool Ready(Coroutine c)
		{
			object y = c.wait;
			if (y is WaitForEndOfFrame) return false;
			if (y is Coroutine) return ((Coroutine)y).done;
			if (Time.frameCount <= c.frame) return false;
			if (y is WaitForSeconds) return Time.now >= c.until - 1e-6;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			if (y is WWW) return ((WWW)y).isDone;
			return true;
		}

		// After Update: coroutines whose wait is over, then the Invokes that are due.
		internal static void Resume()
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.done && Ready(c)) Step(c);
			foreach (Call i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.frameCount <= i.frame || Time.now < i.due - 1e-6 || !invokes.Remove(i)) continue;
				MethodInfo m = Engine.Message(i.owner.GetType(), i.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Engine.Call(i.owner, m, null);
			}
		}

		internal static void EndOfFrame()
		{
			inEndOfFrame = true;
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.wait is WaitForEndOfFrame && (!c.late || c.frame < Time.frameCount)) Step(c);
			inEndOfFrame = false;
		}
	}
}
