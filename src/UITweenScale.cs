/*
 * Tweens local scale between two vectors; both default to one, so nothing moves.
 */
using UnityEngine;

public class UITweenScale : UITweenBase
{
	public Vector3 startScale = Vector3.one;
	public Vector3 endScale = Vector3.one;

	protected override void Apply(float _t)
	{
		transform.localScale = Vector3.Lerp(startScale, endScale, _t);
	}
}
