using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Web requests of the game's services (store lists, statistics, support, images) through the
/// engine's WWW. The coroutine forms wait for the answer; the plain forms run the coroutine on the
/// manager's own object and call back when it ends.
/// </summary>
public class HttpManager : MonoBehaviour
{
	/// <summary>
	/// The outcome of one request.
	/// </summary>
	public class Request
	{
		public bool isDone { get; internal set; }
		public string error { get; internal set; }
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }

		public bool isSuccess {
			get { return isDone && string.IsNullOrEmpty(error); }
		}
	}

	#region Properties
	private static HttpManager m_Instance;

	private static HttpManager instance {
		get {
			if (m_Instance == null)
				m_Instance = PluginUtility.CreateSinglton<HttpManager>();
			return m_Instance;
		}
	}
	#endregion

	#region Public methods
	public static void GET(string _Name, string _Url, Action<Request> _Done, bool _IgnoreProxy = false, bool _Silent = false)
	{
		instance.StartCoroutine(GETCoroutine(_Name, _Url, _Done, _IgnoreProxy, _Silent));
	}

	public static void POST(string _Name, string _Url, WWWForm _Form, Action<Request> _Done, bool hasAttach = false)
	{
		instance.StartCoroutine(Send(_Name, new WWW(_Url, _Form), _Done, false));
	}

	/// <summary>
	/// The engine's WWW takes no proxy setting, so _IgnoreProxy changes nothing here.
	/// </summary>
	public static IEnumerator GETCoroutine(string _Name, string _Url, Action<Request> _Done, bool _IgnoreProxy = false, bool _Silent = false)
	{
		return Send(_Name, new WWW(_Url), _Done, _Silent);
	}

	public static IEnumerator POSTCoroutine(string _Name, string _Url, byte[] _Data, Action<Request> _Done, bool _IgnoreProxy = false, bool _Silent = false)
	{
		return Send(_Name, new WWW(_Url, _Data), _Done, _Silent);
	}

	public static IEnumerator POSTCoroutine(string _Name, string _Url, byte[] _Data, Dictionary<string, string> _Headers, Action<Request> _Done, bool _IgnoreProxy = false, bool _Silent = false)
	{
		return Send(_Name, new WWW(_Url, _Data, _Headers), _Done, _Silent);
	}
	#endregion

	#region Private methods
	private static IEnumerator Send(string _Name, WWW _Www, Action<Request> _Done, bool _Silent)
	{
		if (!_Silent)
			Print.Log(string.Format("[HttpManager] {0}: {1}", _Name, _Www.url));

		yield return _Www;

		Request request = new Request { isDone = true, error = _Www.error, bytes = _Www.bytes, text = _Www.text };
		if (!string.IsNullOrEmpty(request.error))
			Print.LogWarning(string.Format("[HttpManager] {0} failed: {1}", _Name, request.error));

		if (_Done != null)
			_Done(request);
	}
	#endregion
}
