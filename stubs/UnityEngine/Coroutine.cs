// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections;

namespace UnityEngine {
	/// <summary>The base of the objects a coroutine yields to wait for something.</summary>
	public class YieldInstruction {
	}

	/// <summary>Waits the given number of seconds of game time (Time.time).</summary>
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>Resumes at the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	/// <summary>A scene load started by SceneManager.LoadSceneAsync; yielding it waits until the scene is loaded.</summary>
	public sealed class AsyncOperation : YieldInstruction {
		readonly string m_SceneName;

		internal AsyncOperation(string sceneName) { m_SceneName = sceneName; }

		public bool isDone { get { return !SceneManagement.Scene.IsPending(m_SceneName); } }
	}

	/// <summary>
	/// A running coroutine, as returned by StartCoroutine. Yielding it makes the caller wait until it finishes.
	/// </summary>
	public sealed class Coroutine : YieldInstruction {
		internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Nested, Web, Async }

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_MethodName;
		internal bool m_Done;
		internal Wait m_Wait;
		internal int m_ResumeFrame;
		internal double m_ResumeTime;
		internal Coroutine m_Child;
		/// <summary>The child was started from a yielded IEnumerator, so it stops with this coroutine.</summary>
		internal bool m_OwnsChild;
		internal WWW m_Web;
		internal AsyncOperation m_Async;
		/// <summary>The coroutine that yielded this one and waits for it to finish.</summary>
		internal Coroutine m_Waiter;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			m_Owner = owner;
			m_Routine = routine;
			m_MethodName = methodName;
		}

		/// <summary>Runs the routine to its next yield and records what it waits for.</summary>
		internal void Step() {
			while (!m_Done) {
				bool more;
				m_Wait = Wait.None;
				try {
					more = m_Routine.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e, m_Owner);
					more = false;
				}
				if (m_Done) return;
				if (!more) {
					Finish();
					return;
				}
				if (SetWait(m_Routine.Current)) return;
			}
		}

		/// <summary>Returns false when the yielded value needs no waiting (a finished coroutine).</summary>
		bool SetWait(object yielded) {
			int frame = Time.frameCount;
			if (yielded is WaitForSeconds) {
				m_Wait = Wait.Seconds;
				m_ResumeTime = PlayerLoop.s_Time + ((WaitForSeconds)yielded).m_Seconds;
				m_ResumeFrame = frame + 1;
			} else if (yielded is WaitForEndOfFrame) {
				m_Wait = Wait.EndOfFrame;
				m_ResumeFrame = PlayerLoop.s_InFrame && PlayerLoop.s_Phase < PlayerLoop.Phase.EndOfFrame ? frame : frame + 1;
			} else if (yielded is Coroutine || yielded is IEnumerator) {
				Coroutine child = yielded as Coroutine;
				bool owns = child == null;
				if (owns) child = m_Owner.StartCoroutineInternal((IEnumerator)yielded, null);
				if (m_Done) return true;
				if (child == null || child.m_Done) return false;
				m_Wait = Wait.Nested;
				m_Child = child;
				m_OwnsChild = owns;
				child.m_Waiter = this;
			} else if (yielded is WWW) {
				m_Wait = Wait.Web;
				m_Web = (WWW)yielded;
			} else if (yielded is AsyncOperation) {
				m_Wait = Wait.Async;
				m_Async = (AsyncOperation)yielded;
			} else {
				m_Wait = Wait.NextFrame;
				m_ResumeFrame = frame + 1;
			}
			return true;
		}

		void Finish() {
			m_Done = true;
			PlayerLoop.s_CoroutinesDirty = true;
			Coroutine waiter = m_Waiter;
			m_Waiter = null;
			if (waiter != null && !waiter.m_Done && waiter.m_Child == this) {
				waiter.m_Child = null;
				waiter.Step();
			}
		}

		/// <summary>Stops the coroutine; one waiting for it stays waiting, like in Unity.</summary>
		internal void Stop() {
			m_Done = true;
			m_Waiter = null;
			PlayerLoop.s_CoroutinesDirty = true;
			if (m_OwnsChild && m_Child != null) m_Child.Stop();
		}

		/// <summary>Whether the coroutine should be stepped now; <paramref name="endOfFrame"/> tells which pass asks.</summary>
		internal bool IsDue(bool endOfFrame) {
			if (m_Done) return false;
			int frame = Time.frameCount;
			switch (m_Wait) {
				case Wait.NextFrame: return !endOfFrame && frame >= m_ResumeFrame;
				case Wait.Seconds: return !endOfFrame && frame >= m_ResumeFrame && PlayerLoop.s_Time >= m_ResumeTime;
				case Wait.EndOfFrame: return endOfFrame && frame >= m_ResumeFrame;
				case Wait.Web: return !endOfFrame && (m_Web == null || m_Web.isDone);
				case Wait.Async: return !endOfFrame && m_Async.isDone;
				default: return false;
			}
		}
	}
}
