// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;

namespace UnityEngine {
	/// <summary>
	/// Logging: each message goes to standard error (standard output stays for the program's own screen) and to
	/// Application.logMessageReceived / logMessageReceivedThreaded.
	/// </summary>
	public static class Debug {
		public static void Log(object message) { Write(LogType.Log, Text(message), null); }

		public static void Log(object message, Object context) { Log(message); }

		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }

		public static void LogWarning(object message, Object context) { LogWarning(message); }

		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

		public static void LogError(object message) { Write(LogType.Error, Text(message), null); }

		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void LogException(Exception exception) {
			if (exception == null) return;
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? string.Empty);
		}

		public static void LogException(Exception exception, Object context) { LogException(exception); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static void Write(LogType type, string message, string stackTrace) {
			if (stackTrace == null) stackTrace = type == LogType.Error ? Environment.StackTrace : string.Empty;
			string prefix = type == LogType.Log ? string.Empty : type + ": ";
			string line = type == LogType.Exception && stackTrace.Length > 0 ? prefix + message + Environment.NewLine + stackTrace : prefix + message;
			Console.Error.WriteLine(line);
			Application.Report(message, stackTrace, type);
		}
	}
}
