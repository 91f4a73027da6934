using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BepInEx;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The plug-in is loaded once a run, as the mod loader loads it, in a fresh config folder, with
	/// the log caught.
	/// </summary>
	internal static class Game
	{
		private static readonly StringWriter log = new StringWriter();
		private static readonly TextWriter output = TextWriter.Synchronized(log);

		public static readonly string StartLog;

		static Game()
		{
			if (Directory.Exists(Paths.ConfigPath)) Directory.Delete(Paths.ConfigPath, true);
			Console.SetOut(output);
			StartLog = Output(Host.Start);
		}

		public static string ConfigFile
		{
			get { return Host.Plugin.Config.ConfigFilePath; }
		}

		/// <summary>
		/// What the plug-in logged while action ran.
		/// </summary>
		public static string Output(Action action)
		{
			int start;
			lock (output) start = log.GetStringBuilder().Length;
			action();
			lock (output) return log.ToString().Substring(start);
		}

		/// <summary>
		/// Writes the setting into the config file in place, as an editor does, and waits until the
		/// plug-in has it.
		/// </summary>
		public static void EditConfig(string key, string value, Func<bool> applied)
		{
			string[] lines = File.ReadAllLines(ConfigFile);
			for (int i = 0; i < lines.Length; i++)
			{
				if (lines[i].StartsWith(key + " =")) lines[i] = key + " = " + value;
			}
			File.WriteAllLines(ConfigFile, lines);
			Stopwatch watch = Stopwatch.StartNew();
			while (!applied() && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
			Assert.True(applied(), $"{key} = {value} was not reloaded");
			// Lets the rest of the watcher's events for this write pass.
			Thread.Sleep(200);
		}
	}
}
