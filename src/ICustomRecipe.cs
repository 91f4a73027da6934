/*
 * Declares the read-only item, recipe, prefab, repair, quality and durability settings a custom
 * recipe exposes.
 */
namespace soldavex.ValheimMods
{
    public interface ICustomRecipe
    {
        string Item { get; }
        string RecipeName { get; }
        string Prefab { get; }
        bool CanBeRepaired { get; }
        int MaxQuality { get; }
        float MaxDurability { get; }
        bool UseDurability { get; }
        bool RecoverPieces { get; }
    }
}
