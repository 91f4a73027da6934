/*
 * Wraps Unity's debug log in one shared logger that puts the mod name before each message and
 * drops messages above the set level. The first GetLogger(level, name) call creates the instance.
 * Later callers use the parameterless GetLogger, which throws until that first call has happened.
 */
using BepInEx;
using BepInEx.Configuration;
using System;
using UnityEngine;

namespace soldavex.ValheimMods
{
	public class Logging
	{
		/// <summary>
		/// Held for the whole process and never replaced once set.
		/// </summary>
		private static Logging _logger;  // singleton :~(

		/// <summary>
		/// Higher numbers are more verbose, and a message prints when LogLevel is at least its
		/// level; LogLevel 3 prints Info, Warning, Error and Critical but not Debug or Trace.
		/// </summary>
		public const int TRACE = 5;
		public const int DEBUG = 4;
		public const int INFO = 3;
		public const int WARNING = 2;
		public const int ERROR = 1;
		public const int CRITICAL = 0;

		public int LogLevel { get; set; }

		public string ModName { get; set; }

		private Logging(int level, string name)
		{
			LogLevel = level;
			ModName = name;
		}

		/// <summary>
		/// Later calls return the existing instance and ignore their arguments; to change the level
		/// or name, set LogLevel or ModName directly.
		/// </summary>
		public static Logging GetLogger(int level, string name)
		{
			if (_logger == null)
				_logger = new Logging(level, name);
			return _logger;
		}

		public static Logging GetLogger()
		{
			if (_logger == null)
				throw new NullReferenceException("Logger not initialized");
			return _logger;
		}

		public void Trace(string msg)
		{
			if (LogLevel >= TRACE)
				UnityEngine.Debug.Log(Message(msg));
		}

		public void Debug(string msg)
		{
			if (LogLevel >= DEBUG)
				UnityEngine.Debug.Log(Message(msg));
		}

		public void Info(string msg)
		{
			if (LogLevel >= INFO)
				UnityEngine.Debug.Log(Message(msg));
		}

		public void Warning(string msg)
		{
			if (LogLevel >= WARNING)
				UnityEngine.Debug.LogWarning(Message(msg));
		}

		public void Error(string msg)
		{
			if (LogLevel >= ERROR)
				UnityEngine.Debug.LogWarning(Message(msg));
		}

		public void Error(Exception e)
		{
			Error(e, false);
		}

		public void Error(Exception e, bool stackTrace)
		{
			if (LogLevel >= ERROR)
			{
				UnityEngine.Debug.LogWarning(Message(e.Message));
				if (stackTrace)
					UnityEngine.Debug.LogWarning(e.StackTrace);
			}
		}

		public void Critical(Exception e)
		{
			// CRITICAL is 0, so this prints for any LogLevel of zero or more and always includes
			// the stack trace.
			if (LogLevel >= CRITICAL)
			{
				UnityEngine.Debug.LogError(Message(e.Message));
				UnityEngine.Debug.LogError(e.StackTrace);
			}
		}

		/// <summary>
		/// Logger output format
		/// </summary>
		/// <param name="msg">Input message</param>
		/// <returns>String with formatted message</returns>
		private string Message(string msg)
		{
			// For example, ModName "Mod" and msg "ready" give "Mod: ready".
			return $"{ModName}: {msg}";
		}
	}
}
