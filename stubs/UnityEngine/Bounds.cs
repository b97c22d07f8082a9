// Stand-in for the Unity engine (UnityEngine): working replacement; an axis-aligned box (centre and half-size).
namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 vCenter;
		Vector3 vExtents;

		public Bounds(Vector3 _center, Vector3 _size) { vCenter = _center; vExtents = _size * 0.5f; }

		public Vector3 center => vCenter;
		public Vector3 extents => vExtents;
		public Vector3 size => vExtents * 2f;
		public Vector3 min => vCenter - vExtents;
		public Vector3 max => vCenter + vExtents;

		public bool Contains(Vector3 _p)
		{
			Vector3 lo = min, hi = max;
			return _p.x >= lo.x && _p.x <= hi.x && _p.y >= lo.y && _p.y <= hi.y && _p.z >= lo.z && _p.z <= hi.z;
		}
	}
}
