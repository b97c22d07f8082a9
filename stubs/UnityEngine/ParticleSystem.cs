// Stand-in for the Unity engine (UnityEngine): plain, headless; a ParticleSystem keeps its settings and play state, emits nothing.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		internal bool bPlaying;
		internal float fDuration = 1f;
		internal float fStartRotation;
		internal float fStartSpeed = 5f;
		internal MinMaxGradient mmgStartColor = new MinMaxGradient(Color.white);
		internal bool bColorOverLifetime;
		internal MinMaxGradient mmgColorOverLifetime = new MinMaxGradient(Color.white);

		internal bool isPlaying => bPlaying;

		/// <summary>
		/// Only sets the play flag, so no particles are emitted and child systems are not started,
		/// unlike Unity, whose Play also plays the children by default.
		/// </summary>
		public void Play() => bPlaying = true;
		public void Stop() => bPlaying = false;

		public float duration => fDuration;
		public float playbackSpeed { get; set; } = 1f;
		public float startRotation { set => fStartRotation = value; }
		public float startSpeed { set => fStartSpeed = value; }

		public MainModule main => new MainModule(this);
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

		// Modules are views: setting through a copy changes the system, as in Unity.
		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem _ps) { ps = _ps; }

			public float duration => ps.fDuration;
			public MinMaxGradient startColor { get => ps.mmgStartColor; set => ps.mmgStartColor = value; }
			public MinMaxCurve startRotation { set => ps.fStartRotation = value.fConstant; }
		}

		public struct ColorOverLifetimeModule
		{
			readonly ParticleSystem ps;
			internal ColorOverLifetimeModule(ParticleSystem _ps) { ps = _ps; }

			public bool enabled { set => ps.bColorOverLifetime = value; }
			public MinMaxGradient color { set => ps.mmgColorOverLifetime = value; }
		}

		public struct MinMaxCurve
		{
			internal float fConstant;
			public MinMaxCurve(float _constant) { fConstant = _constant; }
		}

		public struct MinMaxGradient
		{
			internal Gradient gradient;
			public MinMaxGradient(Color _color) { color = _color; gradient = null; }
			public MinMaxGradient(Gradient _gradient) { color = Color.white; gradient = _gradient; }

			public Color color { get; }
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
