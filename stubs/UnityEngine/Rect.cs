// Stand-in for the Unity engine (UnityEngine): working replacement; an axis-aligned 2D rectangle.
namespace UnityEngine
{
	public struct Rect
	{
		/// <summary>
		/// Private here, whereas Unity exposes x, y, width and height as public properties.
		/// </summary>
		float x, y, width, height;

		public Rect(Vector2 _position, Vector2 _size) { x = _position.x; y = _position.y; width = _size.x; height = _size.y; }

		public static Rect zero => new Rect(Vector2.zero, Vector2.zero);

		public Vector2 size => new Vector2(width, height);
		public float xMin => width < 0f ? x + width : x;
		public float xMax => width < 0f ? x : x + width;
		public float yMin => height < 0f ? y + height : y;
		public float yMax => height < 0f ? y : y + height;

		public bool Contains(Vector2 _p) => _p.x >= xMin && _p.x < xMax && _p.y >= yMin && _p.y < yMax;
		public bool Contains(Vector3 _p) => _p.x >= xMin && _p.x < xMax && _p.y >= yMin && _p.y < yMax;
	}
}
