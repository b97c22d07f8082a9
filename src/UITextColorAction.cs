/*
 * Sets the Text component's colour to Start lerped toward End by t.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextColorAction : UIActionBase
{
	public Color Start = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	public Color End = Color.white;

	protected override void Apply(float _t)
	{
		GetComponent<Text>().color = Color.Lerp(Start, End, _t);
	}
}
