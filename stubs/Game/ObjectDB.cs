// Stand-in for the game's item and recipe database (ObjectDB, ZNetScene, Recipe, ItemDrop,
// CraftingStation, Piece.Requirement, Localization, FejdStartup).
using System.Collections.Generic;
using UnityEngine;

public class ObjectDB : MonoBehaviour
{
	public static ObjectDB instance;

	public List<GameObject> m_items = new List<GameObject>();
	public List<Recipe> m_recipes = new List<Recipe>();

	private void Awake()
	{
		instance = this;
	}

	public GameObject GetItemPrefab(string name)
	{
		return m_items.Find(x => x.name == name);
	}

	public GameObject GetItemPrefab(int hash)
	{
		// Compares with string.GetHashCode, where the game looks prefabs up by the name's stable
		// hash.
		return m_items.Find(x => x.name.GetHashCode() == hash);
	}
}

public class ZNetScene : MonoBehaviour
{
	public static ZNetScene instance;

	public List<GameObject> m_prefabs = new List<GameObject>();

	private void Awake()
	{
		instance = this;
	}

	public GameObject GetPrefab(string name)
	{
		return m_prefabs.Find(x => x.name == name);
	}

	public GameObject GetPrefab(int hash)
	{
		return m_prefabs.Find(x => x.name.GetHashCode() == hash);
	}
}

public class Recipe : ScriptableObject
{
	public ItemDrop m_item;
	public int m_amount = 1;
	public bool m_enabled = true;
	public CraftingStation m_craftingStation;
	public CraftingStation m_repairStation;
	public int m_minStationLevel = 1;
	public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class Piece : MonoBehaviour
{
	public class Requirement
	{
		public ItemDrop m_resItem;
		public int m_amount = 1;
		public int m_amountPerLevel = 1;
		public bool m_recover = true;
	}
}

public class CraftingStation : MonoBehaviour
{
	public string m_name = "";
}

public class ItemDrop : MonoBehaviour
{
	public ItemData m_itemData = new ItemData();

	public class ItemData
	{
		public int m_quality = 1;
		public SharedData m_shared = new SharedData();

		public Sprite GetIcon()
		{
			return m_shared.m_icons.Length > 0 ? m_shared.m_icons[0] : null;
		}

		public class SharedData
		{
			public string m_name = "";
			public string m_description = "";
			public Sprite[] m_icons = new Sprite[0];
			public int m_maxQuality = 1;
			public float m_maxDurability = 100f;
			public bool m_useDurability;
			public bool m_canBeReparied;
		}
	}
}

public class Localization
{
	public static Localization instance { get; } = new Localization();

	public Dictionary<string, string> m_translations = new Dictionary<string, string>();

	/// <summary>
	/// "$word" gives the word's translation where there is one.
	/// </summary>
	public string Localize(string text)
	{
		// Only a whole text that starts with $ is translated; the game replaces each $word inside
		// the text.
		return text.StartsWith("$") && m_translations.TryGetValue(text.Substring(1), out string word) ? word : text;
	}
}

public class FejdStartup : MonoBehaviour
{
	public GameObject m_objectDBPrefab;

	public void SetupObjectDB()
	{
		Instantiate(m_objectDBPrefab, new Vector3(), Quaternion.identity);
	}
}
