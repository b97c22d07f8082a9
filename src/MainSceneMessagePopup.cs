/*
 * A generic message box. ShowMsg stores the text and callbacks, then lays out either a lone
 * centred OK or an OK and Cancel pair. Each button runs its callback and then closes. The close
 * button also runs the cancel callback, so dismissing the box counts as cancelling.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainSceneMessagePopup : Popup {

	public static MainSceneMessagePopup instance = null;

	public Button Ok;
	public Button Cancel;
	public Text txtBody;
	public bool bDelCancel;

	string strText = string.Empty;
	
	System.Action procOk;
	System.Action procCancel;
	
	void Awake () {
		instance = this;
	}
	
	public void ShowMsg ( string _text, System.Action _ok = null, System.Action _cancel = null, bool _delcancel = false ) {
		strText = _text;
		procOk = _ok;
		procCancel = _cancel;
		
		txtBody.text = strText;
		bDelCancel = _delcancel;
		
		// With OK alone it moves to the centre; both layouts keep the buttons at y -97.
		if ( bDelCancel ) {
			Ok.gameObject.SetActive( true );
			Cancel.gameObject.SetActive( false );
			
			Ok.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -97.0f);
		}
		else {
			Ok.gameObject.SetActive( true );
			Cancel.gameObject.SetActive( true );
			
			Ok.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(100.0f, -97.0f);
			Cancel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100.0f, -97.0f);
		}
		
		base.Show ();
	}

	public void OnBtnOk () {
		if ( procOk != null )
			procOk ();

		Close();
	}

	public void OnBtnCancel () {
		if ( procCancel != null )
			procCancel ();

		Close();
	}

	public void OnBtnClose () {
		if ( procCancel != null )
			procCancel ();
		
		Close();
	}
}
