// Stand-in for the BepInEx mod loader's plug-in side: the plug-in attributes, BaseUnityPlugin with
// its config file, Paths and ThreadingHelper.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BepInPlugin : Attribute
	{
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
			this.Version = Version;
		}

		public string GUID { get; }

		public string Name { get; }

		public string Version { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class BepInProcess : Attribute
	{
		public BepInProcess(string ProcessName)
		{
			this.ProcessName = ProcessName;
		}

		public string ProcessName { get; }
	}

	public static class Paths
	{
		/// <summary>
		/// The folder of the config files; the host may set it before it loads a plug-in.
		/// </summary>
		public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		protected BaseUnityPlugin()
		{
			BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
			Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
		}

		public ConfigFile Config { get; }
	}

	public static class ThreadingHelper
	{
		/// <summary>
		/// Runs each call at once, on the caller's thread.
		/// </summary>
		public static ISynchronizeInvoke SynchronizingObject { get; } = new ImmediateInvoker();

		private sealed class ImmediateInvoker : ISynchronizeInvoke
		{
			public bool InvokeRequired
			{
				get { return false; }
			}

			public IAsyncResult BeginInvoke(Delegate method, object[] args)
			{
				throw new NotSupportedException();
			}

			public object EndInvoke(IAsyncResult result)
			{
				throw new NotSupportedException();
			}

			public object Invoke(Delegate method, object[] args)
			{
				return method.DynamicInvoke(args);
			}
		}
	}
}
