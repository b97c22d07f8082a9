using UnityEngine;

public class HiddenBox : MonoBehaviour 
{
	void Update () 
	{
		// Hides itself once hidden_5 reports 1; after deactivation Update no longer runs.
		if (AppData.CheckHWIGState("hidden_5") == 1)
		{
			this.gameObject.SetActive(false);
		}
	}
}
