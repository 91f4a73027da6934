using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace soldavex.ValheimMods
{
	/// <summary>
	/// Watches the plug-in's config file, and carries the server's values of the server-enforced
	/// entries to its clients.
	/// </summary>
	public class ServerConfiguration
	{
		private const string rpcName = "RSTL_ServerConfig";
		private const string pairDelimiter = ";";
		private const string keyDelimiter = "=";

		private ConfigFile config;
		private BaseUnityPlugin plugin;
		private FileSystemWatcher watcher;
		private readonly Dictionary<ConfigEntryBase, EventHandler> serverEntries = new Dictionary<ConfigEntryBase, EventHandler>();
		private IDictionary<string, string> serverValues = new Dictionary<string, string>();

		public static ServerConfiguration Instance { get; } = new ServerConfiguration();

		public void Setup(ConfigFile config, BaseUnityPlugin plugin)
		{
			this.config = config;
			this.plugin = plugin;
		}

		/// <summary>
		/// Reloads the config file whenever it changes; a server then sends its new values to
		/// every peer.
		/// </summary>
		public void CreateConfigWatcher()
		{
			watcher = Utils.CreateFileWatcher(config.ConfigFilePath, (s, e) =>
			{
				config.Reload();
				if (ZNet.instance != null && ZNet.instance.IsServer())
				{
					foreach (ZNetPeer peer in ZNet.instance.GetPeers()) SendValues(peer.m_rpc);
				}
			});
		}

		public void AddServerEntry(ConfigEntryBase entry, EventHandler handler)
		{
			serverEntries[entry] = handler;
		}

		/// <summary>
		/// The server's value of the entry, as text; none on the server itself or before the
		/// server's values have come.
		/// </summary>
		public bool TryGetServerValue(ConfigEntryBase entry, out string value)
		{
			value = null;
			return ZNet.instance != null && !ZNet.instance.IsServer() && serverValues.TryGetValue(entry.Definition.Key, out value);
		}

		private string CurrentValue(ConfigEntryBase entry)
		{
			return TryGetServerValue(entry, out string value) ? value : entry.BoxedValue.ToString();
		}

		private void SendValues(ZRpc rpc)
		{
			ZPackage pkg = new ZPackage();
			pkg.Write(Utils.SerializeFromDictionary(pairDelimiter, keyDelimiter, serverEntries.Keys.ToDictionary(x => x.Definition.Key, x => x.BoxedValue)));
			rpc.Invoke(rpcName, pkg);
		}

		/// <summary>
		/// Takes the server's values; the handler of each entry whose value changes that way runs.
		/// </summary>
		private void ReceiveValues(ZRpc rpc, ZPackage pkg)
		{
			Dictionary<ConfigEntryBase, string> before = serverEntries.Keys.ToDictionary(x => x, CurrentValue);
			IDictionary<string, string> received = new Dictionary<string, string>();
			Utils.DeserializeToDictionary(pkg.ReadString(), pairDelimiter, keyDelimiter, ref received);
			serverValues = received;
			foreach (KeyValuePair<ConfigEntryBase, EventHandler> entry in serverEntries)
			{
				if (entry.Value != null && before[entry.Key] != CurrentValue(entry.Key))
					entry.Value(entry.Key, new SettingChangedEventArgs(entry.Key));
			}
		}

		[HarmonyPatch(typeof(ZNet), nameof(ZNet.OnNewConnection))]
		private static class ZNet_OnNewConnection_Patch
		{
			private static void Postfix(ZNet __instance, ZNetPeer peer)
			{
				if (__instance.IsServer()) Instance.SendValues(peer.m_rpc);
				else peer.m_rpc.Register<ZPackage>(rpcName, Instance.ReceiveValues);
			}
		}
	}
}
