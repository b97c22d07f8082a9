/*
 * Shows the parent SkillButton's nLevel in a child Text every frame, looked up once in Start.
 */
using UnityEngine;

public class SkillLevel : MonoBehaviour
{
	SkillButton btn;
	UnityEngine.UI.Text txtLev;

	void Start()
	{
		if (txtLev == null)
		{
			btn = transform.parent.gameObject.GetComponent<SkillButton>();
			txtLev = GetComponentInChildren<UnityEngine.UI.Text>();
		}
	}

	void Update()
	{
		txtLev.text = $"{btn.nLevel}";
	}
}
