// Stand-in for the C# promise library (namespace Promises) that the scripts use: a promise is
// resolved once, by success, failure or cancellation, and runs the handlers of that outcome; a
// handler added after the outcome runs at once.
using System;
using System.Collections.Generic;

namespace Promises
{
	public enum PromiseState { Pending, Succeeded, Failed, Cancelled }

	public class Promise
	{
		private readonly List<Action> m_Resolved = new List<Action>();
		private readonly List<Action> m_Succeeded = new List<Action>();
		private readonly List<Action<string>> m_Failed = new List<Action<string>>();
		private readonly List<Action<string>> m_Cancelled = new List<Action<string>>();

		public PromiseState State { get; private set; }
		public string Reason { get; private set; }
		public bool IsResolved { get { return State != PromiseState.Pending; } }

		public Promise OnSuccess(Action _Handler) { return Add(m_Succeeded, _Handler, PromiseState.Succeeded); }
		protected void AddSucceeded(Action _Handler) { Add(m_Succeeded, _Handler, PromiseState.Succeeded); }
		public Promise OnFail(Action _Handler) { return OnFail(_Reason => _Handler()); }
		public Promise OnFail(Action<string> _Handler) { return Add(m_Failed, _Handler, PromiseState.Failed); }
		public Promise OnCancel(Action _Handler) { return OnCancel(_Reason => _Handler()); }
		public Promise OnCancel(Action<string> _Handler) { return Add(m_Cancelled, _Handler, PromiseState.Cancelled); }

		public Promise OnResolved(Action _Handler)
		{
			if (IsResolved)
				_Handler();
			else
				m_Resolved.Add(_Handler);
			return this;
		}

		/// <summary>
		/// After this promise succeeds, runs _Next and follows the promise it returns; a failure or
		/// cancellation is handed on.
		/// </summary>
		public Promise<T> Then<T>(Func<Promise<T>> _Next)
		{
			Deferred<T> result = new Deferred<T>();
			OnSuccess(() => {
				Promise<T> next = _Next();
				next.OnSuccess((T _Value) => result.Success(_Value));
				next.OnFail((string _Reason) => result.Fail(_Reason));
				next.OnCancel((string _Reason) => result.Cancel(_Reason));
			});
			OnFail((string _Reason) => result.Fail(_Reason));
			OnCancel((string _Reason) => result.Cancel(_Reason));
			return result;
		}

		protected bool Resolve(PromiseState _State, string _Reason)
		{
			if (IsResolved)
				return false;
			State = _State;
			Reason = _Reason;
			if (_State == PromiseState.Succeeded)
				foreach (Action handler in m_Succeeded.ToArray())
					handler();
			else
				foreach (Action<string> handler in (_State == PromiseState.Failed ? m_Failed : m_Cancelled).ToArray())
					handler(_Reason);
			foreach (Action handler in m_Resolved.ToArray())
				handler();
			return true;
		}

		private Promise Add<H>(List<H> _List, H _Handler, PromiseState _When)
		{
			if (!IsResolved)
				_List.Add(_Handler);
			else if (State == _When)
				Invoke(_Handler);
			return this;
		}

		private void Invoke<H>(H _Handler)
		{
			Action action = _Handler as Action;
			if (action != null)
				action();
			else
				((Action<string>)(object)_Handler)(Reason);
		}
	}

	public class Promise<T> : Promise
	{
		public T Value { get; private set; }

		public Promise<T> OnSuccess(Action<T> _Handler)
		{
			AddSucceeded(() => _Handler(Value));
			return this;
		}

		protected bool Resolve(T _Value)
		{
			Value = _Value;
			return Resolve(PromiseState.Succeeded, null);
		}
	}

	public class Deferred : Promise
	{
		public void Success() { Resolve(PromiseState.Succeeded, null); }
		public void Fail() { Fail(null); }
		public void Fail(string _Reason) { Resolve(PromiseState.Failed, _Reason); }
		public void Cancel() { Cancel(null); }
		public void Cancel(string _Reason) { Resolve(PromiseState.Cancelled, _Reason); }
	}

	public class Deferred<T> : Promise<T>
	{
		public void Success() { Resolve(default(T)); }
		public void Success(T _Value) { Resolve(_Value); }
		public void Fail() { Fail(null); }
		public void Fail(string _Reason) { Resolve(PromiseState.Failed, _Reason); }
		public void Cancel() { Cancel(null); }
		public void Cancel(string _Reason) { Resolve(PromiseState.Cancelled, _Reason); }
	}
}
