/*
 * Runs a console session against the simulated game. Host.Start builds the world and the plug-in
 * once, then each input line is split into words and dispatched by Run, which picks a command by
 * its name and word count. Run returns false for an unknown command, a wrong number of words or an
 * argument that does not parse, and Main then prints the usage line. Commands share the state Host
 * keeps, so an earlier pickup, cast or connect stays in effect for later ones.
 */
using System;
using System.Globalization;
using soldavex.ValheimMods;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Starts the game with the plug-in, then takes the player's actions from standard input, one a
	/// line, until the input ends or "quit".
	/// </summary>
	public static class Program
	{
		private const string usage = "usage: recipes | skill LEVEL QUALITY | cast | wait SECONDS | bait NAME | fishspawn | pickup QUALITY | connect | quit";

		public static void Main()
		{
			Host.Start();
			string line;
			// The trimmed line must equal quit exactly: "quit now" gives the key "quit/2", which
			// matches no case, so it only prints the usage.
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				// A blank or all-space line splits into no words and is skipped without the usage
				// line.
				if (words.Length > 0 && !Run(words))
				{
					Console.WriteLine(usage);
				}
			}
			UnityEngine.Object.Destroy(Host.Plugin);
		}

		private static bool Run(string[] words)
		{
			float number;
			int quality;
			// The key joins the command and the word count, so "skill 40 2" becomes "skill/3"; a
			// known command with too few or too many words matches no case and falls through to
			// false.
			switch (words[0] + "/" + words.Length)
			{
				case "recipes/1":
					PrintRecipe("Recipe_FishingRod");
					PrintRecipe("Recipe_FishingBait");
					PrintItem("FishingRod");
					PrintItem("FishingBait");
					Console.WriteLine($"Recipe_Fish1: made at {Host.Recipe("Recipe_Fish1").m_craftingStation?.name ?? "no station"}");
					return true;
				case "skill/3":
					// The level is parsed with the invariant culture, so "skill 37.5 3" reads the
					// same whatever the system locale; the quality goes through int.TryParse with
					// the current culture.
					if (!float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number) || !int.TryParse(words[2], out quality)) return false;
					Console.WriteLine($"fishing skill factor: {Host.SkillFactor(Skills.SkillType.Fishing, number, Host.Item(ReelySpecTackleLure.rodPrefabName, quality)):F2}");
					return true;
				case "cast/1":
					Console.WriteLine($"float scale: {Host.Cast("FishingBaitOcean").transform.localScale.x:F2}");
					return true;
				case "wait/2":
					if (!float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return false;
					foreach (Character c in Host.Wait(number))
					{
						// Depth is the water level less the creature's height, positive below the
						// surface: at water level 30 a creature at y 22 prints 8.0.
						Console.WriteLine($"{c.name} came up: level {c.m_level}, depth {ZoneSystem.instance.m_waterLevel - c.transform.position.y:F1}");
					}
					return true;
				case "bait/2":
					Console.WriteLine(Host.Offer(words[1]) ? "hooked" : "not hooked");
					return true;
				case "fishspawn/1":
					Console.WriteLine(Host.SpawnInBase("Fish1") ? "fish spawn in the base: allowed" : "fish spawn in the base: refused");
					return true;
				case "pickup/2":
					if (!int.TryParse(words[1], out quality)) return false;
					Host.Player.m_inventory.AddItem(Host.Item(ReelySpecTackleLure.rodPrefabName, quality));
					Console.WriteLine($"picked up a fishing rod of quality {quality}");
					return true;
				case "connect/1":
					Host.Connect();
					Console.WriteLine("connected to the server");
					return true;
			}
			return false;
		}

		private static void PrintRecipe(string name)
		{
			Recipe r = Host.Recipe(name);
			if (r == null)
			{
				Console.WriteLine($"{name}: none");
				return;
			}
			Console.WriteLine($"{name}: {r.m_craftingStation?.name} level {r.m_minStationLevel}, makes {r.m_amount}, repaired at {r.m_repairStation?.name ?? "no station"}");
			foreach (Piece.Requirement req in r.m_resources)
			{
				Console.WriteLine($"  {req.m_resItem.name} {req.m_amount}, {req.m_amountPerLevel} a level, recovered: {req.m_recover}");
			}
		}

		private static void PrintItem(string prefab)
		{
			ItemDrop.ItemData.SharedData s = Host.ItemShared(prefab);
			Console.WriteLine($"{prefab}: max quality {s.m_maxQuality}, durability {s.m_maxDurability} (used: {s.m_useDurability}), repairable: {s.m_canBeReparied}, \"{s.m_description}\"");
		}
	}
}
