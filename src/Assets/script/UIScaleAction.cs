/*
 * Scales the object from Start to End as the tween progresses.
 */
using UnityEngine;

public class UIScaleAction : UIActionBase
{
	public Vector3 Start = Vector3.one;
	public Vector3 End = Vector3.one;

	protected override void Apply(float _t)
	{
		transform.localScale = Vector3.Lerp(Start, End, _t);
	}
}
