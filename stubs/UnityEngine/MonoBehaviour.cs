// Stand-in for Unity's MonoBehaviour (UnityEngine): Invoke and coroutines, run by UnityHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;


		// ---- Invoke ----
		public void Invoke(string methodName, float time) { UnityHost.AddInvoke(this, methodName, time, -1f); }
		public void CancelInvoke(string methodName) { UnityHost.CancelInvoke(this, methodName); }
		public bool IsInvoking(string methodName) { return UnityHost.IsInvoking(this, methodName); }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			var co = new Coroutine(this, routine, methodName);
			if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				co.m_Done = true;
				return co;
			}
			UnityHost.StartCoroutine(co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = UnityHost.FindMethod(GetType(), methodName, value != null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutine(routine, methodName);
		}
		public void StopCoroutine(Coroutine routine) { UnityHost.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { UnityHost.StopCoroutines(this, c => c.m_MethodName == methodName); }
		public void StopAllCoroutines() { UnityHost.StopCoroutines(this, c => true); }
	}

	public class YieldInstruction { }

	// A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_ResumeAt;
		internal int m_StepFrame = -1;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner; m_Root = routine; m_MethodName = methodName;
			m_Stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// A scene load or other background work; done when the host has finished it.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		/// <summary>
		/// A handler added after Finish has run is never called in this stub, unlike Unity, which
		/// calls it at once when the operation is already done.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Finish() { isDone = true; progress = 1f; completed?.Invoke(this); }
	}
}
