// Stand-in for the game's world: fishing (Fish, FishingFloat), spawning (SpawnSystem, EffectArea)
// and the sea (ZoneSystem).
using System.Collections.Generic;
using UnityEngine;

public class Fish : MonoBehaviour
{
	/// <summary>
	/// The bait prefabs this fish takes.
	/// </summary>
	public List<string> m_baits = new List<string>();

	public bool TestBate(FishingFloat ff)
	{
		return m_baits.Contains(ff.GetBait());
	}
}

public class FishingFloat : MonoBehaviour
{
	private string m_bait;

	/// <summary>
	/// The float lands at position with the bait prefab on its hook.
	/// </summary>
	public void Setup(Vector3 position, string bait)
	{
		transform.position = position;
		m_bait = bait;
	}

	public string GetBait()
	{
		return m_bait;
	}
}

public class EffectArea : MonoBehaviour
{
	[System.Flags]
	public enum Type
	{
		None = 0,
		Heat = 1,
		Fire = 2,
		PlayerBase = 4
	}

	private static readonly List<EffectArea> s_allAreas = new List<EffectArea>();

	public Type m_type = Type.None;
	public float m_radius = 10f;

	private void Awake()
	{
		s_allAreas.Add(this);
	}

	private void OnDestroy()
	{
		s_allAreas.Remove(this);
	}

	/// <summary>
	/// The first area of the type whose radius, widened by radius, holds p; null if none.
	/// </summary>
	public static EffectArea IsPointInsideArea(Vector3 p, Type type, float radius = 0f)
	{
		return s_allAreas.Find(x => (x.m_type & type) != 0 && Vector3.Distance(x.transform.position, p) < x.m_radius + radius);
	}
}

public class SpawnSystem : MonoBehaviour
{
	public class SpawnData
	{
		public string m_name = "";
	}

	/// <summary>
	/// A point inside a player base is refused.
	/// </summary>
	public static bool IsSpawnPointGood(SpawnData spawn, ref Vector3 spawnPoint)
	{
		return EffectArea.IsPointInsideArea(spawnPoint, EffectArea.Type.PlayerBase, 3f) == null;
	}
}

public class ZoneSystem : MonoBehaviour
{
	public static ZoneSystem instance;

	public float m_waterLevel = 30f;
	public int m_solidRayMask = 1;

	private void Awake()
	{
		instance = this;
	}
}
