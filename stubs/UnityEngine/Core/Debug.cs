// Stand-in for UnityEngine.Debug (Unity engine replacement): writes to the console and keeps what was
// logged, so the host and tests can read it (Logged and Messages are stand-in only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>Stand-in only: every message logged since the last Engine.Reset.</summary>
		public static readonly List<KeyValuePair<LogType, string>> Messages = new List<KeyValuePair<LogType, string>>();

		/// <summary>Stand-in only: raised for every message.</summary>
		public static event Action<LogType, string> Logged;

		/// <summary>Stand-in only: whether messages are also written to the console.</summary>
		public static bool WriteToConsole = true;

		public static bool isDebugBuild { get; set; } = true;

		static Debug()
		{
			Engine.Resetting += () => Messages.Clear();
		}

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Messages.Add(new KeyValuePair<LogType, string>(type, text));
			if (WriteToConsole)
			{
				Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			}
			if (Logged != null)
			{
				Logged(type, text);
			}
		}

		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception);
		}

		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

	}
}
