// Stand-in for the Unity engine (UnityEngine): plain 2D physics, headless; working ray casts and, each fixed step, body motion plus overlap tests that send the trigger and collision messages, and the collision response that pushes dynamic bodies out of the solid colliders they overlap (no friction, bounce, mass or rotation).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		internal RaycastHit2D(Collider2D _collider, float _distance, Vector2 _point)
		{
			collider = _collider;
			distance = _distance;
			point = _point;
		}

		public Collider2D collider { get; private set; }
		public float distance { get; private set; }
		public Vector2 point { get; private set; }

		public static implicit operator bool(RaycastHit2D _hit) => _hit.collider != null;
	}

	public class Physics2D
	{
		// A pair of colliders that overlapped at the last step.
		sealed class Contact
		{
			public Collider2D a, b;
			public Rigidbody2D bodyA, bodyB;
			public bool bTrigger;
			public int nStep;
		}

		struct Item
		{
			public Collider2D col;
			public Shape2D shape;
			public Rigidbody2D body;
		}

		sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
		{
			public bool Equals((Collider2D, Collider2D) _p, (Collider2D, Collider2D) _q) =>
				(ReferenceEquals(_p.Item1, _q.Item1) && ReferenceEquals(_p.Item2, _q.Item2))
				|| (ReferenceEquals(_p.Item1, _q.Item2) && ReferenceEquals(_p.Item2, _q.Item1));

			public int GetHashCode((Collider2D, Collider2D) _p) => RuntimeHelpers.GetHashCode(_p.Item1) ^ RuntimeHelpers.GetHashCode(_p.Item2);
		}

		static readonly Dictionary<(Collider2D, Collider2D), Contact> dicContacts = new Dictionary<(Collider2D, Collider2D), Contact>(new PairComparer());
		static readonly Dictionary<GameObject, Rigidbody2D> dicBodies = new Dictionary<GameObject, Rigidbody2D>(ReferenceEqualityComparer.Instance);
		static readonly List<Item> liItems = new List<Item>();
		static readonly List<Contact> liEnter = new List<Contact>(), liStay = new List<Contact>(), liExit = new List<Contact>();
		static readonly List<(Item, Item)> liSolid = new List<(Item, Item)>();
		static int nStep;

		// Every enabled collider on an active object that the segment crosses, nearest first (triggers too; one holding the origin at 0).
		public static RaycastHit2D[] RaycastAll(Vector2 _origin, Vector2 _direction, float _distance)
		{
			float len = _direction.magnitude;
			if (len < 1e-6f) return new RaycastHit2D[0];
			float dx = _direction.x / len, dy = _direction.y / len, max = Math.Max(_distance, 0f);
			List<RaycastHit2D> liHits = new List<RaycastHit2D>();
			foreach (Collider2D c in Engine.Live<Collider2D>())
			{
				if (!c.InWorld) continue;
				float t = c.GetShape().Raycast(_origin.x, _origin.y, dx, dy, max);
				if (t >= 0f) liHits.Add(new RaycastHit2D(c, t, new Vector2(_origin.x + dx * t, _origin.y + dy * t)));
			}
			liHits.Sort((_a, _b) => _a.distance.CompareTo(_b.distance));
			return liHits.ToArray();
		}

		// The fixed step: move the bodies, then compare this step's overlapping pairs with the last step's and send the messages.
		internal static void Simulate(float _dt)
		{
			dicBodies.Clear();
			foreach (Rigidbody2D b in Engine.Live<Rigidbody2D>())
			{
				if (!dicBodies.ContainsKey(b.gameObject)) dicBodies.Add(b.gameObject, b);
				if (b.gameObject.activeInHierarchy) b.Step(_dt);
			}

			liItems.Clear();
			foreach (Collider2D c in Engine.Live<Collider2D>())
				if (c.InWorld) liItems.Add(new Item { col = c, shape = c.GetShape(), body = BodyOf(c) });
			liItems.Sort((_a, _b) => _a.shape.minX.CompareTo(_b.shape.minX));

			nStep++;
			int nKept = 0;
			liEnter.Clear(); liStay.Clear(); liExit.Clear(); liSolid.Clear();
			for (int i = 0; i < liItems.Count; i++)
			{
				Item a = liItems[i];
				for (int j = i + 1; j < liItems.Count && liItems[j].shape.minX <= a.shape.maxX; j++)
				{
					Item b = liItems[j];
					if (ReferenceEquals(a.col.gameObject, b.col.gameObject)) continue;
					if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
					if (!Shape2D.Overlap(a.shape, b.shape)) continue;
					bool bTrigger = a.col.isTrigger || b.col.isTrigger;
					if (!bTrigger && (Moves(a.body) || Moves(b.body))) liSolid.Add((a, b));
					Contact k;
					if (dicContacts.TryGetValue((a.col, b.col), out k) && k.bTrigger == bTrigger)
					{
						k.nStep = nStep;
						nKept++;
						if (bTrigger) liStay.Add(k);
						continue;
					}
					if (k != null)
					{
						liExit.Add(k);
						dicContacts.Remove((a.col, b.col));
					}
					k = new Contact { a = a.col, b = b.col, bodyA = a.body, bodyB = b.body, bTrigger = bTrigger, nStep = nStep };
					dicContacts.Add((a.col, b.col), k);
					liEnter.Add(k);
				}
			}
			if (dicContacts.Count > liEnter.Count + nKept)
			{
				List<(Collider2D, Collider2D)> liGone = new List<(Collider2D, Collider2D)>();
				foreach (KeyValuePair<(Collider2D, Collider2D), Contact> kv in dicContacts)
					if (kv.Value.nStep != nStep) { liGone.Add(kv.Key); liExit.Add(kv.Value); }
				foreach ((Collider2D, Collider2D) p in liGone) dicContacts.Remove(p);
			}

			foreach ((Item a, Item b) in liSolid)
				Separate(a, b);

			foreach (Contact k in liExit)
			{
				if (!k.bTrigger) continue;
				Notify(k.a, k.bodyA, "OnTriggerExit2D", k.b);
				Notify(k.b, k.bodyB, "OnTriggerExit2D", k.a);
			}
			foreach (Contact k in liEnter)
			{
				if (k.bTrigger)
				{
					Notify(k.a, k.bodyA, "OnTriggerEnter2D", k.b);
					Notify(k.b, k.bodyB, "OnTriggerEnter2D", k.a);
				}
				else
				{
					Notify(k.a, k.bodyA, "OnCollisionEnter2D", new Collision2D(k.b, Owner(k.b, k.bodyB)));
					Notify(k.b, k.bodyB, "OnCollisionEnter2D", new Collision2D(k.a, Owner(k.a, k.bodyA)));
				}
			}
			foreach (Contact k in liStay)
			{
				Notify(k.a, k.bodyA, "OnTriggerStay2D", k.b);
				Notify(k.b, k.bodyB, "OnTriggerStay2D", k.a);
			}
		}

		// The body a collider moves with: on its object or the nearest parent.
		static Rigidbody2D BodyOf(Collider2D _col)
		{
			Rigidbody2D b;
			for (Transform t = _col.transform; !ReferenceEquals(t, null); t = t.parent)
				if (dicBodies.TryGetValue(t.gameObject, out b)) return b;
			return null;
		}

		static bool Moves(Rigidbody2D _body) => _body != null && _body.bodyType == RigidbodyType2D.Dynamic;

		// The collision response: the dynamic body (both, half each) moved out of the other collider along the shortest way.
		static void Separate(Item _a, Item _b)
		{
			float x, y;
			if (!Shape2D.Separation(_a.col.GetShape(), _b.col.GetShape(), out x, out y)) return;
			float fA = !Moves(_a.body) ? 0f : Moves(_b.body) ? 0.5f : 1f;
			Push(_a.body, x * fA, y * fA);
			Push(_b.body, x * (fA - 1f), y * (fA - 1f));
		}

		static void Push(Rigidbody2D _body, float _x, float _y)
		{
			if (_x == 0f && _y == 0f) return;
			Vector3 p = _body.transform.position;
			_body.transform.position = new Vector3(p.x + _x, p.y + _y, p.z);
		}

		static GameObject Owner(Collider2D _col, Rigidbody2D _body) => _body != null ? _body.gameObject : _col.gameObject;

		// To the collider's object and, when it differs, its body's object; only while the collider lives on an active object.
		static void Notify(Collider2D _col, Rigidbody2D _body, string _method, object _arg)
		{
			if (_col == null || !_col.gameObject.activeInHierarchy) return;
			_col.gameObject.Send(_method, _arg);
			if (_body != null && !ReferenceEquals(_body.gameObject, _col.gameObject) && _body.gameObject.activeInHierarchy)
				_body.gameObject.Send(_method, _arg);
		}
	}
}
