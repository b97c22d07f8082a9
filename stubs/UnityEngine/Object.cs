// Stand-in for the Unity engine (UnityEngine): working replacement, headless; engine objects with Unity's null rules for destroyed ones, Instantiate (clones a hierarchy, its components and their serialized fields, listeners on its components remapped to the clone's), Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name = "";
		internal bool m_destroyed;
		internal bool m_dying;

		public string name
		{
			get { Component c = this as Component; return c != null && !ReferenceEquals(c.m_go, null) ? c.m_go.m_name : m_name; }
			set { Component c = this as Component; if (c != null && !ReferenceEquals(c.m_go, null)) c.m_go.m_name = value; else m_name = value; }
		}

		static bool IsNull(Object _o) => ReferenceEquals(_o, null) || _o.m_destroyed;

		public static bool operator ==(Object _a, Object _b)
		{
			bool a = IsNull(_a), b = IsNull(_b);
			return a || b ? a && b : ReferenceEquals(_a, _b);
		}

		public static bool operator !=(Object _a, Object _b) => !(_a == _b);

		public static implicit operator bool(Object _o) => !IsNull(_o);

		public override bool Equals(object _other)
		{
			if (_other != null && !(_other is Object)) return false;
			return this == (Object)_other;
		}

		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		public override string ToString() => name + " (" + GetType().FullName + ")";

		// ---- Instantiate ----

		public static Object Instantiate(Object _original) => Clone(_original, null);
		public static T Instantiate<T>(T _original) where T : Object => (T)Clone(_original, null);
		public static Object Instantiate(Object _original, Transform _parent) => Clone(_original, _parent);
		public static T Instantiate<T>(T _original, Transform _parent) where T : Object => (T)Clone(_original, _parent);
		public static GameObject Instantiate(GameObject _original, Transform _parent) => (GameObject)Clone(_original, _parent);
		public static GameObject Instantiate(GameObject _original, RectTransform _parent) => (GameObject)Clone(_original, _parent);

		static Object Clone(Object _original, Transform _parent)
		{
			if (IsNull(_original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Cloner k = new Cloner();
			GameObject src = _original as GameObject ?? (_original as Component)?.gameObject;
			if (src == null)
			{
				Object o = (Object)Engine.New(_original.GetType());
				k.CopyFields(_original, o);
				o.m_name = _original.m_name + "(Clone)";
				return o;
			}
			GameObject root = k.CopyTree(src, _parent, true);
			k.CopyComponents();
			if (!Engine.Building) Engine.Activate(root);
			return k.map[_original];
		}

		// Copies a hierarchy: objects first, then components, then their fields (so references can be remapped).
		sealed class Cloner
		{
			public readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			readonly Dictionary<object, object> dicSeen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			readonly List<GameObject> liSources = new List<GameObject>();

			public GameObject CopyTree(GameObject _src, Transform _parent, bool _root)
			{
				GameObject d = new GameObject(_root ? _src.m_name + "(Clone)" : _src.m_name);
				d.m_active = _src.m_active;
				d.m_tag = _src.m_tag;
				d.layer = _src.layer;
				Transform st = _src.m_transform, dt = d.m_transform;
				map[_src] = d;
				map[st] = dt;
				liSources.Add(_src);
				if (_root && _parent == null)
				{
					dt.m_localPosition = st.position;
					dt.m_localRotation = st.rotation;
					dt.m_localScale = st.lossyScale;
				}
				else
				{
					dt.m_localPosition = st.m_localPosition;
					dt.m_localRotation = st.m_localRotation;
					dt.m_localScale = st.m_localScale;
				}
				dt.m_sizeDelta = st.m_sizeDelta;
				if (_parent != null) dt.Attach(_parent);
				foreach (Transform c in st.m_children.ToArray())
					if (!c.m_destroyed) CopyTree(c.m_go, dt, false);
				return d;
			}

			public void CopyComponents()
			{
				List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
				foreach (GameObject s in liSources)
				{
					GameObject d = (GameObject)map[s];
					foreach (Component c in s.m_components.ToArray())
					{
						if (c is Transform || c.m_destroyed) continue;
						Component n = (Component)Engine.New(c.GetType());
						if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
						d.AddInternal(n);
						map[c] = n;
						pairs.Add(new KeyValuePair<Component, Component>(c, n));
					}
				}
				foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value);
			}

			public void CopyFields(object _from, object _to)
			{
				foreach (FieldInfo f in FieldsOf(_from.GetType()))
				{
					try { f.SetValue(_to, Copy(f.GetValue(_from))); }
					catch (Exception e) { Engine.LogException(e); }
				}
			}

			object Copy(object _v)
			{
				if (_v == null) return null;
				if (_v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
				// a listener on a component of the copied hierarchy calls the copy's, as Unity's persistent listeners do
				if (_v is Delegate d && d.Target is Object to && map.TryGetValue(to, out Object tn)) return Delegate.CreateDelegate(d.GetType(), tn, d.Method);
				Type t = _v.GetType();
				if (t.IsPrimitive || t.IsEnum || _v is string || _v is decimal || _v is Delegate) return _v;
				if (_v is Array a)
				{
					Array b = Array.CreateInstance(t.GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i)), i);
					return b;
				}
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					IList l = (IList)Activator.CreateInstance(t);
					foreach (object e in (IList)_v) l.Add(Copy(e));
					return l;
				}
				if (Engine.IsEngineType(t) && t.IsValueType) return _v;
				if (IsSystem(t))
				{
					// Only engine components hold these: a collection gets its own copy, anything else is shared.
					if (_v is IEnumerable)
						foreach (ConstructorInfo ci in t.GetConstructors())
						{
							ParameterInfo[] ps = ci.GetParameters();
							if (ps.Length == 1 && ps[0].ParameterType != typeof(object) && ps[0].ParameterType.IsAssignableFrom(t)) return ci.Invoke(new object[] { _v });
						}
					return _v;
				}
				// A plain class object reached twice within one Instantiate is copied once and
				// shared in the clone, while Unity's serializer, without SerializeReference, gives
				// each field its own copy.
				if (!t.IsValueType && dicSeen.TryGetValue(_v, out object done)) return done;
				object r = t.IsValueType ? Activator.CreateInstance(t) : Engine.New(t);
				if (!t.IsValueType) dicSeen[_v] = r;
				CopyFields(_v, r);
				return r;
			}
		}

		static bool IsSystem(Type _t) => _t.Assembly == typeof(object).Assembly || (_t.Namespace != null && _t.Namespace.StartsWith("System", StringComparison.Ordinal));

		static readonly Dictionary<Type, List<FieldInfo>> dicFields = new Dictionary<Type, List<FieldInfo>>();

		// The fields an instantiated copy takes over: for the game's types those Unity serializes (public or [SerializeField],
		// not static, readonly or [NonSerialized], of a serializable type); for the engine's own types all but [NonSerialized].
		static List<FieldInfo> FieldsOf(Type _t)
		{
			lock (dicFields)
			{
				if (dicFields.TryGetValue(_t, out List<FieldInfo> li)) return li;
				li = new List<FieldInfo>();
				for (Type k = _t; k != null && k != typeof(object) && k != typeof(ValueType) && !Engine.IsCoreType(k); k = k.BaseType)
				{
					bool bEngine = Engine.IsEngineType(k);
					foreach (FieldInfo f in k.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
						if (!bEngine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serialized(f.FieldType))) continue;
						li.Add(f);
					}
				}
				dicFields[_t] = li;
				return li;
			}
		}

		internal static bool Serialized(Type _t)
		{
			if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string) || _t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(_t)) return true;
			// Arrays of arrays and lists nested in lists count as serialized here, though Unity's
			// serializer does not handle such nested containers.
			if (_t.IsArray) return _t.GetArrayRank() == 1 && Serialized(_t.GetElementType());
			if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(_t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(_t) || _t.IsInterface || _t.IsAbstract || _t.IsPointer) return false;
			if (Engine.IsEngineType(_t)) return true;
			return !IsSystem(_t) && !_t.IsGenericType && _t.IsDefined(typeof(SerializableAttribute), false);
		}

		// ---- Destroy and the rest ----

		// Done at the end of the frame: OnDisable, OnDestroy, then the object counts as destroyed.
		public static void Destroy(Object _obj)
		{
			if (IsNull(_obj) || _obj.m_dying) return;
			GameObject go = _obj as GameObject ?? (_obj as Component)?.m_go;
			if (go != null && go.m_asset) { Debug.LogError("Destroying assets is not permitted to avoid data loss: " + _obj.name); return; }
			if (_obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + _obj.name + "'."); return; }
			_obj.m_dying = true;
			Engine.liDestroy.Add(_obj);
		}

		// Keeps the object's whole hierarchy (from its root) when a scene is loaded.
		public static void DontDestroyOnLoad(Object _target)
		{
			GameObject go = _target as GameObject ?? (_target as Component)?.m_go;
			if (IsNull(go)) return;
			go.m_transform.root.m_go.m_keep = true;
		}

		/// <summary>
		/// Only components are searched here, so asking for GameObject or another non-component
		/// type gives null, while Unity's FindObjectOfType also finds those.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Component c in Engine.liComponents)
				if (c is T t && !c.m_destroyed && !c.m_go.m_asset && c.m_go.activeInHierarchy) return t;
			return null;
		}
	}
}
