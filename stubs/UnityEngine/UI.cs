// Stand-in for the Unity engine (UnityEngine.UI): plain, headless; UI components hold their state, nothing is drawn or laid out.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8,
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
	}

	public abstract class MaskableGraphic : Graphic
	{
		Material mat;

		// A blank default material of its own until one is given.
		public Material material
		{
			get => mat ?? (mat = new Material());
			set => mat = value;
		}
	}

	public class Image : MaskableGraphic
	{
		Sprite sprOverride;
		float fFill = 1f;

		public Sprite sprite { get; set; }

		// Reads back the sprite shown: the override, else the sprite.
		public Sprite overrideSprite
		{
			get => sprOverride != null ? sprOverride : sprite;
			set => sprOverride = value;
		}

		public float fillAmount
		{
			get => fFill;
			set => fFill = Mathf.Clamp01(value);
		}
	}

	public class RawImage : MaskableGraphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
	}

	public class Selectable : UIBehaviour
	{
		Image imgTarget;

		public bool interactable { get; set; } = true;

		// The target graphic: the one given, else the Image on the same object.
		public Image image
		{
			get => imgTarget != null ? imgTarget : GetComponent<Image>();
			set => imgTarget = value;
		}
	}

	public class Button : Selectable
	{
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public class ButtonClickedEvent : UnityEvent
		{
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		[SerializeField] RectTransform viewportRect;

		public RectTransform viewport => viewportRect;
		public bool horizontal { get; set; } = true;
	}
}
