/*
 * Supplies the fixed item settings for the bait recipe: one quality level, a durability of 1 that
 * is not used, no repair and no recovery of ingredients.
 */
namespace soldavex.ValheimMods
{
	public class FishingBait : ICustomRecipe
	{
		public bool CanBeRepaired
		{
			get { return false; }
		}

		public string Item
		{
			get { return "$item_fishingbait"; }
		}

		public float MaxDurability
		{
			get { return 1f; }
		}

		public int MaxQuality
		{
			get { return 1; }
		}

		public string RecipeName
		{
			get { return "Recipe_FishingBait"; }
		}

		public string Prefab
		{
			get { return "FishingBait"; }
		}

		public bool RecoverPieces
		{
			get { return false; }
		}

		public bool UseDurability
		{
			get { return false; }
		}
	}
}
