/*
 * Tweens the local z rotation from startAngle to endAngle in degrees, a full turn by default.
 */
using UnityEngine;

// z 회전 (도)
public class UITweenRotate : UITweenBase
{
	public float startAngle = 0.0f;
	public float endAngle = 360.0f;

	protected override void Apply(float _t)
	{
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(startAngle, endAngle, _t));
	}
}
