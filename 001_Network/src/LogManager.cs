/*
 * Writes Unity log output to an HTML file in the temporary cache folder. The MonoBehaviour starts
 * with the Print wrapper turned off. EnableLogging picks a logger for the platform and attaches
 * its LogHandler to Unity's threaded log event. DisableLogging detaches the handler and closes the
 * file, and OnDisable calls it. The HtmlLogger opens its file in Init, writes one HTML paragraph
 * per message, and closes the page in Destroy.
 */
using System;
using System.Timers;
using UnityEngine;
using System.IO;

public class LogManager : MonoBehaviour
{

	/// <summary>
	/// The contract a log backend meets: Init before any LogHandler call, and Destroy once logging
	/// stops.
	/// </summary>
	private interface ILogger
	{
		void Init();
		void Destroy();

		void LogHandler(string _LogString, string _StackTrace, LogType _Type);
	}

	// do not log anything
	private class NullLogger : ILogger
	{
		public void Init() { }
		public void Destroy() { }

		public void LogHandler(string _LogString, string _StackTrace, LogType _Type) { }
	}

	// make nice html page
	private class HtmlLogger : ILogger
	{
		/// <summary>
		/// Null until Init succeeds and again after Destroy, so LogHandler writes nothing outside
		/// that window.
		/// </summary>
		private TextWriter m_TextWriter;

		public void Init()
		{
			try
			{
				// The name comes from LogFileName, which reads the clock on each call, so every
				// Init makes a new file.
				string logFileName = HWPath.Combine(HWPath.TemporaryCachePath, LogManager.LogFileName + ".html");
				m_TextWriter = File.CreateText(logFileName);
				m_TextWriter.WriteLine("<html><body bgcolor=\"black\">");
				Print.Log("Created log file: " + logFileName);
			}
			catch { }
		}

		public void Destroy()
		{
			try
			{
				if (null != m_TextWriter)
				{
					m_TextWriter.WriteLine("</body></html>");
					m_TextWriter.Dispose();
					m_TextWriter = null;
				}
			}
			catch { }
		}

		/// <summary>
		/// Unity calls this from its threaded log event, so it can run off the main thread, and any
		/// exception is swallowed so logging never throws back into Unity.
		/// </summary>
		public void LogHandler(string _LogString, string _StackTrace, LogType _Type)
		{
			try
			{
				if (null != m_TextWriter)
				{
					var date = DateTime.Now.ToString();

					// replace special chars
					_LogString = _LogString.Replace("<", "&lt;");
					// The message goes between font tags, so its angle brackets are escaped to
					// keep it from being read as markup.
					_LogString = _LogString.Replace(">", "&gt;");

					switch (_Type)
					{
						case LogType.Assert:
						case LogType.Error:
						case LogType.Exception:
							m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"red\">{1}</font><br>", date, _LogString);
							m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
							break;
						case LogType.Log:
							m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"gray\">{1}</font><br>", date, _LogString);
							m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
							break;
						case LogType.Warning:
							m_TextWriter.WriteLine("<p><font color=\"white\">[{0}] </font><font color=\"yellow\">{1}</font><br>", date, _LogString);
							m_TextWriter.WriteLine("<font size=\"-1\" color=\"gray\">{0}</font></p>", _StackTrace);
							break;
					}
					// Each entry is flushed at once, so the file holds everything logged so far if
					// the process ends without Destroy.
					m_TextWriter.Flush();
				}
			}
			catch { }
		}
	}

	ILogger m_Logger = null;

	public static string LogFileName
	{
		// Uses local time with a 12-hour clock plus the AM/PM marker, so names made in the same
		// second are the same.
		get { return string.Format("Log-{0:yyyy-MM-dd_hh-mm-ss-tt}", DateTime.Now); }
	}

	void Awake()
	{
		Print.Initialize();
		Print.Enabled = false;
	}
	void OnDisable()
	{
		DisableLogging ();
	}
	void EnableLogging()
	{
		if (m_Logger != null)
			return ;

		Print.Enabled = true;
		// On the two web-player platforms no logger is made, so nothing is attached there.
		switch (Application.platform)
		{
			case RuntimePlatform.OSXWebPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				break;

			default:
				m_Logger = new HtmlLogger();
				break;
		}

		if (null != m_Logger)
		{
			m_Logger.Init();

			// The handler is attached only after Init has opened the writer.
			Application.logMessageReceivedThreaded += m_Logger.LogHandler;
		}
	}
	void DisableLogging()
	{
		if (m_Logger == null)
			return ;

		Print.Enabled = false;

		// Detaching comes before Destroy, so no message is written while the writer closes.
		Application.logMessageReceivedThreaded -= m_Logger.LogHandler;

		if (null != m_Logger)
		{
			m_Logger.Destroy();
		}
		m_Logger = null;
	}
}
