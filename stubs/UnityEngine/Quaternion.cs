// Stand-in for the Unity engine (UnityEngine): working replacement; a rotation quaternion with Unity's Euler order (z, then x, then y), degrees.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		internal Quaternion(float _x, float _y, float _z, float _w) { x = _x; y = _y; z = _z; w = _w; }

		internal static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion Euler(float _x, float _y, float _z)
		{
			float hx = _x * Mathf.Deg2Rad * 0.5f, hy = _y * Mathf.Deg2Rad * 0.5f, hz = _z * Mathf.Deg2Rad * 0.5f;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 _euler) => Euler(_euler.x, _euler.y, _euler.z);

		// Degrees, each 0..360.
		public Vector3 eulerAngles
		{
			get
			{
				float r12 = 2f * (y * z - w * x);
				float ex, ey, ez;
				if (Math.Abs(r12) < 0.99999f)
				{
					ex = (float)Math.Asin(-r12);
					ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					ex = r12 < 0f ? (float)Math.PI * 0.5f : -(float)Math.PI * 0.5f;
					ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
		}

		static float Wrap(float _deg)
		{
			_deg %= 360f;
			if (_deg < 0f) _deg += 360f;
			return _deg >= 360f ? 0f : _deg + 0f;
		}

		internal static Quaternion Inverse(Quaternion _q)
		{
			float n = _q.x * _q.x + _q.y * _q.y + _q.z * _q.z + _q.w * _q.w;
			if (n < 1e-12f) return identity;
			return new Quaternion(-_q.x / n, -_q.y / n, -_q.z / n, _q.w / n);
		}

		public static Quaternion Slerp(Quaternion _a, Quaternion _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			float dot = _a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w;
			if (dot < 0f) { _b = new Quaternion(-_b.x, -_b.y, -_b.z, -_b.w); dot = -dot; }
			float wa, wb;
			if (dot > 0.9995f) { wa = 1f - _t; wb = _t; }
			else
			{
				double th = Math.Acos(dot), s = Math.Sin(th);
				wa = (float)(Math.Sin((1 - _t) * th) / s);
				wb = (float)(Math.Sin(_t * th) / s);
			}
			Quaternion r = new Quaternion(_a.x * wa + _b.x * wb, _a.y * wa + _b.y * wb, _a.z * wa + _b.z * wb, _a.w * wa + _b.w * wb);
			float m = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			return m > 1e-12f ? new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m) : identity;
		}

		public static Quaternion operator *(Quaternion _a, Quaternion _b) => new Quaternion(
			_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
			_a.w * _b.y - _a.x * _b.z + _a.y * _b.w + _a.z * _b.x,
			_a.w * _b.z + _a.x * _b.y - _a.y * _b.x + _a.z * _b.w,
			_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);

		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			Vector3 u = new Vector3(_q.x, _q.y, _q.z);
			Vector3 t = Vector3.Cross(u, _v) * 2f;
			return _v + t * _q.w + Vector3.Cross(u, t);
		}

		public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
	}
}
