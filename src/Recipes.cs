/*
 * JSON root whose RecipeList property receives the file's recipe array.
 */
using System.Collections.Generic;

namespace soldavex.ValheimMods
{
	public class Recipes
	{
		public List<RecipeDo> RecipeList { get; set; }
	}
}
