// Stand-in for the Unity engine (UnityEngine.EventSystems): plain, headless; the event system keeps its selection and settings, no input is routed.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public class BaseEventData
	{
		internal readonly EventSystem eventSystem;

		public BaseEventData(EventSystem _eventSystem) { eventSystem = _eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem _eventSystem) : base(_eventSystem) { }

		public Vector2 position { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem esCurrent;

		// The one that came alive last (null once it is gone).
		public static EventSystem current => esCurrent != null ? esCurrent : null;

		internal GameObject objSelected;

		public int pixelDragThreshold { get; set; } = 10;

		public void SetSelectedGameObject(GameObject _selected, BaseEventData _pointer) => objSelected = _selected;

		void OnEnable() => esCurrent = this;

		void OnDisable()
		{
			if (ReferenceEquals(esCurrent, this)) esCurrent = null;
		}
	}
}
