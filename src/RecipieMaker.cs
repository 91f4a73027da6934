using System.Reflection.Emit;
using UnityEngine;

namespace soldavex.ValheimMods
{
	class RecipieMaker
	{
		private static Logging mLog = Logging.GetLogger();

		/// <summary>
		/// Recipes already in ObjectDB are skipped, so running this again does not add duplicates.
		/// </summary>
		public static void InitFishingRecipes(Recipes recipes)
		{
			foreach (RecipeDo rdo in recipes.RecipeList)
			{
				ICustomRecipe customRecipe;
				switch (rdo.Name)
				{
					case "Recipe_FishingRod":
						customRecipe = new FishingRod();
						break;
					case "Recipe_FishingBait":
						customRecipe = new FishingBait();
						break;
					default:
						mLog.Error($"Recipe {rdo.Name} not supported");
						// Returns rather than continuing, so an unknown name also stops every
						// recipe listed after it.
						return;
				}
				Recipe recipe = ObjectDB.instance.m_recipes.Find(x => x.name.Equals(customRecipe.RecipeName));
				if (recipe == null)
				{
					mLog.Debug($"{customRecipe.RecipeName} recipe not found. Adding...");
					recipe = ScriptableObject.CreateInstance<Recipe>();
					// The recipe is added only after full validation, so a missing prefab never
					// leaves a partly built entry in ObjectDB.
					if (ConfigFishingRecipe(ref recipe, customRecipe, rdo))
					{
						ObjectDB.instance.m_recipes.Add(recipe);
					}
					else
					{
						mLog.Error("Failed to add recipe " + customRecipe.RecipeName);
					}
				}
				else
					mLog.Debug($"{customRecipe.RecipeName} recipe already exists");

			}
		}

		public static bool ConfigFishingRecipe(ref Recipe recipe, ICustomRecipe customRecipe, RecipeDo rdo)
		{
			//error checking and other janky stuff
			GameObject wob = ZNetScene.instance.GetPrefab(rdo.CraftingStation);
			if (wob == null)
			{
				mLog.Error("Crafting station " + rdo.CraftingStation + " prefab is missing");
				return false;
			}

			CraftingStation ws;
			if (!wob.TryGetComponent<CraftingStation>(out ws))
			{
				mLog.Error("Crafting station component " + rdo.CraftingStation + " is missing");
				return false;
			}

			var fishingRod = ObjectDB.instance.GetItemPrefab(customRecipe.Prefab);
			if (fishingRod == null)
			{
				mLog.Error("Item " + customRecipe.Prefab + " prefab is missing");
				return false;
			}
			ItemDrop fishingRodId;
			if (!fishingRod.TryGetComponent<ItemDrop>(out fishingRodId))
			{
				mLog.Error("ItemDrop " + customRecipe.Prefab + " component is missing");
				return false;
			}

			System.Collections.Generic.List<RequirementDo> requirements = rdo.Requirements;
			// Built before any validation; every requirement must resolve, or the whole recipe is
			// rejected.
			Piece.Requirement[] reqs = new Piece.Requirement[requirements.Count];
			for (int c = 0; c < requirements.Count; c++)
			{
				mLog.Debug("Getting requirement " + requirements[c].Item);
				var rObject = ObjectDB.instance.GetItemPrefab(requirements[c].Item);
				if (rObject == null)
				{
					mLog.Error($"Requirement {requirements[c].Item} prefab is missing");
					return false;
				}
				ItemDrop rObjectId;
				if (!rObject.TryGetComponent<ItemDrop>(out rObjectId))
				{
					mLog.Error($"ItemDrop {requirements[c].Item} component is missing");
					return false;
				}
				mLog.Debug($"Requirement item {c} {rObjectId.m_itemData.m_shared.m_name}");
				reqs[c] = new Piece.Requirement();
				reqs[c].m_amount = requirements[c].Amount;
				reqs[c].m_recover = customRecipe.RecoverPieces;
				reqs[c].m_amountPerLevel = requirements[c].AmountPerLevel;
				reqs[c].m_resItem = rObjectId;
				mLog.Debug($"Amount {reqs[c].m_amount}");
				mLog.Debug($"Amount per level {reqs[c].m_amountPerLevel}");
				mLog.Debug($"Recover {reqs[c].m_recover}");
			}
			// Changes the shared item data of the prefab, so it affects every instance of that
			// item, not only crafted ones.
			fishingRodId.m_itemData.m_shared.m_canBeReparied = customRecipe.CanBeRepaired;
			fishingRodId.m_itemData.m_shared.m_maxQuality = customRecipe.MaxQuality;
			fishingRodId.m_itemData.m_shared.m_maxDurability = customRecipe.MaxDurability;
			fishingRodId.m_itemData.m_shared.m_useDurability = customRecipe.UseDurability;

			recipe.m_craftingStation = ws;
			// Only repairable items get a repair station, and it is the same station that crafts
			// them.
			recipe.m_repairStation = customRecipe.CanBeRepaired ? ws : null;
			recipe.m_amount = rdo.Amount;
			recipe.m_enabled = rdo.Enabled;
			recipe.m_minStationLevel = rdo.MinStationLevel;
			recipe.m_item = fishingRodId;
			recipe.m_resources = reqs;
			recipe.name = customRecipe.RecipeName;
			return true;
		}
	}
}
