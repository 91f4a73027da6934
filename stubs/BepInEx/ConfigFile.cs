// Stand-in for the BepInEx mod loader's configuration: a .cfg file of [Section] blocks and
// "Key = Value" lines, bound to typed entries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
	public class ConfigFile
	{
		private readonly List<ConfigEntryBase> m_entries = new List<ConfigEntryBase>();
		private Dictionary<string, string> m_fileValues;

		public ConfigFile(string configPath, bool saveOnInit)
		{
			ConfigFilePath = configPath;
			m_fileValues = Read();
			if (saveOnInit)
			{
				Save();
			}
		}

		public string ConfigFilePath { get; }

		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
		{
			return Bind(section, key, defaultValue, new ConfigDescription(description));
		}

		/// <summary>
		/// The entry takes the file's value where the file has one, else the default; the file is
		/// then written with every bound entry.
		/// </summary>
		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
		{
			ConfigEntry<T> entry = new ConfigEntry<T>(new ConfigDefinition(section, key), defaultValue, configDescription);
			// Adds a new entry on every call, so binding one section and key twice keeps two
			// entries and writes the key twice; BepInEx returns the existing entry of that type
			// and throws for another type.
			m_entries.Add(entry);
			ReadInto(entry);
			Save();
			return entry;
		}

		/// <summary>
		/// Reads the file again into every bound entry; a value that does not parse is left alone.
		/// </summary>
		public void Reload()
		{
			m_fileValues = Read();
			m_entries.ForEach(ReadInto);
		}

		/// <summary>
		/// The entry takes the file's value, where the file has one.
		/// </summary>
		private void ReadInto(ConfigEntryBase entry)
		{
			if (m_fileValues.TryGetValue(entry.Definition.ToString(), out string text))
			{
				entry.SetSerializedValue(text);
			}
		}

		/// <summary>
		/// Writes only the bound entries; BepInEx also writes back the values of unbound keys it
		/// read from the file.
		/// </summary>
		private void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (IGrouping<string, ConfigEntryBase> section in m_entries.GroupBy(x => x.Definition.Section))
			{
				sb.AppendLine($"[{section.Key}]").AppendLine();
				foreach (ConfigEntryBase entry in section)
				{
					sb.AppendLine("## " + entry.Description.Description);
					sb.AppendLine($"{entry.Definition.Key} = {entry.GetSerializedValue()}").AppendLine();
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
			File.WriteAllText(ConfigFilePath, sb.ToString());
		}

		private Dictionary<string, string> Read()
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (!File.Exists(ConfigFilePath))
			{
				return values;
			}
			string section = "";
			foreach (string line in File.ReadAllLines(ConfigFilePath).Select(x => x.Trim()))
			{
				int eq = line.IndexOf('=');
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					section = line.Substring(1, line.Length - 2);
				}
				else if (!line.StartsWith("#") && eq > 0)
				{
					values[new ConfigDefinition(section, line.Substring(0, eq).Trim()).ToString()] = line.Substring(eq + 1).Trim();
				}
			}
			return values;
		}
	}

	public sealed class ConfigDefinition
	{
		public ConfigDefinition(string section, string key)
		{
			Section = section;
			Key = key;
		}

		public string Section { get; }

		public string Key { get; }

		public override string ToString()
		{
			return Section + "." + Key;
		}
	}

	public sealed class ConfigDescription
	{
		public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
		{
			Description = description;
			AcceptableValues = acceptableValues;
		}

		public string Description { get; }

		public AcceptableValueBase AcceptableValues { get; }
	}

	public abstract class AcceptableValueBase
	{
		public abstract object Clamp(object value);
	}

	public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
	{
		/// <summary>
		/// Accepts any bounds; BepInEx throws when minValue is not below maxValue.
		/// </summary>
		public AcceptableValueRange(T minValue, T maxValue)
		{
			MinValue = minValue;
			MaxValue = maxValue;
		}

		public T MinValue { get; }

		public T MaxValue { get; }

		public override object Clamp(object value)
		{
			if (MinValue.CompareTo(value) > 0)
			{
				return MinValue;
			}
			return MaxValue.CompareTo(value) < 0 ? MaxValue : value;
		}
	}

	public abstract class ConfigEntryBase
	{
		protected ConfigEntryBase(ConfigDefinition definition, ConfigDescription description)
		{
			Definition = definition;
			Description = description;
		}

		public ConfigDefinition Definition { get; }

		public ConfigDescription Description { get; }

		public abstract object BoxedValue { get; set; }

		internal string GetSerializedValue()
		{
			// Lower-cases every value, strings included, where BepInEx keeps a string's case.
			return Convert.ToString(BoxedValue, CultureInfo.InvariantCulture).ToLowerInvariant();
		}

		internal void SetSerializedValue(string text)
		{
			try
			{
				BoxedValue = Convert.ChangeType(text, BoxedValue.GetType(), CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is OverflowException)
			{
			}
		}
	}

	public sealed class ConfigEntry<T> : ConfigEntryBase
	{
		private T m_value;

		internal ConfigEntry(ConfigDefinition definition, T defaultValue, ConfigDescription description) : base(definition, description)
		{
			m_value = defaultValue;
		}

		public event EventHandler SettingChanged;

		/// <summary>
		/// Kept inside the acceptable range; a change raises SettingChanged.
		/// </summary>
		public T Value
		{
			get { return m_value; }
			set
			{
				T clamped = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
				if (Equals(m_value, clamped))
				{
					return;
				}
				// A change does not save the file here; BepInEx saves it on each set while
				// SaveOnConfigSet is on, as it is by default.
				m_value = clamped;
				SettingChanged?.Invoke(this, new SettingChangedEventArgs(this));
			}
		}

		public override object BoxedValue
		{
			get { return Value; }
			set { Value = (T)value; }
		}
	}

	public sealed class SettingChangedEventArgs : EventArgs
	{
		public SettingChangedEventArgs(ConfigEntryBase changedSetting)
		{
			ChangedSetting = changedSetting;
		}

		public ConfigEntryBase ChangedSetting { get; }
	}
}
