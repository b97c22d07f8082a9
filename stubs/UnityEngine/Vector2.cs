// Stand-in for the Unity engine (UnityEngine): working replacement; a 2D vector with Unity's semantics.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float _x, float _y) { x = _x; y = _y; }

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 one => new Vector2(1f, 1f);
		public static Vector2 right => new Vector2(1f, 0f);
		public static Vector2 left => new Vector2(-1f, 0f);
		public static Vector2 up => new Vector2(0f, 1f);
		public static Vector2 down => new Vector2(0f, -1f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		/// <summary>
		/// Internal here, as is Dot below, while both are public in Unity.
		/// </summary>
		internal float sqrMagnitude => x * x + y * y;

		public Vector2 normalized
		{
			get { Vector2 v = this; v.Normalize(); return v; }
		}

		public void Normalize()
		{
			float m = magnitude;
			if (m > 1e-5f) { x /= m; y /= m; }
			else { x = 0f; y = 0f; }
		}

		internal static float Dot(Vector2 _a, Vector2 _b) => _a.x * _b.x + _a.y * _b.y;

		// Unsigned angle in degrees, 0..180.
		public static float Angle(Vector2 _from, Vector2 _to)
		{
			float d = (float)Math.Sqrt(_from.sqrMagnitude * _to.sqrMagnitude);
			if (d < 1e-15f) return 0f;
			float c = Mathf.Clamp(Dot(_from, _to) / d, -1f, 1f);
			return (float)Math.Acos(c) * Mathf.Rad2Deg;
		}

		public static float Distance(Vector2 _a, Vector2 _b) => (_a - _b).magnitude;

		public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t)
		{
			_t = Mathf.Clamp01(_t);
			return new Vector2(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t);
		}

		public static Vector2 Reflect(Vector2 _dir, Vector2 _normal)
		{
			float f = -2f * Dot(_normal, _dir);
			return new Vector2(f * _normal.x + _dir.x, f * _normal.y + _dir.y);
		}

		public static Vector2 operator +(Vector2 _a, Vector2 _b) => new Vector2(_a.x + _b.x, _a.y + _b.y);
		public static Vector2 operator -(Vector2 _a, Vector2 _b) => new Vector2(_a.x - _b.x, _a.y - _b.y);
		public static Vector2 operator -(Vector2 _a) => new Vector2(-_a.x, -_a.y);
		public static Vector2 operator *(Vector2 _a, float _f) => new Vector2(_a.x * _f, _a.y * _f);
		public static Vector2 operator /(Vector2 _a, float _f) => new Vector2(_a.x / _f, _a.y / _f);

		// Approximate equality, as Unity's.
		public static bool operator ==(Vector2 _a, Vector2 _b) => (_a - _b).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector2 _a, Vector2 _b) => !(_a == _b);

		public static implicit operator Vector3(Vector2 _v) => new Vector3(_v.x, _v.y, 0f);
		public static implicit operator Vector2(Vector3 _v) => new Vector2(_v.x, _v.y);

		public override bool Equals(object _o) => _o is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
		public override int GetHashCode() => HashCode.Combine(x, y);
		public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
	}
}
