/*
 * A BepInEx plugin that binds its settings, patches Valheim through Harmony and keeps a few
 * statics that the patches share. Each fishing float that is set up is scaled by FloatSize and
 * passed to Cast, which in the Ocean may start a delayed serpent or leviathan spawn and then
 * blocks further spawn rolls for ten seconds through canSpawn. Other patches add a rod-quality
 * bonus to the fishing skill factor and let plain bait sometimes hook any fish. They also lift the
 * player-base limit for fish spawners: the IsSpawnPointGood patch raises a flag that the
 * IsPointInsideArea patch reads. After ObjectDB setup the rod is made repairable and upgradeable,
 * and after the local player loads, the tackle recipes are added and the raw fish recipe's station
 * is set.
 */
using HarmonyLib;
using BepInEx;
using BepInEx.Configuration;
using System.Reflection;
using UnityEngine;
using System.Collections;
using System;

namespace soldavex.ValheimMods
{
	[BepInPlugin("soldavex.valheim_mod.reelyspectacklelure", "ReelySpecTackleLure", "0.2.4")]
	[BepInProcess("valheim.exe")]
	[BepInProcess("valheim_server.exe")]
	public class ReelySpecTackleLure : BaseUnityPlugin
    {
		/// <summary>
		/// The Harmony ID is built from the lowercased mod name, and OnDestroy removes only the
		/// patches made under this ID.
		/// </summary>
		private readonly Harmony harmony = new Harmony("soldavex.valheim_mod." + lMod);
        private static ReelySpecTackleLure _modinstance; // so that coroutines can be run from statics
        private static string Mod = "ReelySpecTackleLure";
        private static string lMod = Mod.ToLower();
        private static string abbrMod = "RSTL";
        public static Logging Log;

        public const string rodPrefabName = "FishingRod";
        public const string rodItemName = "$item_fishingrod";
        private const string rodDescription = "A craftable fishing rod.";

		/// <summary>
		/// One shared generator drives the serpent, leviathan, delay and creature level rolls.
		/// </summary>
		private static System.Random rand = new System.Random();
        private static float castSpawnDelaySeconds = 10f;
        /// <summary>
        /// Spawn chances are one-in-N bases that Cast multiplies by the number of nearby players,
        /// so a larger group makes each cast less likely to spawn; the night base is smaller than
        /// the day base, so serpents come more often at night.
        /// </summary>
        private static int serpentSpawnChanceNight = 15;
        private static int serpentSpawnChanceDay = 25;
        private static int leviathanSpawnChance = 100;
        public static ConfigEntry<int> floatSize = null;
        public static DelegatedConfigEntry<bool> useRodBonus = null;
        public static DelegatedConfigEntry<bool> noBaseRestriction = null;
        public static DelegatedConfigEntry<int> debugLevel = null;
        public static DelegatedConfigEntry<bool> enableSerpentSpawn = null;
        public static DelegatedConfigEntry<bool> enableLeviathanSpawn = null;
        public static DelegatedConfigEntry<bool> craftableTackle = null;
        public static DelegatedConfigEntry<int> genericBaitChance = null;
        public static DelegatedConfigEntry<bool> noCauldronRawFish = null;
        public static GameObject serpentPrefab = null;
        public static GameObject leviathanPrefab = null;
        /// <summary>
        /// Holds the raw fish recipe's own station, captured the first time SetRawFishStation finds
        /// the recipe, so it can be put back when field skinning is turned off.
        /// </summary>
        private static CraftingStation rawFishStation = null;
        /// <summary>
        /// False for ten seconds after a cast that found it true; while false, Cast makes no spawn
        /// roll and starts no new throttle.
        /// </summary>
        private static bool canSpawn = true;
        /// <summary>
        /// Raised by the IsSpawnPointGood prefix and read by the IsPointInsideArea prefix during
        /// the same check; the postfix lowers it again.
        /// </summary>
        public static bool testingFishSpawnLocation = false;
        public static Recipes rstlRecipes = null;

		public static ReelySpecTackleLure GetInstance()
		{
            return _modinstance;
        }

		private void Awake()
        {
            // Set before anything can start a coroutine, since the static Cast runs them on this
            // instance.
            _modinstance = this;
            // Configuration comes before patching because the patched methods read Log and the
            // config entries, which are null until ConfigureMod assigns them.
            ConfigureMod();
            harmony.PatchAll(Assembly.GetExecutingAssembly());
            Log.Info("Awake");
        }

		private void ConfigureMod()
		{
			Log = Logging.GetLogger(Logging.INFO, Mod);
			ServerConfiguration.Instance.Setup(Config, this);

            debugLevel = new DelegatedConfigEntry<int>(ChangeLog, false);
            // The range keeps the level between Logging.ERROR and Logging.TRACE; the next line
            // applies the loaded value at once, while ChangeLog applies later changes.
            debugLevel.ConfigEntry = Config.Bind("Utility", "LogLevel", Logging.INFO, new ConfigDescription("Controls the level of information contained in the log", new AcceptableValueRange<int>(Logging.ERROR, Logging.TRACE)));
			Log.LogLevel = debugLevel.Value;

            useRodBonus = new DelegatedConfigEntry<bool>(true);
            useRodBonus.ConfigEntry = Config.Bind("General", "UseRodBonus", true, "Allows upgraded fishing rods to add to the fishing skill. Default=true");

            // Accepted values 1 to 3 become scale factors 1, 1.5 and 2 in the FishingFloat Setup
            // patch.
            floatSize = Config.Bind("General", "FloatSize", 1, new ConfigDescription("The size of the float. Increase to make the float larger and more visible in the water. Default is 1 (the standard Valheim float size)", new AcceptableValueRange<int>(1, 3)));

			noBaseRestriction = new DelegatedConfigEntry<bool>(true);
			noBaseRestriction.ConfigEntry = Config.Bind("General", "NoBaseRestrictedSpawn", false, "Set True to enable fish to spawn near Player base structures such as workbenches and campfires. Set False for Valheim's normal restriction.");

			enableSerpentSpawn = new DelegatedConfigEntry<bool>(true);
            enableSerpentSpawn.ConfigEntry = Config.Bind("General", "EnableSerpentSpawn", true, "Set True to enable occasional serpent spawning when fishing in the Ocean.");

            enableLeviathanSpawn = new DelegatedConfigEntry<bool>(true);
            enableLeviathanSpawn.ConfigEntry = Config.Bind("General", "EnableLeviathanSpawn", true, "Set True to enable rare Leviathan spawning when fishing in the Ocean.");

            craftableTackle = new DelegatedConfigEntry<bool>(true);
            craftableTackle.ConfigEntry = Config.Bind("General", "EnableCraftableTackle", true, "Set True to enable crafting and upgrading (adds to fishing skill) of fishing rods, and craftable bait.");

            genericBaitChance = new DelegatedConfigEntry<int>(true);
            // A percentage that the TestBate patch divides by 100; 0 leaves the game's bait check
            // untouched.
            genericBaitChance.ConfigEntry = Config.Bind("General", "RegularBaitHookChance", 0, new ConfigDescription("Provides a percent chance for basic fishing bait to hook any fish regardless of bait preference. Default is 0. 100 would provide the same chance as the biome-specific bait.", new AcceptableValueRange<int>(0, 100)));

            noCauldronRawFish = new DelegatedConfigEntry<bool>(ChangeRawFish, true);
            noCauldronRawFish.ConfigEntry = Config.Bind("General", "SkinFishInField", false, "Set True to allow skinning and cleaning fish in the field without a cauldron. Appears in the non-station crafting menu.");

            rstlRecipes = RecipeReader.ReadRecipes();
            ServerConfiguration.Instance.CreateConfigWatcher();
        }

        private static void ChangeLog(object s, EventArgs e)
        {
			SettingChangedEventArgs ec = e as SettingChangedEventArgs;

            Log.Debug($"ChangeLog {ec.ChangedSetting.Definition.Key} to {ec.ChangedSetting.BoxedValue}");
			// Copies the new level into the logger, so later Debug and Trace calls are filtered by
			// it.
			Log.LogLevel = debugLevel.Value;
        }

        private static void ChangeRawFish(object s, EventArgs e)
        {
            SettingChangedEventArgs ec = e as SettingChangedEventArgs;

            Log.Debug($"ChangeRawFish {ec.ChangedSetting.Definition.Key} to {ec.ChangedSetting.BoxedValue}");
            // Reapplies the station at once, so the change takes effect without reloading the
            // player.
            SetRawFishStation();
        }

        private static void SetRawFishStation()
        {
			// Assign the actual CraftingStation to the raw fish recipe in ObjectDB.
			// Adjusts recipe's crafting station per the configuration,
			// then updates the recipe list on the client.
            Recipe fishRecipe = ObjectDB.instance.m_recipes.Find(x => x.name.Equals("Recipe_Fish1"));

            if (fishRecipe != null)
            {
                // Only the first station found is kept and later calls reuse it, so setting the
                // recipe's station to null does not lose the original.
                if (rawFishStation == null) rawFishStation = fishRecipe.m_craftingStation;
                fishRecipe.m_craftingStation = noCauldronRawFish.Value ? null : rawFishStation;
                // At the main menu there is no local player yet, so no recipe list to update.
                Player.m_localPlayer?.UpdateKnownRecipesList();
            }
        }

        private void OnDestroy()
		{
			harmony.UnpatchAll(harmony.Id);
		}

        private static void Cast(Vector3 position)
        {
			Log.Debug("Cast");
			Player player = Player.m_localPlayer;

            // Spawn rolls happen only when the local player is in the Ocean biome; the throttle
            // below still starts elsewhere.
            if (player.GetCurrentBiome() == Heightmap.Biome.Ocean)
            {
                Log.Debug($"Can spawn {canSpawn}");
                
				// Lazy load
                if (serpentPrefab == null) serpentPrefab = ZNetScene.instance.GetPrefab("Serpent");
                if (leviathanPrefab == null) leviathanPrefab = ZNetScene.instance.GetPrefab("Leviathan");
				// Counts players within 100 units on the XZ plane around the local player, and
				// that count scales the odds below. At night with 2 players, the serpent roll is
				// Next(30) == 0, one in 30; if it fails, the leviathan roll is Next(200) == 0, one
				// in 200.
				int groupSize = Player.GetPlayersInRangeXZ(Player.m_localPlayer.transform.position, 100.0f);
				Log.Debug($"Players within range: {groupSize}");

                // The leviathan is tried only when the serpent branch is not taken, so a single
                // cast never spawns both.
                if (canSpawn && serpentPrefab != null && enableSerpentSpawn.Value
                    && rand.Next(EnvMan.IsNight() ? serpentSpawnChanceNight * groupSize : serpentSpawnChanceDay * groupSize) == 0)
                {
                    _modinstance.StartCoroutine(_modinstance.Co_DeepSeaSpawn(position, serpentPrefab, 3.0f));
                }
                else if (canSpawn && leviathanPrefab != null && enableLeviathanSpawn.Value)
                {
					if (rand.Next(leviathanSpawnChance * groupSize) == 0)
                    {
                        _modinstance.StartCoroutine(_modinstance.Co_DeepSeaSpawn(position, leviathanPrefab, 10.0f));
                    }
                }
            }

            // StartCoroutine runs Co_SpawnThrottle up to its first yield at once, so canSpawn is
            // false before Cast returns; casts in the next ten seconds skip spawning and do not
            // restart the timer.
            if (canSpawn) _modinstance.StartCoroutine(_modinstance.Co_SpawnThrottle());
        }

        private IEnumerator Co_SpawnThrottle()
        {
            Log.Trace("Co_SpawnThrottle");
            canSpawn = false;
            Log.Trace($"Spawn {canSpawn} {DateTime.Now}");
            yield return new WaitForSeconds(castSpawnDelaySeconds);
            canSpawn = true;
            Log.Trace($"Spawn {canSpawn} {DateTime.Now}");
        }

        private IEnumerator Co_DeepSeaSpawn(Vector3 position, GameObject prefab, float depth)
        {
            Log.Trace("Co_DeepSeaSpawn");
			// Waits a random 3 to 8 seconds before spawning.
			yield return new WaitForSeconds((float)rand.NextDouble() * 5.0f + 3.0f);
			float bedDepth = Utils.GetPointDepth(position);
            // Spawns only where Utils.GetPointDepth reports more than 12 at the cast position;
            // shallower casts spawn nothing after the wait.
            if (bedDepth > 12.0f)
            {
                Vector3 submerged = position + new Vector3(0.0f, -depth, 0.0f);
                GameObject creature = GameObject.Instantiate(prefab, submerged, Quaternion.identity);
                
                if (creature.TryGetComponent(out Character c))
                {
                    // One roll in 5 at night (10 by day) promotes the creature, and a second such
                    // roll picks level 3 over level 2. At night that gives level 3 one time in 25
                    // and level 2 four in 25; by day, one in 100 and nine in 100.
                    if (rand.Next(EnvMan.IsNight()? 5 : 10) == 0)
                    {
                        if (rand.Next(EnvMan.IsNight() ? 5 : 10) == 0)
                        {
                            c.SetLevel(3);
                            c.transform.localScale *= 1.5f;
                        }
                        else
                        {
                            c.SetLevel(2);
                            c.transform.localScale *= 1.25f;
                        }
                    }
                }
            }
        }

        private static void AdjustFishingRod(ItemDrop.ItemData item)
        {
            if (item == null)
            {
                Log.Error($"Fishing Rod item not found");
                return;
            }

            item.m_shared.m_canBeReparied = true;
            item.m_shared.m_useDurability = true;
            // Qualities 1 to 4 are what the skill patch turns into bonuses of 0 to 15 points.
            item.m_shared.m_maxQuality = 4;
            item.m_shared.m_description = "A craftable fishing rod";

            Log.Debug($"Adjusted Fishing Rod to be craftable and upgradeable.");
        }

        [HarmonyPatch(typeof(Skills), nameof(Skills.GetSkillFactor))]
        private static class Skills_GetSkillFactor_Patch
        {
            /// <summary>
            /// Replaces the skill factor only for fishing with UseRodBonus on; other skills, or an
            /// empty right hand, fall through to the original method.
            /// </summary>
            private static bool Prefix(Skills __instance, Skills.SkillType skillType, Player ___m_player, ref float __result)
            {
                if (skillType != Skills.SkillType.Fishing || !useRodBonus.Value) return true;
                
                float skillLevel = __instance.GetSkillLevel(skillType);
                // m_rightItem is private on Player, so it is read through Traverse.
                ItemDrop.ItemData item = Traverse.Create(___m_player).Field("m_rightItem").GetValue<ItemDrop.ItemData>();
                if (item == null) return true;

                // Each quality level above 1 adds 5 skill points: skill 30 with a quality 4 item
                // gives (30 + 15) / 100 = 0.45, and Clamp01 caps totals above 100 at 1.
                float bonus = (item.m_quality - 1) * 5.0f;
                __result = Mathf.Clamp01((skillLevel + bonus) / 100f);

                if (Log.LogLevel >= Logging.TRACE) Log.Trace($"Fishing Skill with Rod Bonus {__result}");
                // Returning false skips the original method, so the __result set above is the one
                // used.
                return false;
            }
        }

        [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.SetupObjectDB))]
        private class FejdStartup_SetupObjectDB_Patch
        {
            /// <summary>
            /// Very low priority runs this postfix after higher-priority postfixes on
            /// SetupObjectDB.
            /// </summary>
            [HarmonyPriority(Priority.VeryLow)]
            private static void Postfix(FejdStartup __instance, GameObject ___m_objectDBPrefab)
            {
                Log.Debug("FejdStartup SetupObjectDB postfix");
                // A missing link in the prefab, ItemDrop or item data chain passes null, which
                // AdjustFishingRod logs as an error.
                AdjustFishingRod(ObjectDB.instance.GetItemPrefab(rodPrefabName)?.GetComponent<ItemDrop>()?.m_itemData);
            }
        }

        [HarmonyPatch(typeof(Inventory), nameof(Inventory.AddItem), new Type[] { typeof(ItemDrop.ItemData) })]
        private static class Inventory_AddItem_Patch
        {
            // Only logs rods as they are added; the item and inventory are left unchanged.
            private static void Postfix(Inventory __instance, ItemDrop.ItemData item)
            {
                if (item.m_shared.m_name.Equals(rodItemName))
                {
                    Log.Debug($"Adding fishing rod of quality {item.m_quality}");
                }
            }
        }

        [HarmonyPatch(typeof(Fish), nameof(Fish.TestBate))]
        private static class Fish_TestBate_Patch
        {
            [HarmonyPostfix]
            private static void Fish_TestBate_Postfix(Fish __instance, FishingFloat ff, ref bool __result)
            {
                // Acts only when the original check rejected the bait, so preferred bait keeps its
                // normal result.
                if (!__result && genericBaitChance.Value > 0)
                {
                    string bait = ff.GetBait();
                    Log.Debug("Fish testing " + bait);
                    // Only the plain bait named FishingBait qualifies; with a setting of 25, a
                    // Random.value below 0.25 hooks, about one time in four.
                    if (bait == "FishingBait" && UnityEngine.Random.value < (genericBaitChance.Value / 100f))
                    {
                        Log.Debug("Nibbling regular bait");
                        __result = true;
                    }
                    else
                    {
                        Log.Debug("Ignoring regular bait");
                    }
                }
            }
        }

        [HarmonyPatch(typeof(FishingFloat), nameof(FishingFloat.Setup))]
        private static class FishingFloat_Setup_Patch
        {
			private static void Postfix(ref FishingFloat __instance)
			{
                Log.Debug("FishingFloat Setup Postfix");
                __instance.gameObject.transform.localScale *= (floatSize.Value + 1) / 2.0f;
                // Every float that is set up counts as a cast for the serpent and leviathan rolls.
                Cast(__instance.transform.position);
            }
        }

        [HarmonyPatch(typeof(SpawnSystem), nameof(SpawnSystem.IsSpawnPointGood))]
        private static class SpawnSystem_SpawnPoint_Patch
        {
            private static void Prefix(SpawnSystem.SpawnData spawn, ref Vector3 spawnPoint)
            {
				// Reset first, so a non-fish spawn never inherits the flag from an earlier check.
				testingFishSpawnLocation = false;
                
				if (spawn != null)
                {
                    // Lowercasing makes the fish match on the spawner name case-insensitive.
                    if (noBaseRestriction.Value && spawn.m_name.ToLower().Contains("fish"))
                    {
                        Log.Debug("Detected fish spawner");
                        testingFishSpawnLocation = true;
                    }
                }
            }
            private static void Postfix(bool __result, SpawnSystem.SpawnData spawn, ref Vector3 spawnPoint)
            {
				// Lowering the flag after the check keeps the EffectArea patch from affecting
				// other callers of IsPointInsideArea.
				if (testingFishSpawnLocation) testingFishSpawnLocation = false;
            }
        }

        [HarmonyPatch(typeof(EffectArea), nameof(EffectArea.IsPointInsideArea))]
        private static class EffectArea_IsPointInsideArea_Patch
        {
            private static bool Prefix(EffectArea.Type type, ref EffectArea __result)
            {
                // A fish spawner under test finds no player base in the way.
                if (testingFishSpawnLocation && type == EffectArea.Type.PlayerBase)
                {
                    __result = null;
                    return false;
                }
                // Any other area type, or any call outside a fish spawn check, runs the original
                // lookup.
                return true;
            }
        }

        [HarmonyPatch(typeof(PlayerProfile), nameof(PlayerProfile.LoadPlayerData))]
        private class PlayerProfile_LoadPlayerData_Patch
        {

			// Adds the craftable fishing recipes after the local player loads.
            private static void Postfix(PlayerProfile __instance, Player player)
            {
                Log.Debug("PlayerProfile_LoadPlayerData_Patch");
                // Recipes are added only for the local player and only with craftable tackle on;
                // the raw fish station is set under the same condition.
                if (player == Player.m_localPlayer && craftableTackle.Value)
                {
                    RecipieMaker.InitFishingRecipes(rstlRecipes);
                    SetRawFishStation();
                }
            }
        }
    }
}
