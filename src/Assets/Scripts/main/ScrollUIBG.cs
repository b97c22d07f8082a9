/*
 * Scrolls the lines upward at 7.5 units per second. A line that reaches y 398 is moved to 100
 * below the line before it in the array, so the lines cycle.
 */
using UnityEngine;

public class ScrollUIBG : MonoBehaviour
{
	public GameObject[] Lines;

	float timer;

	void Start() {
		timer = 0f;
	}

	void Update() {
		int nCnt = Lines.Length;
		int nPrev = nCnt - 1;
		float fAxisPosY_Gap = 100f;

		// 가로줄
		for (int a = 0; a < Lines.Length; a++)
		{
			RectTransform rcLine = Lines[a].GetComponent<RectTransform>();
			// The previous index wraps around, so for a = 0 it is the last line.
			RectTransform rcPrevLine = Lines[(a + nPrev) % nCnt].GetComponent<RectTransform>();
			Vector2 vPos = new Vector2(0f, 7.5f * Time.deltaTime);
			rcLine.anchoredPosition += vPos;
			if (398f <= rcLine.anchoredPosition.y)
			{
				if (a % 2 == 0) rcLine.anchoredPosition = new Vector2(-62f, rcPrevLine.anchoredPosition.y - fAxisPosY_Gap);
				else rcLine.anchoredPosition = new Vector2(0f, rcPrevLine.anchoredPosition.y - fAxisPosY_Gap);
			}
		}

		timer += Time.deltaTime;
	}
}
