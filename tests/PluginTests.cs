/*
 * Exercises the plug-in as a whole: the settings and patches it sets up on load, unpatching when
 * it is destroyed, a log level reloaded from the edited file, and settings synced from a server to
 * a client. The constructor touches Game.StartLog so the plug-in is loaded, and fetches a quality
 * 4 rod for the skill checks. Tests that remove patches, switch the network role or edit the file
 * leave the plug-in in a state the other tests' defaults expect.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using HarmonyLib;
using soldavex.ValheimMods;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PluginTests
	{
		/// <summary>
		/// The owner ID the plug-in's Harmony patches carry; counting by owner leaves out patches
		/// of anyone else.
		/// </summary>
		private const string harmonyId = "soldavex.valheim_mod.reelyspectacklelure";
		private readonly ItemDrop.ItemData rod;

		public PluginTests()
		{
			Assert.NotNull(Game.StartLog);
			rod = Host.Item(ReelySpecTackleLure.rodPrefabName, 4);
		}

		[Fact]
		public void LoadWritesEverySettingAndAppliesEveryPatch()
		{
			Assert.Contains("ReelySpecTackleLure: Awake", Game.StartLog);
			string[] lines = File.ReadAllLines(Game.ConfigFile);
			foreach (string setting in new[] { "LogLevel = 3", "UseRodBonus = true", "FloatSize = 1", "NoBaseRestrictedSpawn = false", "EnableSerpentSpawn = true", "EnableLeviathanSpawn = true", "EnableCraftableTackle = true", "RegularBaitHookChance = 0", "SkinFishInField = false" })
			{
				Assert.Contains(setting, lines);
			}
			// Nine methods carry the plug-in's patches, and two tackle recipes, the rod and the
			// bait, are loaded.
			Assert.Equal(9, Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Contains(harmonyId)));
			Assert.Equal(2, ReelySpecTackleLure.rstlRecipes.RecipeList.Count);
		}

		[Fact]
		public void DestroyingThePluginLeavesTheGamesOwnSkillFactor()
		{
			Game.Output(() => Object.Destroy(Host.Plugin));
			Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m).Owners.Contains(harmonyId));
			// With the patches gone, the rod gives the game's own 0.5.
			Assert.Equal(0.5f, Host.SkillFactor(Skills.SkillType.Fishing, 50f, rod), 3);
			// The other tests need the plug-in's patches back.
			new Harmony(harmonyId).PatchAll(typeof(ReelySpecTackleLure).Assembly);
			Assert.Equal(0.65f, Host.SkillFactor(Skills.SkillType.Fishing, 50f, rod), 3);
		}

		[Fact]
		public void LogLevelEditedInTheFileFiltersAtOnceAndIsClamped()
		{
			// At level 3 the skill bonus message is filtered out.
			Assert.DoesNotContain("Fishing Skill with Rod Bonus", Game.Output(() => Host.SkillFactor(Skills.SkillType.Fishing, 50f, rod)));
			// A written 9 is clamped to 5, so the wait looks for 5 and not 9; the later edit puts
			// back the default 3.
			Game.EditConfig("LogLevel", "9", () => ReelySpecTackleLure.Log.LogLevel == 5);
			Assert.Contains("ReelySpecTackleLure: Fishing Skill with Rod Bonus 0.65", Game.Output(() => Host.SkillFactor(Skills.SkillType.Fishing, 50f, rod)));
			Game.EditConfig("LogLevel", "3", () => ReelySpecTackleLure.Log.LogLevel == 3);
		}

		[Fact]
		public void AConnectedClientPlaysByTheServersValues()
		{
			Host.Connect();
			ReelySpecTackleLure.useRodBonus.ConfigEntry.Value = false;
			ReelySpecTackleLure.debugLevel.ConfigEntry.Value = 2;
			// As a client, the local edit of UseRodBonus is overruled by the server's true, but
			// LogLevel keeps the local 2, so it is not one of the synced values.
			Assert.True(ReelySpecTackleLure.useRodBonus.Value);
			Assert.Equal(2, ReelySpecTackleLure.debugLevel.Value);
			Assert.Equal(0.65f, Host.SkillFactor(Skills.SkillType.Fishing, 50f, rod), 3);

			// The server's file changes: it sends the new value, which rules over the client's own.
			Host.Net.m_isServer = true;
			Game.EditConfig("RegularBaitHookChance", "40", () => Traverse.Create(ServerConfiguration.Instance).Field("serverValues").GetValue<IDictionary<string, string>>().Contains(new KeyValuePair<string, string>("RegularBaitHookChance", "40")));
			Host.Net.m_isServer = false;
			// Back as a client, the local 0 is overruled by the server's 40.
			ReelySpecTackleLure.genericBaitChance.ConfigEntry.Value = 0;
			Assert.Equal(40, ReelySpecTackleLure.genericBaitChance.Value);

			// The rest of the run plays as the server, by its own values.
			Host.Net.m_isServer = true;
			// The server's own file is set back to 0, and the local values of the first part are
			// restored.
			Game.EditConfig("RegularBaitHookChance", "0", () => ReelySpecTackleLure.genericBaitChance.Value == 0);
			ReelySpecTackleLure.useRodBonus.ConfigEntry.Value = true;
			ReelySpecTackleLure.debugLevel.ConfigEntry.Value = 3;
		}
	}
}
