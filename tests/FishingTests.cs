/*
 * Exercises the plug-in's fishing features through the Host helpers: the rod's skill bonus, float
 * size, serpents and leviathans under the float, the hook chance of plain bait, spawning inside a
 * base and the debug log of a picked-up rod. Touching Game.StartLog runs Game's static
 * constructor, so the plug-in is loaded before any test body. Every test shares that one plug-in,
 * so a test that changes a setting through its ConfigEntry sets it back before it ends. The
 * constructor then waits 10.1 s so no earlier cast still blocks a spawn.
 */
using System.Linq;
using Example;
using soldavex.ValheimMods;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class FishingTests
	{
		public FishingTests()
		{
			Assert.NotNull(Game.StartLog);
			// Ends the spawn throttle of any earlier cast.
			Host.Wait(10.1f);
		}

		/// <summary>
		/// The creatures that came up after casts, each followed by waitAfter seconds.
		/// </summary>
		private static Character[] Casts(int count, float waitAfter)
		{
			// Each cast gets its own wait, and the creatures from all waits are flattened in
			// order; ToArray forces the lazy SelectMany, so the casts happen here and not later
			// when the result is read.
			return Enumerable.Range(0, count).SelectMany(i =>
			{
				Host.Cast("FishingBaitOcean");
				return Host.Wait(waitAfter);
			}).ToArray();
		}

		[Fact]
		public void AnUpgradedRodInHandAddsToTheFishingSkill()
		{
			ItemDrop.ItemData rod = Host.Item(ReelySpecTackleLure.rodPrefabName, 4);
			// At skill 50 the game's own factor is 0.5; an upgraded rod of quality 4 raises it to
			// 0.65, compared to three decimal places.
			Assert.Equal(0.65f, Host.SkillFactor(Skills.SkillType.Fishing, 50f, rod), 3);
			// At skill 90 the factor stops at 1, so the rod bonus cannot push it past the top.
			Assert.Equal(1f, Host.SkillFactor(Skills.SkillType.Fishing, 90f, rod), 3);
			// With no rod in hand, or for any skill but Fishing, the factor stays the game's 0.5.
			Assert.Equal(0.5f, Host.SkillFactor(Skills.SkillType.Fishing, 50f, null), 3);
			Assert.Equal(0.5f, Host.SkillFactor(Skills.SkillType.Swords, 50f, rod), 3);
			// Turning UseRodBonus off drops the bonus at once; it is turned back on for the other
			// tests.
			ReelySpecTackleLure.useRodBonus.ConfigEntry.Value = false;
			Assert.Equal(0.5f, Host.SkillFactor(Skills.SkillType.Fishing, 50f, rod), 3);
			ReelySpecTackleLure.useRodBonus.ConfigEntry.Value = true;
		}

		[Fact]
		public void FloatSizeScalesTheFloat()
		{
			// Sizes 1, 2 and 3 give scales 1, 1.5 and 2: each step of FloatSize adds 0.5 to the
			// float's scale.
			float[] scales = new[] { 1, 2, 3 }.Select(size =>
			{
				ReelySpecTackleLure.floatSize.Value = size;
				return Host.Cast("FishingBaitOcean").transform.localScale.x;
			}).ToArray();
			// Reset before the assert, so the other tests see the default size whatever this one
			// finds.
			ReelySpecTackleLure.floatSize.Value = 1;
			Assert.Equal(new[] { 1f, 1.5f, 2f }, scales);
		}

		[Fact]
		public void SerpentsOrElseLeviathansComeUpUnderTheFloatOnlyInDeepOceanAndNotWithin10sOfACast()
		{
			Character serpent = null;
			// Each round takes 10.1 s: nothing may rise in the first 2.9 s, a serpent may rise in
			// the next 5.2 s, and the last 2 s end the throttle before the next cast; up to 500
			// rounds are tried.
			for (int i = 0; i < 500 && serpent == null; i++)
			{
				Host.Cast("FishingBaitOcean");
				Assert.Empty(Host.Wait(2.9f));
				serpent = Host.Wait(5.2f).SingleOrDefault(x => x.name == "Serpent(Clone)");
				Host.Wait(2f);
			}
			Assert.Equal("Serpent(Clone)", serpent.name);
			// A serpent comes up 3 below the float, scaled by its level: 1 gives 1, 2 gives 1.25
			// and 3 gives 1.5.
			Assert.Equal(Host.FloatPosition.y - 3f, serpent.transform.position.y);
			Assert.Equal(serpent.m_level == 1 ? 1f : serpent.m_level == 2 ? 1.25f : 1.5f, serpent.transform.localScale.x);

			// A cast that brings up no serpent may bring up a leviathan.
			Character leviathan = null;
			for (int i = 0; i < 3000 && leviathan == null; i++)
			{
				leviathan = Casts(1, 10.1f).SingleOrDefault(x => x.name == "Leviathan(Clone)");
			}
			// A leviathan comes up 10 below the float.
			Assert.Equal(Host.FloatPosition.y - 10f, leviathan?.transform.position.y);

			// A second cast within 10 s gets no roll.
			Assert.Empty(Enumerable.Range(0, 200).SelectMany(i =>
			{
				Host.Cast("FishingBaitOcean");
				Host.Wait(9.9f);
				return Casts(1, 10.2f);
			}));

			// Raising the sea floor from 10 to 18 leaves shallower water under the float, so 200
			// casts bring nothing; the floor then goes back to 10.
			Host.SeaFloor.transform.position = new Vector3(0f, 18f, 0f);
			Assert.Empty(Casts(200, 10.1f));
			Host.SeaFloor.transform.position = new Vector3(0f, 10f, 0f);
			// Outside the Ocean biome nothing comes up either; the biome is set back to Ocean for
			// later casts.
			Host.Player.m_currentBiome = Heightmap.Biome.Meadows;
			Assert.Empty(Casts(200, 10.1f));
			Host.Player.m_currentBiome = Heightmap.Biome.Ocean;
		}

		[Fact]
		public void PlainBaitHooksAFishThatWantsAnotherAtTheSetChance()
		{
			// The fish offered to wants FishingBaitOcean, as the last offer shows; at the default
			// chance of 0 it refuses plain FishingBait.
			Assert.False(Host.Offer("FishingBait"));
			ReelySpecTackleLure.genericBaitChance.ConfigEntry.Value = 100;
			Assert.True(Host.Offer("FishingBait"));
			// Even at 100 the chance covers only plain bait, so another specific bait is still
			// refused.
			Assert.False(Host.Offer("FishingBaitSwamp"));
			Assert.True(Host.Offer("FishingBaitOcean"));
			ReelySpecTackleLure.genericBaitChance.ConfigEntry.Value = 0;
		}

		[Fact]
		public void FishSpawnersMaySpawnInsideABase()
		{
			// By default a Fish1 spawner is blocked inside a base; NoBaseRestrictedSpawn lifts
			// that for fish only, so Greydwarf stays blocked.
			Assert.False(Host.SpawnInBase("Fish1"));
			ReelySpecTackleLure.noBaseRestriction.ConfigEntry.Value = true;
			Assert.True(Host.SpawnInBase("Fish1"));
			Assert.False(Host.SpawnInBase("Greydwarf"));
			ReelySpecTackleLure.noBaseRestriction.ConfigEntry.Value = false;
		}

		[Fact]
		public void ARodPickedUpLogsItsQualityAtDebug()
		{
			// Level 4 lets the pick-up message through; the FineWood added next logs nothing, so
			// the trimmed output is that one line. Level 3, the default, is put back before the
			// assert.
			ReelySpecTackleLure.debugLevel.ConfigEntry.Value = 4;
			string logged = Game.Output(() =>
			{
				Host.Player.m_inventory.AddItem(Host.Item(ReelySpecTackleLure.rodPrefabName, 3));
				Host.Player.m_inventory.AddItem(Host.Item("FineWood", 1));
			});
			ReelySpecTackleLure.debugLevel.ConfigEntry.Value = 3;
			Assert.Equal("ReelySpecTackleLure: Adding fishing rod of quality 3", logged.Trim());
		}
	}
}
