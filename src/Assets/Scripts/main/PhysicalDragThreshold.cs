/*
 * Sets the EventSystem drag threshold from a physical distance: pixels = cm × dpi / 2.54, so 0.5
 * cm at 320 dpi gives (int)62.99 = 62 pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PhysicalDragThreshold : MonoBehaviour
{
	private const float inchToCm = 2.54f;

	[SerializeField]
	private EventSystem eventSystem;
	[SerializeField]
	private float dragThresholdCM = 0.5f;

	private void Start()
	{
		if(this.eventSystem == null)
		{
			this.eventSystem = base.GetComponent<EventSystem>();
		}

		this.SetDragThreshold();
	}

	private void SetDragThreshold()
	{
		if(this.eventSystem != null)
		{
			this.eventSystem.pixelDragThreshold = (int)(this.dragThresholdCM * Screen.dpi / inchToCm);
		}
	}
}
