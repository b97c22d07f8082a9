using UnityEngine;
using UnityEngine.UI;

public class UIColorAction : UIActionBase
{
	public Color Start = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	public Color End = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	protected override void Apply(float _t)
	{
		Color col = Color.Lerp(Start, End, _t);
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
