// Stand-in for the Unity engine (UnityEngine): plain 2D physics, headless; a working body without gravity (top-down) that Physics2D's fixed step moves by its velocity, forces and drag.
namespace UnityEngine
{
	public enum RigidbodyType2D
	{
		Dynamic,
		Kinematic,
		Static,
	}

	public sealed class Rigidbody2D : Component
	{
		RigidbodyType2D eType = RigidbodyType2D.Dynamic;
		Vector2 vForce;

		public Vector2 velocity { get; set; }
		// Degrees per second, turning the transform about z.
		public float angularVelocity { get; set; }
		public float drag { get; set; }
		public float mass { get; set; } = 1f;

		// A static body does not move: switching to it stops the body.
		public RigidbodyType2D bodyType
		{
			get { return eType; }
			set
			{
				eType = value;
				if (value == RigidbodyType2D.Static) { velocity = Vector2.zero; angularVelocity = 0f; vForce = Vector2.zero; }
			}
		}

		// Degrees about z.
		public float rotation => transform.rotation.eulerAngles.z;

		// Applied over the next fixed step (force / mass * dt); only a dynamic body takes forces.
		public void AddForce(Vector2 _force)
		{
			if (eType == RigidbodyType2D.Dynamic) vForce += _force;
		}

		// The force moves the body; the turn it would give is left out.
		public void AddForceAtPosition(Vector2 _force, Vector2 _position) => AddForce(_force);

		internal void Step(float _dt)
		{
			if (eType == RigidbodyType2D.Static) return;
			Vector2 v = velocity;
			if (eType == RigidbodyType2D.Dynamic)
			{
				float m = mass > 0f ? mass : 1f;
				v += vForce * (_dt / m);
				if (drag > 0f) v *= 1f / (1f + _dt * drag);
				velocity = v;
			}
			vForce = Vector2.zero;
			Transform t = transform;
			if (v.x != 0f || v.y != 0f)
			{
				Vector3 p = t.position;
				t.position = new Vector3(p.x + v.x * _dt, p.y + v.y * _dt, p.z);
			}
			if (angularVelocity != 0f) t.rotation = Quaternion.Euler(0f, 0f, angularVelocity * _dt) * t.rotation;
		}
	}
}
