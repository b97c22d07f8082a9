/*
 * Colours a UI Graphic, or else a SpriteRenderer, with Start lerped to End by t (clear white to
 * white by default); UITweenColor also uses SetColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIColorAction : UIActionBase
{
	public Color Start = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	public Color End = Color.white;

	protected override void Apply(float _t)
	{
		SetColor(this, Color.Lerp(Start, End, _t));
	}

	// UI 그래픽 또는 스프라이트의 색
	public static void SetColor(Component _target, Color _col)
	{
		Graphic graphic = _target.GetComponent<Graphic>();
		if (graphic != null)
		{
			graphic.color = _col;
			return;
		}
		SpriteRenderer spr = _target.GetComponent<SpriteRenderer>();
		if (spr != null)
		{
			spr.color = _col;
		}
	}
}
