// Stand-in for the Unity engine (UnityEngine): working replacement; float maths helpers.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		/// <summary>
		/// Internal here, while Unity's Mathf.Rad2Deg and Mathf.Sqrt are public, so code outside
		/// this assembly can't reach either in this stub.
		/// </summary>
		internal const float Rad2Deg = (float)(180.0 / Math.PI);

		public static float Sin(float _f) => (float)Math.Sin(_f);
		public static float Cos(float _f) => (float)Math.Cos(_f);
		public static float Pow(float _f, float _p) => (float)Math.Pow(_f, _p);
		internal static float Sqrt(float _f) => (float)Math.Sqrt(_f);
		public static float Abs(float _f) => Math.Abs(_f);
		public static int Abs(int _n) => Math.Abs(_n);
		public static float Max(float _a, float _b) => _a > _b ? _a : _b;
		public static int Max(int _a, int _b) => _a > _b ? _a : _b;
		public static float Min(float _a, float _b) => _a < _b ? _a : _b;
		public static int Min(int _a, int _b) => _a < _b ? _a : _b;

		public static float Clamp(float _v, float _min, float _max) => _v < _min ? _min : (_v > _max ? _max : _v);
		public static int Clamp(int _v, int _min, int _max) => _v < _min ? _min : (_v > _max ? _max : _v);
		public static float Clamp01(float _v) => _v < 0f ? 0f : (_v > 1f ? 1f : _v);

		public static float Lerp(float _a, float _b, float _t) => _a + (_b - _a) * Clamp01(_t);

		public static int FloorToInt(float _f) => (int)Math.Floor(_f);
		public static int RoundToInt(float _f) => (int)Math.Round(_f);
	}
}
