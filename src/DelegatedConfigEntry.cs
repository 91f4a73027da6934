using BepInEx.Configuration;
using System;

namespace soldavex.ValheimMods
{
	/// <summary>
	/// A config entry with the handler that follows its changes; an entry made with serverSync
	/// takes the server's value while this game is a client of a server.
	/// </summary>
	public class DelegatedConfigEntry<T>
	{
		private readonly EventHandler handler;
		private ConfigEntry<T> configEntry;

		public DelegatedConfigEntry(bool serverSync) : this(null, serverSync)
		{
		}

		public DelegatedConfigEntry(EventHandler handler, bool serverSync)
		{
			this.handler = handler;
			ServerSync = serverSync;
		}

		/// <summary>
		/// True for the settings that the server enforces.
		/// </summary>
		public bool ServerSync { get; }

		/// <summary>
		/// Setting it hooks the handler to the entry's SettingChanged.
		/// </summary>
		public ConfigEntry<T> ConfigEntry
		{
			get { return configEntry; }
			set
			{
				configEntry = value;
				if (handler != null) configEntry.SettingChanged += handler;
				if (ServerSync) ServerConfiguration.Instance.AddServerEntry(configEntry, handler);
			}
		}

		public T Value
		{
			get
			{
				if (ServerSync && ServerConfiguration.Instance.TryGetServerValue(configEntry, out string serverValue))
					return Utils.TypedValue<T>(serverValue);
				return configEntry.Value;
			}
		}
	}
}
