// Stand-in for the Unity engine (UnityEngine): working replacement, headless; components, behaviours and MonoBehaviour with its message methods (found by name) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;
		internal bool m_awake;
		internal bool m_pending;

		public GameObject gameObject => m_go;
		public Transform transform => m_go?.m_transform;

		public string tag => m_go.tag;

		public bool CompareTag(string _tag) => m_go.CompareTag(_tag);
		public T GetComponent<T>() => m_go.GetComponent<T>();
		public T GetComponentInChildren<T>() => m_go.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		// OnEnable was sent and no OnDisable since.
		internal bool m_on;

		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (value) { if (!m_pending && !m_destroyed && m_go != null && !m_go.m_asset) Engine.Wake(this); }
				else Engine.Sleep(this);
			}
		}

		public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_go != null && m_go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;
		internal readonly List<Coroutine> m_routines = new List<Coroutine>();

		// ---- coroutines ----

		// Runs at once up to the first yield.
		public Coroutine StartCoroutine(IEnumerator _routine) => Begin(_routine, null);

		public Coroutine StartCoroutine(string _methodName) => StartCoroutine(_methodName, null);

		public Coroutine StartCoroutine(string _methodName, object _value)
		{
			MethodInfo m = FindMethod(GetType(), _methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + _methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, Args(m, _value)); }
			catch (Exception ex) { Engine.LogException(ex); return null; }
			return Begin(e, _methodName);
		}

		Coroutine Begin(IEnumerator _routine, string _method)
		{
			if (_routine == null) { Debug.LogError("StartCoroutine: the routine is null."); return null; }
			if (m_destroyed || m_go == null) return null;
			if (!m_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, _routine, _method);
			m_routines.Add(co);
			Engine.liRoutines.Add(co);
			Engine.Advance(co);
			return co;
		}

		public void StopCoroutine(Coroutine _routine)
		{
			if (_routine != null && _routine.m_owner == this) _routine.Finish();
		}

		// Stops the coroutines started with that method name.
		public void StopCoroutine(string _methodName)
		{
			foreach (Coroutine co in m_routines.ToArray())
				if (co.m_method == _methodName) co.Finish();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in m_routines.ToArray()) co.Finish();
		}

		// ---- messages ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> dicMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The method of that name with 0 or 1 parameter, any access, on the class or a base class.
		internal static MethodInfo FindMethod(Type _type, string _name)
		{
			Dictionary<string, MethodInfo> dic;
			if (!dicMethods.TryGetValue(_type, out dic)) dicMethods[_type] = dic = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (dic.TryGetValue(_name, out found)) return found;
			for (Type t = _type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == _name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
			dic[_name] = found;
			return found;
		}

		static object[] Args(MethodInfo _m, object _arg)
		{
			ParameterInfo[] ps = _m.GetParameters();
			if (ps.Length == 0) return null;
			if (_arg == null && ps[0].ParameterType.IsValueType) _arg = Activator.CreateInstance(ps[0].ParameterType);
			return new object[] { _arg };
		}

		// Calls a message method if the class has one; an exception is logged. A message that returns an IEnumerator runs as a coroutine.
		internal void Call(string _method, object _arg = null)
		{
			MethodInfo m = FindMethod(GetType(), _method);
			if (m == null) return;
			try
			{
				object r = m.Invoke(this, Args(m, _arg));
				if (r is IEnumerator e && m_go != null && m_go.activeInHierarchy) Begin(e, null);
			}
			catch (Exception ex) { Engine.LogException(ex); }
		}
	}
}
