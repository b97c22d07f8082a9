/*
 * Its only action, the OK button, quits the application instead of closing the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class InternetCautionPopup : Popup {

	public static InternetCautionPopup instance = null;

	void Awake () {
		instance = this;
	}

	public void OnBtnOK () {
		Application.Quit();
	}
}
