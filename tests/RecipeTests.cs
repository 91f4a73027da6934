/*
 * Exercises how the plug-in sets up tackle: SetupObjectDB making the rod upgradeable and
 * repairable, the rod and bait recipes added to ObjectDB when the local player's profile loads,
 * the RSTLrecipes.json beside the plug-in overriding the built-in recipes with its faults logged,
 * and SkinFishInField taking the cauldron off Recipe_Fish1. LoadWith is the shared path: it strips
 * ObjectDB down to Recipe_Fish1, swaps in a recipe set, loads a profile and returns the log, then
 * restores the plug-in's set. Tests end with a load of the plug-in's own recipes, so later tests
 * find them in ObjectDB.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using soldavex.ValheimMods;
using Xunit;

namespace Tests
{
	public class RecipeTests
	{
		/// <summary>
		/// The plug-in's recipe file, read by RecipeReader from beside the plug-in's assembly.
		/// </summary>
		private static readonly string recipeFile = Path.Combine(Path.GetDirectoryName(typeof(ReelySpecTackleLure).Assembly.Location), "RSTLrecipes.json");

		public RecipeTests()
		{
			Assert.NotNull(Game.StartLog);
		}

		private static string[] Describe(Recipe r)
		{
			// The first entry is station, minimum station level, amount made and repair station,
			// blank when there is none; each resource follows as name, amount, amount per level
			// and whether it is recovered.
			return new[] { $"{r.m_craftingStation.name} {r.m_minStationLevel} {r.m_amount} {r.m_repairStation?.name}" }
				.Concat(r.m_resources.Select(x => $"{x.m_resItem.name} {x.m_amount} {x.m_amountPerLevel} {x.m_recover}")).ToArray();
		}

		private static string Shared(string prefab)
		{
			ItemDrop.ItemData.SharedData s = Host.ItemShared(prefab);
			// Repairable, maximum quality, maximum durability and whether durability is used, in
			// that order.
			return $"{s.m_canBeReparied} {s.m_maxQuality} {s.m_maxDurability} {s.m_useDurability}";
		}

		/// <summary>
		/// Takes the tackle recipes out of ObjectDB, loads the profile of player with recipes, and
		/// gives what was logged.
		/// </summary>
		private static string LoadWith(Recipes recipes, Player player)
		{
			Recipes kept = ReelySpecTackleLure.rstlRecipes;
			// Only Recipe_Fish1 is kept, so whatever else is there afterwards was added by this
			// load.
			ObjectDB.instance.m_recipes.RemoveAll(x => x.name != "Recipe_Fish1");
			ReelySpecTackleLure.rstlRecipes = recipes ?? kept;
			string logged = Game.Output(() => new PlayerProfile().LoadPlayerData(player));
			ReelySpecTackleLure.rstlRecipes = kept;
			return logged;
		}

		private static RecipeDo Rod(string station, string item)
		{
			// A valid rod recipe needing 10 of item plus 5 per level; changing station or item
			// brings out each fault.
			return new RecipeDo { Name = "Recipe_FishingRod", Amount = 1, Enabled = true, CraftingStation = station, MinStationLevel = 2, Requirements = new List<RequirementDo> { new RequirementDo(item, 10, 5) } };
		}

		[Fact]
		public void SetupObjectDBMakesTheRodCraftable()
		{
			ItemDrop.ItemData.SharedData rod = Host.ItemShared("FishingRod");
			// The rod is made plain first, so the assert proves SetupObjectDB changed it:
			// repairable, quality up to 4, durability 100.
			rod.m_canBeReparied = rod.m_useDurability = false;
			rod.m_maxQuality = 1;
			((FejdStartup)UnityEngine.Object.FindObjectsOfType(typeof(FejdStartup))[0]).SetupObjectDB();
			Assert.Equal("True 4 100 True", Shared("FishingRod"));
			Assert.Equal("A craftable fishing rod", rod.m_description);
		}

		[Fact]
		public void TackleRecipesAreAddedOnceForTheLocalPlayer()
		{
			LoadWith(null, Host.Player);
			// The rod is made at a level 2 workbench and repaired there; LinenThread costs 0 to
			// craft and 10 per upgrade level. The bait makes 20 at a cauldron, with no repair
			// station, hence the trailing blank.
			Assert.Equal(new[] { "piece_workbench 2 1 piece_workbench", "LinenThread 0 10 True", "FineWood 10 5 True" }, Describe(Host.Recipe("Recipe_FishingRod")));
			Assert.Equal(new[] { "piece_cauldron 2 20 ", "Entrails 10 0 False", "Feathers 5 0 False" }, Describe(Host.Recipe("Recipe_FishingBait")));
			Assert.Equal("True 4 100 True", Shared("FishingRod"));
			Assert.Equal("False 1 1 False", Shared("FishingBait"));
			// A second load without stripping still leaves 3 recipes, Fish1, rod and bait, so
			// nothing is added twice.
			new PlayerProfile().LoadPlayerData(Host.Player);
			Assert.Equal(3, ObjectDB.instance.m_recipes.Count);

			// A player that is not the local one gets no tackle recipes, nor does a load with
			// EnableCraftableTackle off.
			LoadWith(null, new UnityEngine.GameObject("Other").AddComponent<Player>());
			Assert.Single(ObjectDB.instance.m_recipes);
			ReelySpecTackleLure.craftableTackle.ConfigEntry.Value = false;
			LoadWith(null, Host.Player);
			ReelySpecTackleLure.craftableTackle.ConfigEntry.Value = true;
			Assert.Single(ObjectDB.instance.m_recipes);
			LoadWith(null, Host.Player);
		}

		[Fact]
		public void TheRecipeFileRulesAndItsFaultsAreLogged()
		{
			string shipped = File.ReadAllText(recipeFile);
			Recipes builtIn = null;
			try
			{
				// Lowering the bait's Amount of 20 to 7 in the file shows its values win over the
				// built-in ones.
				File.WriteAllText(recipeFile, shipped.Replace("\"Amount\": 20", "\"Amount\": 7"));
				Assert.Equal(7, RecipeReader.ReadRecipes().RecipeList[1].Amount);
				// A file that is not valid JSON logs a warning, and the built-in set is used: bait
				// amount 20 and 10 FineWood for the rod.
				File.WriteAllText(recipeFile, "{ broken");
				Assert.Contains("Warning: ReelySpecTackleLure: Can't read", Game.Output(() => builtIn = RecipeReader.ReadRecipes()));
			}
			finally
			{
				// Put back even when an assert fails, since the other tests read the shipped file.
				File.WriteAllText(recipeFile, shipped);
			}
			Assert.Equal(20, builtIn.RecipeList[1].Amount);
			Assert.Equal(10, builtIn.RecipeList[0].Requirements[1].Amount);

			RecipeDo unknown = new RecipeDo { Name = "Recipe_Net" };
			// An unsupported recipe is logged, and the valid rod recipe listed with it is not
			// added either.
			Assert.Contains("Recipe Recipe_Net not supported", LoadWith(new Recipes { RecipeList = new List<RecipeDo> { unknown, Rod("piece_workbench", "FineWood") } }, Host.Player));
			Assert.Null(Host.Recipe("Recipe_FishingRod"));
			// A missing station or required item is logged by prefab name, and the rod recipe is
			// left out.
			Assert.Contains("Crafting station piece_forge prefab is missing", LoadWith(new Recipes { RecipeList = new List<RecipeDo> { Rod("piece_forge", "FineWood") } }, Host.Player));
			Assert.Contains("Requirement Bronze prefab is missing", LoadWith(new Recipes { RecipeList = new List<RecipeDo> { Rod("piece_workbench", "Bronze") } }, Host.Player));
			Assert.Null(Host.Recipe("Recipe_FishingRod"));
			// Loads the plug-in's own recipes again for the other tests.
			LoadWith(null, Host.Player);
		}

		[Fact]
		public void SkinFishInFieldTakesTheCauldronOffRecipeFish1()
		{
			Assert.Equal("piece_cauldron", Host.Recipe("Recipe_Fish1").m_craftingStation.name);
			// The setting applies at once: the cauldron goes, the player still knows the recipe,
			// and turning it off brings the cauldron back.
			ReelySpecTackleLure.noCauldronRawFish.ConfigEntry.Value = true;
			Assert.Null(Host.Recipe("Recipe_Fish1").m_craftingStation);
			Assert.Contains("Recipe_Fish1", Host.Player.m_knownRecipes);
			ReelySpecTackleLure.noCauldronRawFish.ConfigEntry.Value = false;
			Assert.Equal("piece_cauldron", Host.Recipe("Recipe_Fish1").m_craftingStation.name);

			// At the main menu, before the local player exists.
			Player.m_localPlayer = null;
			try
			{
				ReelySpecTackleLure.noCauldronRawFish.ConfigEntry.Value = true;
			}
			finally
			{
				Player.m_localPlayer = Host.Player;
			}
			Assert.Null(Host.Recipe("Recipe_Fish1").m_craftingStation);
			ReelySpecTackleLure.noCauldronRawFish.ConfigEntry.Value = false;
		}
	}
}
