// Stand-in for the Unity engine (UnityEngine): plain 2D physics, headless; working colliders (circle, box, polygon taken by its bounds) with world shapes for Physics2D's overlap, separation and ray tests, plus the 3D Collider/Collision types the game only names.
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		// World axis-aligned box around the shape (z from the transform, no depth).
		public Bounds bounds
		{
			get
			{
				Shape2D s = GetShape();
				return new Bounds(new Vector3((s.minX + s.maxX) * 0.5f, (s.minY + s.maxY) * 0.5f, transform.position.z),
					new Vector3(s.maxX - s.minX, s.maxY - s.minY, 0f));
			}
		}

		public bool OverlapPoint(Vector2 _point) => InWorld && GetShape().Contains(_point.x, _point.y);

		public bool IsTouching(Collider2D _other)
		{
			if (_other == null || ReferenceEquals(_other, this) || !InWorld || !_other.InWorld) return false;
			return Shape2D.Overlap(GetShape(), _other.GetShape());
		}

		// Enabled, on an active, live object: the physics world holds it.
		internal bool InWorld => this != null && enabled && gameObject.activeInHierarchy;

		// Local shape before offset and scale: centre and half size; true for a circle (radius in _half.x).
		internal virtual bool LocalShape(out Vector2 _center, out Vector2 _half)
		{
			_center = Vector2.zero;
			_half = new Vector2(0.5f, 0.5f);
			return false;
		}

		internal Shape2D GetShape()
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			float sx = scale.x, sy = scale.y;
			Quaternion q = t.rotation;
			Vector3 ax = q * new Vector3(1f, 0f, 0f), ay = q * new Vector3(0f, 1f, 0f);
			Vector3 pos = t.position;

			Vector2 c, h;
			bool bCircle = LocalShape(out c, out h);
			float lx = (offset.x + c.x) * sx, ly = (offset.y + c.y) * sy;

			Shape2D s = new Shape2D();
			s.bCircle = bCircle;
			s.cx = pos.x + ax.x * lx + ay.x * ly;
			s.cy = pos.y + ax.y * lx + ay.y * ly;
			if (bCircle)
			{
				s.r = Math.Abs(h.x) * Math.Max(Math.Abs(sx), Math.Abs(sy));
				s.minX = s.cx - s.r; s.maxX = s.cx + s.r;
				s.minY = s.cy - s.r; s.maxY = s.cy + s.r;
				return s;
			}
			float la = (float)Math.Sqrt(ax.x * ax.x + ax.y * ax.y), lb = (float)Math.Sqrt(ay.x * ay.x + ay.y * ay.y);
			if (la > 1e-6f) { s.ux = ax.x / la; s.uy = ax.y / la; } else { s.ux = 1f; s.uy = 0f; }
			if (lb > 1e-6f) { s.vx = ay.x / lb; s.vy = ay.y / lb; } else { s.vx = -s.uy; s.vy = s.ux; }
			s.hx = Math.Abs(h.x * sx);
			s.hy = Math.Abs(h.y * sy);
			float ex = Math.Abs(s.ux) * s.hx + Math.Abs(s.vx) * s.hy, ey = Math.Abs(s.uy) * s.hx + Math.Abs(s.vy) * s.hy;
			s.minX = s.cx - ex; s.maxX = s.cx + ex;
			s.minY = s.cy - ey; s.maxY = s.cy + ey;
			return s;
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		internal override bool LocalShape(out Vector2 _center, out Vector2 _half)
		{
			_center = Vector2.zero;
			_half = new Vector2(Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f);
			return false;
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override bool LocalShape(out Vector2 _center, out Vector2 _half)
		{
			_center = Vector2.zero;
			_half = new Vector2(radius, radius);
			return true;
		}
	}

	// Taken by the box around its points (a 1x1 box when it has none).
	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; }

		internal override bool LocalShape(out Vector2 _center, out Vector2 _half)
		{
			if (points == null || points.Length == 0) return base.LocalShape(out _center, out _half);
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			foreach (Vector2 p in points)
			{
				x0 = Math.Min(x0, p.x); x1 = Math.Max(x1, p.x);
				y0 = Math.Min(y0, p.y); y1 = Math.Max(y1, p.y);
			}
			_center = new Vector2((x0 + x1) * 0.5f, (y0 + y1) * 0.5f);
			_half = new Vector2((x1 - x0) * 0.5f, (y1 - y0) * 0.5f);
			return false;
		}
	}

	// A collider's shape in world space: a circle, or a box with unit axes u, v and half sizes hx, hy; with its bounding box.
	internal struct Shape2D
	{
		public bool bCircle;
		public float cx, cy, r, hx, hy, ux, uy, vx, vy;
		public float minX, minY, maxX, maxY;

		public bool Contains(float _x, float _y)
		{
			float dx = _x - cx, dy = _y - cy;
			if (bCircle) return dx * dx + dy * dy <= r * r;
			return Math.Abs(dx * ux + dy * uy) <= hx && Math.Abs(dx * vx + dy * vy) <= hy;
		}

		public static bool Overlap(Shape2D _a, Shape2D _b)
		{
			if (_a.minX > _b.maxX || _b.minX > _a.maxX || _a.minY > _b.maxY || _b.minY > _a.maxY) return false;
			if (_a.bCircle && _b.bCircle)
			{
				float dx = _b.cx - _a.cx, dy = _b.cy - _a.cy, rr = _a.r + _b.r;
				return dx * dx + dy * dy <= rr * rr;
			}
			if (_a.bCircle) return BoxCircle(_b, _a);
			if (_b.bCircle) return BoxCircle(_a, _b);
			return !(Separated(_a, _b, _a.ux, _a.uy) || Separated(_a, _b, _a.vx, _a.vy)
				|| Separated(_a, _b, _b.ux, _b.uy) || Separated(_a, _b, _b.vx, _b.vy));
		}

		// The shortest move that takes _a out of _b (false when they don't overlap): two circles along their centres (along x
		// from the same centre), a circle and a box from the box's nearest side, two boxes along the axis they overlap least on.
		public static bool Separation(Shape2D _a, Shape2D _b, out float _x, out float _y)
		{
			_x = _y = 0f;
			if (!Overlap(_a, _b)) return false;
			if (_a.bCircle && _b.bCircle)
			{
				float dx = _a.cx - _b.cx, dy = _a.cy - _b.cy, len = (float)Math.Sqrt(dx * dx + dy * dy);
				if (len < 1e-6f) { dx = 1f; dy = 0f; len = 1f; }
				float k = (_a.r + _b.r - len) / len;
				_x = dx * k; _y = dy * k;
			}
			else if (_a.bCircle) CircleOut(_b, _a, out _x, out _y);
			else if (_b.bCircle)
			{
				CircleOut(_a, _b, out _x, out _y);
				_x = -_x; _y = -_y;
			}
			else
			{
				float best = float.MaxValue;
				foreach ((float ax, float ay) in new[] { (_a.ux, _a.uy), (_a.vx, _a.vy), (_b.ux, _b.uy), (_b.vx, _b.vy) })
				{
					float d = (_a.cx - _b.cx) * ax + (_a.cy - _b.cy) * ay;
					float o = _a.hx * Math.Abs(_a.ux * ax + _a.uy * ay) + _a.hy * Math.Abs(_a.vx * ax + _a.vy * ay)
						+ _b.hx * Math.Abs(_b.ux * ax + _b.uy * ay) + _b.hy * Math.Abs(_b.vx * ax + _b.vy * ay) - Math.Abs(d);
					if (o >= best) continue;
					best = o;
					if (d < 0f) o = -o;
					_x = ax * o; _y = ay * o;
				}
			}
			return true;
		}

		// The move that takes the circle out of the box.
		static void CircleOut(Shape2D _box, Shape2D _circle, out float _x, out float _y)
		{
			float dx = _circle.cx - _box.cx, dy = _circle.cy - _box.cy;
			float lx = dx * _box.ux + dy * _box.uy, ly = dx * _box.vx + dy * _box.vy;
			float qx = lx - Math.Clamp(lx, -_box.hx, _box.hx), qy = ly - Math.Clamp(ly, -_box.hy, _box.hy);
			float len = (float)Math.Sqrt(qx * qx + qy * qy), mx = 0f, my = 0f;
			if (len > 1e-6f) { mx = qx * (_circle.r - len) / len; my = qy * (_circle.r - len) / len; }
			else if (_box.hx - Math.Abs(lx) < _box.hy - Math.Abs(ly)) mx = (lx >= 0f ? 1 : -1) * (_box.hx - Math.Abs(lx) + _circle.r);
			else my = (ly >= 0f ? 1 : -1) * (_box.hy - Math.Abs(ly) + _circle.r);
			_x = mx * _box.ux + my * _box.vx;
			_y = mx * _box.uy + my * _box.vy;
		}

		static bool BoxCircle(Shape2D _box, Shape2D _circle)
		{
			float dx = _circle.cx - _box.cx, dy = _circle.cy - _box.cy;
			float lx = dx * _box.ux + dy * _box.uy, ly = dx * _box.vx + dy * _box.vy;
			float qx = lx - Math.Clamp(lx, -_box.hx, _box.hx), qy = ly - Math.Clamp(ly, -_box.hy, _box.hy);
			return qx * qx + qy * qy <= _circle.r * _circle.r;
		}

		static bool Separated(Shape2D _a, Shape2D _b, float _x, float _y)
		{
			float d = Math.Abs((_b.cx - _a.cx) * _x + (_b.cy - _a.cy) * _y);
			float ra = _a.hx * Math.Abs(_a.ux * _x + _a.uy * _y) + _a.hy * Math.Abs(_a.vx * _x + _a.vy * _y);
			float rb = _b.hx * Math.Abs(_b.ux * _x + _b.uy * _y) + _b.hy * Math.Abs(_b.vx * _x + _b.vy * _y);
			return d > ra + rb;
		}

		// Distance along a unit direction from the origin to where the ray enters the shape (0 when it starts inside), or -1.
		public float Raycast(float _ox, float _oy, float _dx, float _dy, float _max)
		{
			float mx = _ox - cx, my = _oy - cy;
			if (bCircle)
			{
				float b = mx * _dx + my * _dy, c = mx * mx + my * my - r * r;
				if (c <= 0f) return 0f;
				if (b > 0f) return -1f;
				float disc = b * b - c;
				if (disc < 0f) return -1f;
				float t = -b - (float)Math.Sqrt(disc);
				return t <= _max ? Math.Max(t, 0f) : -1f;
			}
			float t0 = 0f, t1 = _max;
			return Slab(mx * ux + my * uy, _dx * ux + _dy * uy, hx, ref t0, ref t1)
				&& Slab(mx * vx + my * vy, _dx * vx + _dy * vy, hy, ref t0, ref t1) ? t0 : -1f;
		}

		static bool Slab(float _p, float _d, float _h, ref float _t0, ref float _t1)
		{
			if (Math.Abs(_d) < 1e-9f) return Math.Abs(_p) <= _h;
			float ta = (-_h - _p) / _d, tb = (_h - _p) / _d;
			if (ta > tb) { float tmp = ta; ta = tb; tb = tmp; }
			_t0 = Math.Max(_t0, ta);
			_t1 = Math.Min(_t1, tb);
			return _t0 <= _t1;
		}
	}

	// 3D types: only named by the game's OnCollisionEnter(Collision), never added, so never sent.
	public class Collider : Component
	{
	}

	public class Collision
	{
		public Collider collider { get; private set; }
	}

	// What OnCollisionEnter2D gets: the other collider and the other object (its body's, when it has one).
	public class Collision2D
	{
		internal Collision2D(Collider2D _collider, GameObject _gameObject)
		{
			collider = _collider;
			gameObject = _gameObject;
		}

		public Collider2D collider { get; private set; }
		public GameObject gameObject { get; private set; }
	}
}
