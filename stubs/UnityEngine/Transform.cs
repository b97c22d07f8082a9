// Stand-in for the Unity engine (UnityEngine): working replacement, headless; the transform hierarchy (parent, children, local and world position, rotation, scale). Every object's transform is a RectTransform, whose anchored position is its local position.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;
		internal Vector2 m_sizeDelta;

		internal Transform() { }

		public Vector3 localPosition
		{
			get => m_localPosition;
			set => m_localPosition = value;
		}

		public Quaternion localRotation
		{
			get => m_localRotation;
			set => m_localRotation = value;
		}

		public Vector3 localScale
		{
			get => m_localScale;
			set => m_localScale = value;
		}

		public Vector3 position
		{
			get => ReferenceEquals(m_parent, null) ? m_localPosition : m_parent.TransformPoint(m_localPosition);
			set => m_localPosition = ReferenceEquals(m_parent, null) ? value : m_parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => ReferenceEquals(m_parent, null) ? m_localRotation : m_parent.rotation * m_localRotation;
			set => m_localRotation = ReferenceEquals(m_parent, null) ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}

		// World scale, taken axis by axis (as Unity's lossy scale).
		internal Vector3 lossyScale => ReferenceEquals(m_parent, null) ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 _p)
		{
			Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, _p);
			return ReferenceEquals(m_parent, null) ? v : m_parent.TransformPoint(v);
		}

		internal Vector3 InverseTransformPoint(Vector3 _p)
		{
			if (!ReferenceEquals(m_parent, null)) _p = m_parent.InverseTransformPoint(_p);
			return Divide(Quaternion.Inverse(m_localRotation) * (_p - m_localPosition), m_localScale);
		}

		public Vector3 TransformVector(Vector3 _v)
		{
			Vector3 v = m_localRotation * Vector3.Scale(m_localScale, _v);
			return ReferenceEquals(m_parent, null) ? v : m_parent.TransformVector(v);
		}

		static Vector3 Divide(Vector3 _a, Vector3 _b) =>
			new Vector3(_b.x != 0f ? _a.x / _b.x : 0f, _b.y != 0f ? _a.y / _b.y : 0f, _b.z != 0f ? _a.z / _b.z : 0f);

		// In local space, degrees (z, then x, then y).
		public void Rotate(float _x, float _y, float _z) => m_localRotation = m_localRotation * Quaternion.Euler(_x, _y, _z);

		// ---- hierarchy ----

		public Transform parent
		{
			get => m_parent;
			set => SetParent(value);
		}

		internal Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t.m_parent, null)) t = t.m_parent;
				return t;
			}
		}

		public int childCount => m_children.Count;

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub, while
		/// Unity throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int _index) => m_children[_index];

		// A child by name, or a path of names "a/b/c"; inactive children too.
		public Transform Find(string _name)
		{
			Transform t = this;
			foreach (string part in _name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_children)
					if (c.m_go.m_name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		// The world position, rotation and scale stay.
		public void SetParent(Transform _parent)
		{
			if (ReferenceEquals(_parent, m_parent)) return;
			for (Transform p = _parent; !ReferenceEquals(p, null); p = p.m_parent)
				if (ReferenceEquals(p, this)) { Debug.LogError("SetParent: '" + name + "' can't be its own ancestor."); return; }
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool bWas = m_go.activeInHierarchy;
			Attach(_parent);
			position = pos;
			rotation = rot;
			m_localScale = ReferenceEquals(_parent, null) ? scale : Divide(scale, _parent.lossyScale);
			if (m_go.m_asset || bWas == m_go.activeInHierarchy) return;
			if (bWas) Engine.Deactivate(m_go);
			else Engine.Activate(m_go);
		}

		// Re-links without touching the local values; under an asset the object becomes part of it.
		internal void Attach(Transform _parent)
		{
			if (!ReferenceEquals(m_parent, null)) m_parent.m_children.Remove(this);
			m_parent = _parent;
			if (ReferenceEquals(_parent, null)) return;
			_parent.m_children.Add(this);
			if (_parent.m_go.m_asset && !m_go.m_asset) Engine.MarkAsset(m_go);
		}
	}

	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }

		public Vector2 anchoredPosition
		{
			get => new Vector2(m_localPosition.x, m_localPosition.y);
			set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
		}

		public Vector3 anchoredPosition3D
		{
			get => m_localPosition;
			set => m_localPosition = value;
		}

		public Vector2 sizeDelta
		{
			get => m_sizeDelta;
			set => m_sizeDelta = value;
		}
	}
}
