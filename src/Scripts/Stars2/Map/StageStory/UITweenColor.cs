using UnityEngine;
using UnityEngine.UI;

public class UITweenColor : UITweenBase
{
	public Color startColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color endColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

	protected override void Apply(float _t)
	{
		Color col = Color.Lerp(startColor, endColor, _t);
		Graphic graphic = GetComponent<Graphic>();
		if (graphic != null)
		{
			graphic.color = col;
			return;
		}
		SpriteRenderer spr = GetComponent<SpriteRenderer>();
		if (spr != null)
		{
			spr.color = col;
		}
	}
}
