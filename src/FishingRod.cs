/*
 * Supplies the fixed item settings for the rod recipe: up to four quality levels, 100 durability
 * that wears down, repair at its crafting station, and ingredients recovered.
 */
namespace soldavex.ValheimMods
{
	internal class FishingRod : ICustomRecipe
	{
		public bool CanBeRepaired
		{
			get { return true; }
		}

		public string Item
		{
			get { return "$item_fishingrod" ; }
		}

		public float MaxDurability
		{
			get { return 100f; }
		}

		public int MaxQuality
		{
			get { return 4; }
		}

		public string RecipeName
		{
			get { return "Recipe_FishingRod"; }
		}

		public string Prefab
		{
			get { return "FishingRod"; }
		}

		public bool RecoverPieces
		{
			get { return true; }
		}

		public bool UseDurability
		{
			get { return true; }
		}
	}
}
