// Stand-in for the Unity engine's MonoBehaviour: coroutines, Invoke and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awakened;
		internal bool started;
		internal long wakeOrder;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Player.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
			return StartCoroutine((IEnumerator)m.Invoke(this, args));
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				// Matches on the iterator's name, so coroutines started from an IEnumerator are
				// stopped here too. Unity's StopCoroutine(string) stops only coroutines that were
				// started by method name.
				if (c.methodName == methodName) c.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray()) c.Stop();
		}

		public void Invoke(string methodName, float time) { invokes.Add(new PendingInvoke(methodName, Time.time + time)); }

		public bool IsInvoking(string methodName) { return invokes.Exists(i => i.methodName == methodName); }

		public void CancelInvoke() { invokes.Clear(); }

		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.methodName == methodName); }

		internal void RunInvokes()
		{
			foreach (PendingInvoke i in invokes.ToArray())
			{
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				Player.Call(this, i.methodName, null);
			}
		}

		internal void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.Ready()) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
		}
	}

	internal class PendingInvoke
	{
		public readonly string methodName;
		public readonly float at;

		public PendingInvoke(string methodName, float at)
		{
			this.methodName = methodName;
			this.at = at;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		private readonly MonoBehaviour owner;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private object waitingOn;
		private float resumeAt;
		private int steppedFrame;
		internal bool done;
		internal readonly string methodName;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
			// The compiler names an iterator after its method: <Name>d__N.
			string n = routine.GetType().Name;
			methodName = n.StartsWith("<") && n.IndexOf('>') > 1 ? n.Substring(1, n.IndexOf('>') - 1) : n;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		internal bool Ready()
		{
			if (steppedFrame == Time.frameCount) return false;
			switch (waitingOn)
			{
				case WaitForSeconds _: return Time.time >= resumeAt;
				case Coroutine c: return c.done;
				case WWW w: return w.isDone;
				default: return true;
			}
		}

		/// Runs the routine on to its next yield (nested IEnumerators run in place).
		internal void Step()
		{
			waitingOn = null;
			steppedFrame = Time.frameCount;
			while (!done && stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					break;
				}
				if (done) return;
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitingOn = y;
				if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
			done = true;
		}
	}
}
