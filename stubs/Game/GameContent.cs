// Stand-in for the game's content: the items, stations, creatures and recipe that the plug-in
// works with, in the prefabs of ZNetScene and of the ObjectDB, and the sea at water level 30.
using UnityEngine;

public static class GameContent
{
	/// <summary>
	/// Makes ZNetScene and ZoneSystem, and the game's start with the ObjectDB prefab that
	/// SetupObjectDB instantiates.
	/// </summary>
	public static FejdStartup Load()
	{
		ZNetScene scene = new GameObject("_ZNetScene").AddComponent<ZNetScene>();
		scene.m_prefabs.Add(Station("piece_workbench"));
		scene.m_prefabs.Add(Station("piece_cauldron"));
		scene.m_prefabs.Add(Creature("Serpent"));
		scene.m_prefabs.Add(Creature("Leviathan"));
		new GameObject("_ZoneSystem").AddComponent<ZoneSystem>();

		GameObject db = new GameObject("_ObjectDB");
		ObjectDB objectDB = db.AddComponent<ObjectDB>();
		foreach (string item in new[] { "FishingRod", "FishingBait", "LinenThread", "FineWood", "Entrails", "Feathers" })
		{
			ItemDrop drop = new GameObject(item).AddComponent<ItemDrop>();
			drop.m_itemData.m_shared.m_name = "$item_" + item.ToLowerInvariant();
			objectDB.m_items.Add(drop.gameObject);
		}
		Recipe fish = ScriptableObject.CreateInstance<Recipe>();
		fish.name = "Recipe_Fish1";
		fish.m_craftingStation = scene.GetPrefab("piece_cauldron").GetComponent<CraftingStation>();
		objectDB.m_recipes.Add(fish);

		FejdStartup startup = new GameObject("_GameMain").AddComponent<FejdStartup>();
		startup.m_objectDBPrefab = db;
		return startup;
	}

	private static GameObject Station(string name)
	{
		CraftingStation station = new GameObject(name).AddComponent<CraftingStation>();
		station.m_name = "$" + name;
		return station.gameObject;
	}

	private static GameObject Creature(string name)
	{
		Character character = new GameObject(name).AddComponent<Character>();
		character.m_name = "$enemy_" + name.ToLowerInvariant();
		return character.gameObject;
	}
}
