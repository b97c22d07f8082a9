/*
 * nState moves from 0 to 1 to 2 as the event notice is created, shown and closed, and closing
 * saves AppData. Both buttons close the notice, one after recording DontView_Day and the other
 * after opening a web page.
 */
using UnityEngine;

public class OpenEventPopup : Popup {

	public static OpenEventPopup instance = null;

	public int nState = 0; // 0:진입 전, 1:진입 후

	void Awake () {
		instance = this;
		this.nState = 0;
	}

	public override void Show ()
	{
		base.Show ();
		
		this.nState = 1;
	}
	
	public override void Close ()
	{
		this.nState = 2;
		AppData.Save();
		
		base.Close();
	}

	public void OnBtnDontViewDay ()
	{
		AppData.DontView_Day = GameTime.Now;
		
		this.Close();
	}

	public void OnBtnGoCafe ()
	{
		Application.OpenURL( "https://community.example/cafe/23" );
		
		this.Close();
	}
}
