/*
 * Moves the RectTransform's anchored position from Start to End as the tween progresses.
 */
using UnityEngine;

public class UIPositionAction : UIActionBase
{
	public Vector3 Start = Vector3.zero;
	public Vector3 End = Vector3.zero;

	protected override void Apply(float _t)
	{
		GetComponent<RectTransform>().anchoredPosition3D = Vector3.Lerp(Start, End, _t);
	}
}
