using System.Linq;
using soldavex.ValheimMods;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Plays the mod loader's part (the plug-in on a GameObject of its own) and the game's: its
	/// content, a world at sea with a player base, and the local player fishing there at night.
	/// </summary>
	public static class Host
	{
		public static readonly Vector3 FloatPosition = new Vector3(0f, 30f, 10f);
		public static readonly Vector3 BasePosition = new Vector3(100f, 30f, 100f);

		public static ReelySpecTackleLure Plugin;
		public static Player Player;
		public static Skills Skills;
		public static GameObject SeaFloor;
		public static ZNet Net;

		public static void Start()
		{
			Plugin = new GameObject("BepInEx_Manager").AddComponent<ReelySpecTackleLure>();

			GameContent.Load().SetupObjectDB();
			Net = new GameObject("_ZNet").AddComponent<ZNet>();
			new GameObject("_EnvMan").AddComponent<EnvMan>().m_dayFraction = 0f;
			SeaFloor = new GameObject("SeaFloor");
			SeaFloor.AddComponent<Collider>();
			SeaFloor.transform.position = new Vector3(0f, 10f, 0f);
			GameObject workbench = Object.Instantiate(ZNetScene.instance.GetPrefab("piece_workbench"), BasePosition, Quaternion.identity);
			workbench.AddComponent<EffectArea>().m_type = EffectArea.Type.PlayerBase;

			GameObject player = new GameObject("Player");
			Player = player.AddComponent<Player>();
			Skills = player.AddComponent<Skills>();
			Player.m_currentBiome = Heightmap.Biome.Ocean;
			Player.m_localPlayer = Player;
			new PlayerProfile { m_playerName = "Angler" }.LoadPlayerData(Player);
		}

		public static ItemDrop.ItemData Item(string prefab, int quality)
		{
			return new ItemDrop.ItemData { m_shared = ItemShared(prefab), m_quality = quality };
		}

		public static ItemDrop.ItemData.SharedData ItemShared(string prefab)
		{
			return ObjectDB.instance.GetItemPrefab(prefab).GetComponent<ItemDrop>().m_itemData.m_shared;
		}

		public static Recipe Recipe(string name)
		{
			return ObjectDB.instance.m_recipes.Find(x => x.name == name);
		}

		/// <summary>
		/// The fishing skill factor at level, with the item (or nothing) in the right hand.
		/// </summary>
		public static float SkillFactor(Skills.SkillType skill, float level, ItemDrop.ItemData rightHand)
		{
			Skills.m_skillData[skill] = level;
			Player.m_rightItem = rightHand;
			return Skills.GetSkillFactor(skill);
		}

		/// <summary>
		/// The local player throws a float with the bait.
		/// </summary>
		public static FishingFloat Cast(string bait)
		{
			FishingFloat ff = new GameObject("FishingFloat").AddComponent<FishingFloat>();
			ff.Setup(FloatPosition, bait);
			return ff;
		}

		/// <summary>
		/// Whether a fish that wants another bait takes the bait.
		/// </summary>
		public static bool Offer(string bait)
		{
			Fish fish = new GameObject("Fish1").AddComponent<Fish>();
			fish.m_baits.Add("FishingBaitOcean");
			return fish.TestBate(Cast(bait));
		}

		/// <summary>
		/// Whether a spawner of that name may spawn inside the player base.
		/// </summary>
		public static bool SpawnInBase(string spawner)
		{
			Vector3 point = BasePosition;
			return SpawnSystem.IsSpawnPointGood(new SpawnSystem.SpawnData { m_name = spawner }, ref point);
		}

		/// <summary>
		/// Game time passes; the creatures that came up meanwhile.
		/// </summary>
		public static Character[] Wait(float seconds)
		{
			int before = Character.s_characters.Count;
			Time.Advance(seconds);
			return Character.s_characters.Skip(before).ToArray();
		}

		/// <summary>
		/// This game joins a server whose plug-in runs here too: the client's end of the
		/// connection is made first, then the server's, which sends its values.
		/// </summary>
		public static void Connect()
		{
			ZRpc client = new ZRpc();
			ZRpc server = new ZRpc(client);
			Net.m_isServer = false;
			Net.OnNewConnection(new ZNetPeer(client));
			Net.m_isServer = true;
			Net.OnNewConnection(new ZNetPeer(server));
			Net.m_isServer = false;
		}
	}
}
