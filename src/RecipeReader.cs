/*
 * Loads the recipe list from RSTLrecipes.json in the assembly's folder. If reading or parsing
 * throws, it parses the embedded default JSON instead. The static logger field needs Logging to be
 * initialized before this class is first used.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Reflection;

namespace soldavex.ValheimMods
{
	public static class RecipeReader
	{
		public static Recipes ReadRecipes()
		{
			mLog.Debug("ReadRecipes");
			Recipes recipesRead = null;

			Assembly assembly = Assembly.GetExecutingAssembly();
			try
			{
				FileInfo info = new FileInfo(assembly.Location);
				string dir = info.DirectoryName;
				string text = System.IO.File.ReadAllText(Path.Combine(dir, "RSTLrecipes.json"));
				// Only an exception triggers the fallback; a file that deserializes without error
				// is returned as it is, even if fields are missing.
				recipesRead = JsonConvert.DeserializeObject<Recipes>(text);
			}
			catch (Exception)
			{
				mLog.Warning("Can't read RSTLrecipies.json. Using default config.");
				recipesRead = JsonConvert.DeserializeObject<Recipes>(defaultJson);
			}

			return recipesRead;
		}

		/// <summary>
		/// Defaults: the rod is made at piece_workbench level 2 from LinenThread (0, then 10 per
		/// level) and FineWood; the bait yields 20 per craft at piece_cauldron level 2.
		/// </summary>
		private static string defaultJson = @"
{
  ""RecipeList"": [
    {
      ""Name"": ""Recipe_FishingRod"",
	  ""Amount"": 1,
	  ""Enabled"": true,
	  ""CraftingStation"": ""piece_workbench"",
	  ""MinStationLevel"": 2,
      ""Requirements"": [
        {
          ""Item"": ""LinenThread"",
          ""Amount"": 0,
		  ""AmountPerLevel"": 10
        },
        {
          ""Item"": ""FineWood"",
          ""Amount"": 10,
		  ""AmountPerLevel"": 5
        }
      ]
    },
    {
      ""Name"": ""Recipe_FishingBait"",
	  ""Amount"": 20,
	  ""Enabled"": true,
	  ""CraftingStation"": ""piece_cauldron"",
	  ""MinStationLevel"": 2,
      ""Requirements"": [
        {
          ""Item"": ""Entrails"",
          ""Amount"": 10
        },
        {
          ""Item"": ""Feathers"",
          ""Amount"": 5
        }
      ]
    }
  ]
}
";
		static Logging mLog = Logging.GetLogger();

	}
}
