// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform,
// MonoBehaviour, ScriptableObject): not the engine, only what the plug-in and its host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		/// <summary>
		/// Every live component, so that FindObjectsOfType and Physics can see the scene.
		/// </summary>
		internal static readonly List<Component> s_live = new List<Component>();

		public virtual string name { get; set; }

		public static implicit operator bool(Object o)
		{
			// Only a null reference is false here; Unity also treats a destroyed object as false.
			return !ReferenceEquals(o, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			GameObject clone = new GameObject(source, position);
			if (original is Component)
			{
				return (T)(Object)clone.GetComponent(original.GetType());
			}
			return (T)(Object)clone;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return s_live.Where(x => type.IsInstanceOfType(x)).ToArray();
		}

		/// <summary>
		/// Runs OnDestroy at once, where the engine waits for the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			// Children of a GameObject's Transform stay alive here, where Unity destroys them with
			// it.
			List<Component> components = go != null ? go.m_components.ToList() : new List<Component> { (Component)obj };
			foreach (Component c in components)
			{
				c.gameObject.m_components.Remove(c);
				s_live.Remove(c);
				Send(c, "OnDestroy");
			}
		}

		internal static void Send(Component c, string message)
		{
			c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
		}

		internal Object Copy()
		{
			return (Object)MemberwiseClone();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			Add(new Transform());
		}

		/// <summary>
		/// A clone of source and of its components, at position; each clone wakes as the engine's do.
		/// </summary>
		internal GameObject(GameObject source, Vector3 position)
		{
			name = source.name + "(Clone)";
			foreach (Component c in source.m_components)
			{
				Component copy = (Component)c.Copy();
				if (copy is Transform t)
				{
					t.Reset(position);
				}
				Add(copy);
			}
			// Only Awake is sent; Unity would also run OnEnable and, before the next frame, Start.
			m_components.ForEach(c => Send(c, "Awake"));
		}

		public Transform transform
		{
			get { return (Transform)m_components[0]; }
		}

		public T GetComponent<T>()
		{
			return m_components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type)
		{
			return m_components.FirstOrDefault(x => type.IsInstanceOfType(x));
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Creates the component and runs its Awake, as the engine does.
		/// </summary>
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Add(c);
			Send(c, "Awake");
			return c;
		}

		private void Add(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
			s_live.Add(c);
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public bool TryGetComponent<T>(out T component)
		{
			return m_gameObject.TryGetComponent(out component);
		}
	}

	public sealed class Transform : Component, IEnumerable
	{
		private Transform m_parent;
		private List<Transform> m_children = new List<Transform>();

		public Vector3 position { get; set; }

		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				m_parent?.m_children.Remove(this);
				m_parent = value;
				m_parent?.m_children.Add(this);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_children.GetEnumerator();
		}

		internal void Reset(Vector3 position)
		{
			m_parent = null;
			m_children = new List<Transform>();
			this.position = position;
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Time.Step(routine);
			return new Coroutine();
		}
	}

	public sealed class Coroutine
	{
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			// Sends no Awake or OnEnable, which Unity's CreateInstance runs.
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}

	public sealed class Sprite : Object
	{
	}

	public class Collider : Component
	{
		public Rigidbody attachedRigidbody
		{
			// Looks only on its own object, where Unity also finds a Rigidbody on a parent.
			get { return GetComponent<Rigidbody>(); }
		}
	}

	public sealed class Rigidbody : Component
	{
	}
}
