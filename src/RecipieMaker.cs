/*
 * Turns the loaded recipe entries into game Recipe objects and adds them to ObjectDB.
 * InitFishingRecipes maps each entry's name to its fixed item settings and skips names that are
 * already registered. For new names it calls ConfigFishingRecipe, which looks up the station and
 * item prefabs, builds the requirements and fills in the recipe. ObjectDB and ZNetScene instances
 * must exist first.
 */
using System.Reflection.Emit;
using UnityEngine;

namespace soldavex.ValheimMods
{
	class RecipieMaker
	{
		private static Logging mLog = Logging.GetLogger();

		public static void InitFishingRecipes(Recipes recipes)
		{
			foreach (RecipeDo rdo in recipes.RecipeList)
			{
				ICustomRecipe customRecipe;
				// Any name other than these two logs an error and returns, so the entries after it
				// in the list are not processed.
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
						return;
				}
				// Matching on the recipe name keeps a repeated call or a duplicate entry from
				// adding the same recipe twice.
				Recipe recipe = ObjectDB.instance.m_recipes.Find(x => x.name.Equals(customRecipe.RecipeName));
				if (recipe == null)
				{
					mLog.Debug($"{customRecipe.RecipeName} recipe not found. Adding...");
					recipe = ScriptableObject.CreateInstance<Recipe>();
					// The recipe is added only if configuration succeeds; on failure the new
					// instance is left unregistered.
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

		/// <summary>
		/// Returns false at the first missing prefab or component, before anything is changed, so
		/// the caller never registers a half-filled recipe.
		/// </summary>
		public static bool ConfigFishingRecipe(ref Recipe recipe, ICustomRecipe customRecipe, RecipeDo rdo)
		{
			//error checking and other janky stuff
			GameObject stationPrefab = ZNetScene.instance.GetPrefab(rdo.CraftingStation);
			if (stationPrefab == null)
			{
				mLog.Error("Crafting station " + rdo.CraftingStation + " prefab is missing");
				return false;
			}

			CraftingStation station;
			if (!stationPrefab.TryGetComponent<CraftingStation>(out station))
			{
				mLog.Error("Crafting station component " + rdo.CraftingStation + " is missing");
				return false;
			}

			var itemPrefab = ObjectDB.instance.GetItemPrefab(customRecipe.Prefab);
			if (itemPrefab == null)
			{
				mLog.Error("Item " + customRecipe.Prefab + " prefab is missing");
				return false;
			}
			ItemDrop itemDrop;
			if (!itemPrefab.TryGetComponent<ItemDrop>(out itemDrop))
			{
				mLog.Error("ItemDrop " + customRecipe.Prefab + " component is missing");
				return false;
			}

			System.Collections.Generic.List<RequirementDo> requirements = rdo.Requirements;
			// One requirement per listed entry, in file order. Counts come from the file and the
			// recover flag from the item settings.
			Piece.Requirement[] reqs = new Piece.Requirement[requirements.Count];
			for (int c = 0; c < requirements.Count; c++)
			{
				mLog.Debug("Getting requirement " + requirements[c].Item);
				var requirementPrefab = ObjectDB.instance.GetItemPrefab(requirements[c].Item);
				if (requirementPrefab == null)
				{
					mLog.Error($"Requirement {requirements[c].Item} prefab is missing");
					return false;
				}
				ItemDrop requirementItemDrop;
				if (!requirementPrefab.TryGetComponent<ItemDrop>(out requirementItemDrop))
				{
					mLog.Error($"ItemDrop {requirements[c].Item} component is missing");
					return false;
				}
				mLog.Debug($"Requirement item {c} {requirementItemDrop.m_itemData.m_shared.m_name}");
				reqs[c] = new Piece.Requirement();
				reqs[c].m_amount = requirements[c].Amount;
				reqs[c].m_recover = customRecipe.RecoverPieces;
				reqs[c].m_amountPerLevel = requirements[c].AmountPerLevel;
				reqs[c].m_resItem = requirementItemDrop;
				mLog.Debug($"Amount {reqs[c].m_amount}");
				mLog.Debug($"Amount per level {reqs[c].m_amountPerLevel}");
				mLog.Debug($"Recover {reqs[c].m_recover}");
			}
			// These change the item prefab's data rather than the recipe.
			itemDrop.m_itemData.m_shared.m_canBeReparied = customRecipe.CanBeRepaired;
			itemDrop.m_itemData.m_shared.m_maxQuality = customRecipe.MaxQuality;
			itemDrop.m_itemData.m_shared.m_maxDurability = customRecipe.MaxDurability;
			itemDrop.m_itemData.m_shared.m_useDurability = customRecipe.UseDurability;

			recipe.m_craftingStation = station;
			// Repairable items get their crafting station as the repair station; the bait gets
			// none.
			recipe.m_repairStation = customRecipe.CanBeRepaired ? station : null;
			recipe.m_amount = rdo.Amount;
			recipe.m_enabled = rdo.Enabled;
			recipe.m_minStationLevel = rdo.MinStationLevel;
			recipe.m_item = itemDrop;
			recipe.m_resources = reqs;
			// The name is what InitFishingRecipes matches on later calls to find this recipe.
			recipe.name = customRecipe.RecipeName;
			return true;
		}
	}
}
