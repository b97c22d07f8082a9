// Stand-in for the Unity engine (UnityEngine): working replacement, headless; coroutine handles and the yield instructions, resumed by the stand-in's frame loop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly string m_method;
		internal bool m_done;
		// What the last step yielded, and when.
		internal object m_wait;
		internal int m_waitFrame;
		internal int m_waitFixed;
		internal double m_until;

		internal Coroutine(MonoBehaviour _owner, IEnumerator _routine, string _method)
		{
			m_owner = _owner;
			m_routine = _routine;
			m_method = _method;
		}

		internal void Finish()
		{
			m_done = true;
			m_wait = null;
			m_owner.m_routines.Remove(this);
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	// Scaled game time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float _seconds) { m_seconds = _seconds; }
	}

	// Unscaled time of the frame loop (not the wall clock).
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double m_until;

		public WaitForSecondsRealtime(float _time) { m_until = Time.s_realtime + _time; }

		public override bool keepWaiting => Time.s_realtime < m_until - 1e-6;
	}

	// Resumes after the next fixed step.
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> _predicate) { m_predicate = _predicate; }

		public override bool keepWaiting => !m_predicate();
	}

	// A scene load in progress (see SceneManager.LoadSceneAsync).
	public class AsyncOperation : YieldInstruction
	{
		public bool allowSceneActivation { get; set; } = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
	}
}
