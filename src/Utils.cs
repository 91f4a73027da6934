using BepInEx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace soldavex.ValheimMods
{
	class Utils
	{
		/// <summary>
		/// Parses case-insensitively; any unparsable or null value yields enumDefault instead of
		/// throwing.
		/// </summary>
		public static TEnum Guardrails<TEnum>(string value, TEnum enumDefault) where TEnum : struct
		{
			TEnum result;
			if (Enum.TryParse<TEnum>(value, true, out result))
				return result;
			else
				return enumDefault;
		}

		/// <summary>
		/// Clamps into [lbound, ubound], e.g. (12, 0, 10) gives 10; assumes lbound &lt;= ubound,
		/// otherwise value &lt; lbound wins and lbound is returned.
		/// </summary>
		public static int Guardrails(int value, int lbound, int ubound)
		{
			if (value < lbound)
				return lbound;
			else if (value > ubound)
				return ubound;
			return value;
		}

		public static void GetCharactersInRangeXZ(Vector3 point, float radius, List<Character> characters)
		{
			// Compares squared distances so no square root is taken per character; radius 5 gives
			// a threshold of 25.
			float radiusSqr = radius * radius;
			foreach (Character character in Character.s_characters)
			{
				// Height is ignored, so a character far above or below the point still counts; the
				// boundary itself is excluded.
				if (DistanceSqrXZ(character.transform.position, point) < radiusSqr)
				{
					// Appends to the caller's list without clearing it, so repeated calls
					// accumulate matches.
					characters.Add(character);
				}
			}
		}

		public static float DistanceSqr(Vector3 v0, Vector3 v1)
		{
			float dx = v1.x - v0.x;
			float dy = v1.y - v0.y;
			float dz = v1.z - v0.z;
			return dx * dx + dy * dy + dz * dz;
		}

		public static float DistanceSqrXZ(Vector3 v0, Vector3 v1)
		{
			float dx = v1.x - v0.x;
			float dz = v1.z - v0.z;
			return dx * dx + dz * dz;
		}

		/// <summary>
		/// Returns the planar distance between two vectors on the XZ plane
		/// </summary>
		/// <param name="v0"></param>
		/// <param name="v1"></param>
		/// <returns></returns>
		public static float DistanceXZ(Vector3 v0, Vector3 v1)
		{
			float dx = v1.x - v0.x;
			float dz = v1.z - v0.z;
			return Mathf.Sqrt(dx * dx + dz * dz);
		}

		/// <summary>
		/// Returns value when between lower and upper bounds, ubound when value greater than upper
		/// bound; lbound when value less than the lower bound.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="lbound"></param>
		/// <param name="ubound"></param>
		/// <returns></returns>
		public static float Guardrails(float value, float lbound, float ubound)
		{
			if (value < lbound)
				return lbound;
			else if (value > ubound)
				return ubound;
			return value;
		}

		/// <summary>
		/// Returns the name of the GameObject with the (Clone) string removed.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string UnClonifiedName(string name)
		{
			if (name == null)
				return null;
			int pos = name.IndexOf("(Clone)");
			// A match at index 0 is also returned unchanged, because trimming there would leave an
			// empty name.
			if (pos < 1)
				return name;
			return name.Substring(0, pos);
		}

		/// <summary>
		/// Transforms, through reflection, skill tokens based on skiil id to human readable tokens.
		/// Once the skill token has been transformed it remains transformed in game.
		/// </summary>
		/// <param name="id">unique id of the skill</param>
		/// <param name="idText">Token to translate the skill id</param>
		public static void SetTranslator(int id, string idText)
		{
			// AddWord is non-public, so it is reached through reflection; the call will fail if
			// that method is renamed or removed.
			MethodInfo addWord = typeof(Localization).GetMethod("AddWord", BindingFlags.Instance | BindingFlags.NonPublic);
			addWord.Invoke(Localization.instance, new object[] { "skill_" + id, idText });
		}

		public static string GetTranslated(int id)
		{
			Logging logger = Logging.GetLogger();
			// This logs the lookup without the leading "$", while the returned value uses
			// "$skill_", so the logged text can differ from the result.
			logger.Debug($"Got translation for id {id} to {Localization.instance.Localize("skill_" + id)}");
			return Localization.instance.Localize("$skill_" + id);
		}

		/// <summary>
		/// This method takes a filename and creates a path prefix for the file based on the location
		/// of the assembly for this code.  This is useful when loading data files etc. because the
		/// parent path of the assembly location is the same as the data file location.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>File path prefix based on location on the assembly as a string with unix style file separators.</returns>
		public static string GetAssemblyPathedFile(string fileName)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			FileInfo info = new FileInfo(assembly.Location);
			// Backslashes are normalised to forward slashes so the joined path uses a single
			// separator style.
			string dir = info.DirectoryName.Replace('\\', '/');
			string filePath = dir + "/" + fileName;
			return filePath;
		}

		/// <summary>
		/// Return the icon of the prefab.
		/// </summary>
		/// <param name="prefabName"></param>
		/// <returns></returns>
		public static Sprite GetPrefabIcon(string prefabName)
		{
			Sprite icon = null;
			GameObject prefab = Utils.GetPrefab(prefabName);
			if (prefab != null)
			{
				if (prefab.TryGetComponent<ItemDrop>(out ItemDrop itemDrop))
				{
					icon = itemDrop.m_itemData.GetIcon();
				}
			}
			return icon;
		}

		/// <summary>
		/// A linear scan over all players; returns null when no player has that ZDOID.
		/// </summary>
		public static Player GetPlayerByZDOID(ZDOID zid)
		{
			foreach (Player player in Player.GetAllPlayers())
			{
				if (player.GetZDOID().Equals(zid))
				{
					return player;
				}
			}
			return null;
		}

		/// <summary>
		/// Matches on the string form of the ZDOID, so cid must use exactly the format
		/// ZDOID.ToString() produces.
		/// </summary>
		public static Character GetCharacterByZDOID(string cid)
		{
			foreach (Character character in Character.GetAllCharacters())
			{
				if (character.GetZDOID().ToString().Equals(cid))
				{
					return character;
				}
			}
			return null;
		}

		public static Character GetCharacterByZDOID(ZDOID cid)
		{
			foreach (Character character in Character.GetAllCharacters())
			{
				if (character.GetZDOID().Equals(cid))
				{
					return character;
				}
			}
			return null;
		}

		public static ZNetPeer GetPeerByRPC(ZRpc rpc)
		{
			foreach (ZNetPeer peer in ZNet.instance.GetPeers())
			{
				if (peer.m_rpc == rpc)
				{
					return peer;
				}
			}
			return null;
		}

		public static List<GameObject> GetGameObjectsOfType(System.Type t)
		{
			List<GameObject> gameObjectList = new List<GameObject>();
			// Every object found must be a Component, because of the cast below; passing a type
			// that is not a Component throws.
			UnityEngine.Object[] components = GameObject.FindObjectsOfType(t);
			foreach (UnityEngine.Object component in components)
			{
				gameObjectList.Add(((Component)component).gameObject);
			}
			return gameObjectList;
		}

		public static GameObject GetClosestGameObjectOfType(System.Type t, Vector3 point, float radius)
		{
			List<GameObject> GameObjects = GetGameObjectsOfTypeInRangeByDistance(t, point, radius);
			if (GameObjects != null)
			{
				// The list is sorted nearest first, so index 0 is the closest; an empty result
				// comes back as null, never as an empty list.
				return GameObjects[0];
			}
			return null;
		}

		public static List<GameObject> GetGameObjectsOfTypeInRangeByDistance(System.Type t, Vector3 point, float radius)
		{
			List<KeyValuePair<GameObject, float>> gameObjects = new List<KeyValuePair<GameObject, float>>();
			List<GameObject> tmpGameObjects = GetGameObjectsOfTypeInRange(t, point, radius);
			List<GameObject> retGameObjectList;
			if (tmpGameObjects.Count > 0)
			{
				foreach (GameObject gameObject in tmpGameObjects)
				{
					gameObjects.Add(new KeyValuePair<GameObject, float>(gameObject, Vector3.Distance(gameObject.transform.position, point)));
				}
				// Sorts ascending by 3D distance to point, so the first entry is the nearest.
				gameObjects.Sort(delegate (KeyValuePair<GameObject, float> pair1, KeyValuePair<GameObject, float> pair2) { return pair1.Value.CompareTo(pair2.Value); });
				retGameObjectList = gameObjects.ConvertAll(x => x.Key);

			}
			else retGameObjectList = null;
			return retGameObjectList;
		}

		public static List<GameObject> GetGameObjectsOfTypeInRange(System.Type t, Vector3 point, float radius)
		{
			List<GameObject> gameObjectList = Utils.GetGameObjectsOfType(t)
			.Where(x => Vector3.Distance(x.transform.position, point) < radius).ToList();
			return gameObjectList;
		}

		public static float GetPointDepth(Vector3 p)
		{
			// Positive when the ground lies below the water level; when no ground is hit the
			// height is 0, so the depth equals the water level.
			return ZoneSystem.instance.m_waterLevel - GetSolidHeight(p);
		}

		/// <summary>
		/// Takes a delimited string and returns a string list.  Usefull when parsing configuration
		/// string arrays. White spaces are removed, empty fields are not added and non-whitespace
		/// and non-delimiter characters are added to the string list
		/// </summary>
		/// <param name="delimitedString"></param>
		/// <param name="delimiter"></param>
		/// <returns></returns>
		public static List<string> GetDelimitedStringAsList(string delimitedString, char delimiter)
		{
			List<string> retList = new List<string>();

			string[] vs = delimitedString.Split(new char[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var s in vs)
				if (!string.IsNullOrWhiteSpace(s)) retList.Add(s.Trim());
			return retList;
		}

		public static float GetSolidHeight(Vector3 p)
		{
			int layerMask = ZoneSystem.instance.m_solidRayMask;
			float height = 0f;
			// Starts the ray 1000 above the point and casts 2000 down, so surfaces up to 1000
			// above or below p can be hit.
			p.y += 1000f;
			// A hit on a collider with a rigidbody, such as a moving object, is rejected and
			// height 0 is returned.
			if (Physics.Raycast(p, Vector3.down, out RaycastHit hitInfo, 2000f, layerMask) && !hitInfo.collider.attachedRigidbody)
			{
				height = hitInfo.point.y;
			}
			return height;
		}

		public static Transform FindChild(Transform aParent, string aName)
		{
			// Depth-first search: a matching child's own subtree is searched before that child's
			// later siblings.
			foreach (Transform child in aParent)
			{
				if (child.name == aName)
				{
					return child;
				}
				Transform childsChild = Utils.FindChild(child, aName);
				if (childsChild != null)
				{
					return childsChild;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks up the hierarchy step by step and returns the topmost parent.
		/// </summary>
		/// <param name="go"></param>
		/// <returns></returns>
		public static Transform FindParent(Transform go)
		{
			while (go.parent != null)
			{
				go = go.parent;
			}
			return go;
		}

		/// <summary>
		/// Returns a prefab from the ObjectDB or the scene, or null if not available, logs
		/// on successful retrieval.
		/// </summary>
		/// <param name="prefabHash"></param>
		/// <returns></returns>
		public static GameObject GetPrefab(int prefabHash)
		{
			return GetPrefabByHash(prefabHash);
		}

		public static GameObject GetPrefabByHash(int prefabHash)
		{
			// The ObjectDB item lookup is tried first; ZNetScene is the fallback and may not exist
			// yet, hence the null-conditional.
			GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabHash);
			Logging log = Logging.GetLogger();
			if (prefab != null)
			{
				log.Debug("Found prefab in ObjectDB");
			}
			else
			{
				prefab = ZNetScene.instance?.GetPrefab(prefabHash);
				if (prefab != null)
				{
					log.Debug("Found prefab in Scene");
				}
			}

			return prefab;
		}

		public static GameObject GetPrefab(string prefabName)
		{
			GameObject prefab = ObjectDB.instance.GetItemPrefab(prefabName);
			Logging log = Logging.GetLogger();
			if (prefab != null)
			{
				log.Debug($"Found {prefabName} in ObjectDB");
			}
			else
			{
				prefab = ZNetScene.instance?.GetPrefab(prefabName);
				if (prefab != null)
				{
					log.Debug($"Found {prefabName} in Scene");
				}
			}

			return prefab;
		}

		public static string SerializeFromDictionary < TPKey, TPValue > (string delimp, 
			string delimc, IDictionary<TPKey, TPValue> dict)
		{
			if (dict == null)
				return null;

			IEnumerable<string> serialized = dict.Select(
				kvp => kvp.Key?.ToString() + delimc + kvp.Value?.ToString()
			);
			return string.Join(delimp, serialized);
		}

		public static void DeserializeToDictionary<TPKey, TPValue>(string serializedString,
			string delimp, string delimc, ref IDictionary<TPKey, TPValue> dict)
		{
			if (dict == null)
				return;
			// The dictionary is emptied before any parsing, so a string with no valid pairs leaves
			// it empty.
			dict.Clear();

			string[] arrayDelimP = { delimp };
			string[] arrayDelimC = { delimc };
			string[] pairs = serializedString.Split(arrayDelimP, StringSplitOptions.RemoveEmptyEntries);
			foreach (var pair in pairs)
			{
				// Only pairs that split into exactly two non-empty parts are added; a duplicate
				// key throws from Add.
				string[] kv = pair.Split(arrayDelimC, StringSplitOptions.RemoveEmptyEntries);
				if (kv.Length == 2)
					dict.Add(TypedValue<TPKey>(kv[0]), TypedValue<TPValue>(kv[1]));
			}
		}

		public static FileSystemWatcher CreateFileWatcher(string fullPath, FileSystemEventHandler handler)
		{
			string filename = Path.GetFileName(fullPath);
			// The directory keeps its trailing separator, because only the file name length is cut
			// off the end.
			string directory = fullPath.Substring(0, fullPath.Length - filename.Length);

			FileSystemWatcher watcher = new FileSystemWatcher(directory, filename);
			watcher.NotifyFilter = NotifyFilters.Attributes
						 | NotifyFilters.Size
						 | NotifyFilters.LastWrite
						 | NotifyFilters.CreationTime;

			watcher.Changed += handler;
			watcher.Created += handler;

			watcher.IncludeSubdirectories = false;
			// Events are marshalled through BepInEx's ThreadingHelper instead of firing on the
			// watcher's thread pool thread.
			watcher.SynchronizingObject = ThreadingHelper.SynchronizingObject;
			// Watching starts immediately; the caller owns the watcher and must dispose it to stop
			// the events.
			watcher.EnableRaisingEvents = true;

			return watcher;
		}

		public static T TypedValue<T>(object a)
		{
			// Convert.ChangeType needs IConvertible targets and throws on values it cannot
			// convert.
			return (T)Convert.ChangeType(a, typeof(T));
		}

		/// <summary>
		/// Ramp from 0 to maxValue over the first part of the duration, hold at the maximum,
		/// then fall back to 0 over the last part of the duration.
		/// </summary>
		/// <param name="maxValue"></param>
		/// <param name="duration"></param>
		/// <param name="elapsedTime"></param>
		/// <param name="pctFromStartRise"></param>
		/// <param name="pctFromEndFall"></param>
		/// <returns></returns>
		public static float TimeAdjustedRamp(float maxValue, float duration, float elapsedTime, float pctFromStartRise, float pctFromEndFall)
		{
			// Percentages are fractions of duration, e.g. maxValue 10, duration 100, elapsed 5,
			// rise 0.1 gives 10 * (0.05 / 0.1) = 5.
			float timePct = elapsedTime / duration;
			if (timePct <= pctFromStartRise)
			{
				return maxValue * (timePct / pctFromStartRise);
			}
			else if (timePct >= (1.0f - pctFromEndFall))
			{
				// Falls linearly to 0 at the end, e.g. elapsed 95 with fall 0.1 gives 10 * (0.05 /
				// 0.1) = 5.
				return maxValue * ((1.0f - timePct) / pctFromEndFall);
			}
			else
				return maxValue;
		}

		/// <summary>	
		/// Provides a way to copy over a component to a game object.
		/// </summary>
		/// <param name="original"></param>
		/// <param name="destination"></param>
		/// <returns>true if succssesful; false otherwise</returns>
		public static bool CopyComponentToGameObject(Component original, ref GameObject destination)
		{
			Logging log = Logging.GetLogger();
			System.Type type = original.GetType();
			log.Debug($"Original Type is {type}");
			log.Debug("Destination GameObject " + destination?.name);
			Component copy = destination.GetComponent(type);
			if (copy == null) copy = destination.AddComponent(type);
			if (copy == null)
			{
				log.Debug("Destination component is null");
				return false;
			}
			else
			{
				System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Public
					| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static
					| System.Reflection.BindingFlags.Instance);
				foreach (System.Reflection.FieldInfo field in fields)
				{
					field.SetValue(copy, field.GetValue(original));
				}
				return true;
			}
		}

		/// <summary>
		/// Copies fields from one object to another, they must be of the same object type.
		/// </summary>
		/// <param name="original"></param>
		/// <param name="target"></param>
		/// <returns></returns>
		public static bool CopyObject(object original, object target)
		{
			Logging log = Logging.GetLogger();
			System.Type type = original.GetType();
			System.Type typeTarget = target.GetType();

			if (type == null)
			{
				log.Warning("Copy Object: Source object is null");
				return false;
			}
			else if (typeTarget == null)
			{
				log.Warning("Copy Object: Destination object is null");
				return false;
			}
			else if (typeTarget != type)
			{
				log.Warning("Copy Object: Source and destination components are different types");
				return false;
			}
			else
			{
				// Static fields are included, so SetValue on them changes shared state for every
				// instance of the type.
				System.Reflection.FieldInfo[] fields = type.GetFields(System.Reflection.BindingFlags.Public
					| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static
					| System.Reflection.BindingFlags.Instance);
				foreach (System.Reflection.FieldInfo field in fields)
				{
					field.SetValue(target, field.GetValue(original));
				}
				return true;
			}
		}
	}
}
