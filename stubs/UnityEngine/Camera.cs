// Stand-in for the Unity engine (UnityEngine): plain, headless; an orthographic camera whose world, screen and viewport points map one to one.
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float aspect => 16f / 9f;

		// The first live, enabled camera on an active object tagged "MainCamera".
		public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

		public Vector3 WorldToScreenPoint(Vector3 _position) => _position;
		public Vector3 ScreenToViewportPoint(Vector3 _position) => _position;
	}

	public sealed class Canvas : Behaviour
	{
	}

	public sealed class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform _rect, Vector2 _screenPoint, Camera _cam, out Vector2 _localPoint)
		{
			_localPoint = _screenPoint;
			return true;
		}
	}
}
