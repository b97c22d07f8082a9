// Stand-in for the Unity engine (UnityEngine): working replacement, headless; game objects with active state, tag, layer and components, found by name, path or tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal readonly RectTransform m_transform;
		internal bool m_active = true;
		internal string m_tag = "Untagged";
		internal bool m_asset;
		internal bool m_keep;

		public GameObject() : this("New Game Object") { }

		public GameObject(string _name)
		{
			m_name = _name ?? "";
			Engine.liObjects.Add(this);
			m_transform = new RectTransform();
			AddInternal(m_transform);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		public int layer { get; set; }

		public string tag
		{
			get => m_tag;
			set => m_tag = value ?? "Untagged";
		}

		public bool CompareTag(string _tag) => m_tag == _tag;

		public bool activeSelf => m_active;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.m_parent)
					if (!t.m_go.m_active) return false;
				return !m_destroyed;
			}
		}

		// Coming active sends Awake (once) and OnEnable down the hierarchy; going inactive sends OnDisable and stops coroutines.
		// The parameter keeps Unity's name: callers pass it by name.
		public void SetActive(bool value)
		{
			if (m_active == value || m_destroyed) return;
			bool bWas = activeInHierarchy;
			m_active = value;
			if (m_asset || bWas == activeInHierarchy) return;
			if (value) Engine.Activate(this);
			else Engine.Deactivate(this);
		}

		// ---- components ----

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
				if (c is T t && !c.m_destroyed) return t;
			return default(T);
		}

		public Component GetComponent(Type _type)
		{
			foreach (Component c in m_components)
				if (_type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> li = new List<T>();
			foreach (Component c in m_components)
				if (c is T t && !c.m_destroyed) li.Add(t);
			return li.ToArray();
		}

		// This object first (always searched), then the children that are active themselves, depth-first.
		public T GetComponentInChildren<T>()
		{
			T t = GetComponent<T>();
			if (t != null) return t;
			foreach (Transform c in m_transform.m_children)
			{
				t = c.m_go.m_active ? c.m_go.GetComponentInChildren<T>() : default(T);
				if (t != null) return t;
			}
			return default(T);
		}

		// This object is always searched; below it, only the children that are active themselves.
		public T[] GetComponentsInChildren<T>()
		{
			List<T> li = new List<T>();
			CollectInChildren(li);
			return li.ToArray();
		}

		void CollectInChildren<T>(List<T> _li)
		{
			_li.AddRange(GetComponents<T>());
			foreach (Transform c in m_transform.m_children)
				if (c.m_go.m_active) c.m_go.CollectInChildren(_li);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		// Components named by [RequireComponent] come first; Awake and OnEnable at once on an active live object.
		public Component AddComponent(Type _type)
		{
			if (_type == null || !typeof(Component).IsAssignableFrom(_type) || _type.IsAbstract)
			{
				Debug.LogError("AddComponent: '" + _type + "' is not a component type that can be added.");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(_type)) return m_transform;
			foreach (RequireComponent r in _type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_type != null && GetComponent(r.m_type) == null) AddComponent(r.m_type);
			Component c = (Component)Engine.New(_type);
			AddInternal(c);
			if (!Engine.Building) Engine.Wake(c);
			return c;
		}

		// Attaches without any message (the stand-in's own use).
		internal void AddInternal(Component _c)
		{
			_c.m_go = this;
			m_components.Add(_c);
			Engine.liComponents.Add(_c);
			if (_c is MonoBehaviour mb) Engine.liBehaviours.Add(mb);
			if (Engine.Building)
			{
				_c.m_pending = true;
				Engine.liWake.Add(_c);
			}
		}

		// Calls the message method of that name (0 or 1 parameter) on every MonoBehaviour here; exceptions are logged.
		internal void Send(string _method, object _arg = null)
		{
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_destroyed) mb.Call(_method, _arg);
		}

		// ---- finding ----

		// By name, or by a path "a/b/c" ("/a/..." = from a root); active objects only.
		public static GameObject Find(string _name)
		{
			if (_name == null) return null;
			bool bRoot = _name.StartsWith("/", StringComparison.Ordinal);
			string[] parts = _name.Trim('/').Split('/');
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.m_name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.m_transform;
				bool bOk = true;
				for (int i = parts.Length - 2; i >= 0 && bOk; i--)
				{
					t = t.m_parent;
					bOk = !ReferenceEquals(t, null) && t.m_go.m_name == parts[i];
				}
				if (bOk && (!bRoot || ReferenceEquals(t.m_parent, null))) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string _tag)
		{
			foreach (GameObject go in Engine.LiveObjects())
				if (go.m_tag == _tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string _tag)
		{
			List<GameObject> li = new List<GameObject>();
			foreach (GameObject go in Engine.LiveObjects())
				if (go.m_tag == _tag && go.activeInHierarchy) li.Add(go);
			return li.ToArray();
		}
	}
}
