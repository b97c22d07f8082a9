/*
 * Each frame, takes the first touch that began in that frame. If it lands on the left half of the
 * canvas, shows the Move pad and selects it in the EventSystem. When AppData.bMoveVPad is set, it
 * also moves the pad under the finger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MoveUICtrl : MonoBehaviour
{
	public GameObject Move;

	Touch tempTouch;
	bool bTouchOn;

	RectTransform rcCanvas;
	Vector2 vTouchPos = Vector2.zero;
	EventSystem event_sys;

	void Start()
	{
		rcCanvas = gameObject.GetComponent<RectTransform>();
		event_sys = GameObject.Find("EventSystem").GetComponent<EventSystem>();

		StartCoroutine(Check());
	}

	IEnumerator Check()
	{
		while (true)
		{
			// 이동
			bTouchOn = false;

			if (0 < Input.touchCount)
			{
				for (int a = 0; a < Input.touchCount; a++)
				{
					tempTouch = Input.GetTouch(a);
					if (TouchPhase.Began == tempTouch.phase)
					{
						vTouchPos = tempTouch.position;
						bTouchOn = true;
						break;
					}
				}
			}

			if (bTouchOn)
			{
				Vector2 screenPos = Camera.main.ScreenToViewportPoint(vTouchPos);
				// Maps viewport 0 to 1 onto canvas units centred on the middle: on a canvas 1920
				// wide, viewport x 0.25 gives 480 − 960 = −480.
				Vector2 propoCanvas = new Vector2(screenPos.x * rcCanvas.sizeDelta.x - (rcCanvas.sizeDelta.x * 0.5f),
												  screenPos.y * rcCanvas.sizeDelta.y - (rcCanvas.sizeDelta.y * 0.5f));

				// A negative x means left of centre.
				if (0f > propoCanvas.x)
				{
					Move.SetActive(true);
					if ((bool)AppData.bMoveVPad)
					{
						Move.GetComponent<RectTransform>().anchoredPosition = propoCanvas;
					}
					PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
					pointerEventData.position = vTouchPos;
					EventSystem.current.SetSelectedGameObject(Move, pointerEventData);
				}
			}

			yield return null;
		}
	}
}
