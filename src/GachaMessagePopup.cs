/*
 * Shows a message with OK and Cancel plus an optional card button. ShowMsg stores the callbacks so
 * each button handler can run its own before closing. The card button appears only when nCard is
 * positive and procCard is set, and OK and Cancel then move further apart to make room for it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaMessagePopup : Popup {

	public static GachaMessagePopup instance = null;
	public Text txtBody;

	/// <summary>
	/// Set this and procCard before calling ShowMsg; only values above zero reveal the card button.
	/// </summary>
	public int nCard = 0;

	public Button OK;
	public Button Cancel;
	public Button btnCard;

	/// <summary>
	/// Public, unlike the OK and Cancel callbacks, so callers assign it directly; ShowMsg never
	/// clears it.
	/// </summary>
	public System.Action procCard;

	string strText = string.Empty;

	System.Action procOk;
	System.Action procCancel;

	void Awake () {
		instance = this;
	}
	
	public void ShowMsg ( string _text, System.Action _ok = null, System.Action _cancel = null ) {
		strText = _text;

		procOk = _ok;
		procCancel = _cancel;

		txtBody.text = strText;

		// 카드데이터가 유효하다면
		if (nCard > 0 && procCard != null) {
			this.btnCard.gameObject.SetActive(nCard > 0);
			// Three-button spacing puts OK and Cancel 191 units either side of centre, against 133
			// in the two-button layout below.
			this.OK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(191.0f, -97.0f);
			this.Cancel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-191.0f, -97.0f);
		}
		else {
			this.btnCard.gameObject.SetActive(false);
			this.OK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(133.0f, -97.0f);
			this.Cancel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-133.0f, -97.0f);
		}
		
		Show();
	}

	public void OnBtnOk () {
		if ( procOk != null )
			procOk();
		
		Close();
	}
	
	public void OnBtnCancel () {
		if ( procCancel != null )
			procCancel();

		Close();
	}

	public void OnBtnCard () {
		if ( procCard != null )
			procCard();
		
		Close();
	}
}
