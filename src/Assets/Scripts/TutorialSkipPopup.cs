/*
 * Asks whether to skip the tutorial. It sets AppData.bTutorialSkip from the answer and then runs
 * actSkip or actGo. nState is 0 while the popup is open and 1 once answered.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSkipPopup : Popup
{
	static public TutorialSkipPopup instance = null;

	public int nState = 0;
	public System.Action actSkip;
	public System.Action actGo;

	void Awake()
	{
		instance = this;
	}

	public override void Show()
	{
		nState = 0;

		base.Show();
	}

	public void OnBtnOK()
	{
		nState = 1;
		// The flag is set before the callback runs, so the callback sees the new value.
		AppData.bTutorialSkip = true;

		if( actSkip != null )
		{
			actSkip.Invoke();
		}

		Close();
	}

	public void OnBtnCancel()
	{
		nState = 1;
		AppData.bTutorialSkip = false;

		if( actGo != null )
		{
			actGo.Invoke();
		}

		Close();
	}
}
