/*
 * Two serializable data holders: RecipeDo names a recipe with its output amount, enabled flag,
 * crafting station, minimum station level and list of RequirementDo entries, each giving an
 * ingredient item, base amount and extra amount per level.
 */
using System;
using System.Collections.Generic;

namespace soldavex.ValheimMods
{
    [Serializable]
    public class RequirementDo
    {
        public RequirementDo(string i, int a, int apl)
        {
            Item = i;
            Amount = a;
            AmountPerLevel = apl;
        }
        public string Item { get; set; }
        public int Amount { get; set; }
        public int AmountPerLevel { get; set; }
    }

    [Serializable]
    public class RecipeDo
    {
        public string Name { get; set; }
        public int Amount { get; set; }
        public bool Enabled { get; set; }
        public string CraftingStation { get; set; }
        public int MinStationLevel { get; set; }
        public List<RequirementDo> Requirements { get; set; }
    }
}
