/*
 * Turns the object about its local z axis from Start to End degrees.
 */
using UnityEngine;

// z 회전 (도)
public class UIRotateAction : UIActionBase
{
	public float Start = 0.0f;
	public float End = 0.0f;

	protected override void Apply(float _t)
	{
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(Start, End, _t));
	}
}
