/*
 * Tweens a Graphic's or SpriteRenderer's colour from startColor to endColor, fading out by
 * default.
 */
using UnityEngine;

public class UITweenColor : UITweenBase
{
	public Color startColor = Color.white;
	public Color endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

	protected override void Apply(float _t)
	{
		UIColorAction.SetColor(this, Color.Lerp(startColor, endColor, _t));
	}
}
