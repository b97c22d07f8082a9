// Stand-in for the Unity engine (UnityEngine): working replacement; UnityEngine.Random over System.Random.
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random rng = new System.Random();

		// Engine.Reset starts every test world on the same sequence.
		internal static void Seed(int _seed) => rng = new System.Random(_seed);

		// 0..1, both ends included.
		public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

		// Both ends included.
		public static float Range(float _min, float _max) => _min + (_max - _min) * value;

		// Max excluded; max <= min gives min.
		public static int Range(int _min, int _max) => _max <= _min ? _min : rng.Next(_min, _max);
	}
}
