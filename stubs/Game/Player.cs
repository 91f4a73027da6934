// Stand-in for the game's characters (Character, Player, Skills, PlayerProfile, Inventory, EnvMan,
// Heightmap.Biome, ZDOID).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public struct ZDOID
{
	public long m_userID;
	public uint m_id;

	public override string ToString()
	{
		return m_userID + ":" + m_id;
	}
}

public class Heightmap : MonoBehaviour
{
	public enum Biome
	{
		None = 0,
		Meadows = 1,
		BlackForest = 8,
		Ocean = 256
	}
}

public class Character : MonoBehaviour
{
	public static List<Character> s_characters = new List<Character>();
	private static uint s_nextId;

	public string m_name = "";
	public int m_level = 1;
	private ZDOID m_zdoid;

	protected virtual void Awake()
	{
		m_zdoid.m_id = ++s_nextId;
		s_characters.Add(this);
	}

	protected virtual void OnDestroy()
	{
		s_characters.Remove(this);
	}

	public static List<Character> GetAllCharacters()
	{
		return s_characters;
	}

	public ZDOID GetZDOID()
	{
		return m_zdoid;
	}

	public void SetLevel(int level)
	{
		m_level = level;
	}
}

public class Player : Character
{
	public static Player m_localPlayer;
	private static readonly List<Player> s_players = new List<Player>();

	public ItemDrop.ItemData m_rightItem;
	public Heightmap.Biome m_currentBiome = Heightmap.Biome.Meadows;
	public HashSet<string> m_knownRecipes = new HashSet<string>();
	public Inventory m_inventory = new Inventory();

	protected override void Awake()
	{
		base.Awake();
		s_players.Add(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		s_players.Remove(this);
	}

	public static List<Player> GetAllPlayers()
	{
		return s_players;
	}

	/// <summary>
	/// Counts the players within range on the XZ plane, height aside.
	/// </summary>
	public static int GetPlayersInRangeXZ(Vector3 point, float range)
	{
		return s_players.Count(x => Vector3.Distance(new Vector3(x.transform.position.x, 0f, x.transform.position.z), new Vector3(point.x, 0f, point.z)) < range);
	}

	public Heightmap.Biome GetCurrentBiome()
	{
		return m_currentBiome;
	}

	/// <summary>
	/// The player can craft every enabled recipe in ObjectDB.
	/// </summary>
	public void UpdateKnownRecipesList()
	{
		// Marks every enabled recipe known, where the game adds only those whose materials and
		// station the player has come across.
		m_knownRecipes = new HashSet<string>(ObjectDB.instance.m_recipes.Where(x => x.m_enabled).Select(x => x.name));
	}
}

public class Skills : MonoBehaviour
{
	public enum SkillType
	{
		None,
		Swords,
		Knives,
		Run = 102,
		Fishing = 104
	}

	public Dictionary<SkillType, float> m_skillData = new Dictionary<SkillType, float>();
	private Player m_player;

	private void Awake()
	{
		m_player = GetComponent<Player>();
	}

	public float GetSkillLevel(SkillType skillType)
	{
		return m_skillData.TryGetValue(skillType, out float level) ? level : 0f;
	}

	public float GetSkillFactor(SkillType skillType)
	{
		return Mathf.Clamp01(GetSkillLevel(skillType) / 100f);
	}
}

public class PlayerProfile
{
	public string m_playerName = "";

	/// <summary>
	/// Loads the saved player into the player's object.
	/// </summary>
	public void LoadPlayerData(Player player)
	{
		// Sets only the name; the game's profile loads far more of the player's saved state.
		player.m_name = m_playerName;
	}
}

public class Inventory
{
	public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

	public bool AddItem(ItemDrop.ItemData item)
	{
		// Always succeeds, with no stacking or space check, where the game's inventory can refuse
		// an item when it is full.
		m_inventory.Add(item);
		return true;
	}
}

public class EnvMan : MonoBehaviour
{
	public static EnvMan instance;

	/// <summary>
	/// The time of day, from 0 at midnight to 1.
	/// </summary>
	public float m_dayFraction = 0.5f;

	private void Awake()
	{
		instance = this;
	}

	public static bool IsNight()
	{
		return instance != null && (instance.m_dayFraction < 0.25f || instance.m_dayFraction > 0.75f);
	}
}
