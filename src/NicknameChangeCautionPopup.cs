/*
 * Shows the three-state nickname result for renaming, with the title text and layout chosen from
 * nState. Confirming a usable name closes the change popup and runs procOK. Unlike the creation
 * caution there is no tutorial override, so procOK stays whatever the caller set.
 */
using UnityEngine;
using UnityEngine.UI;

public class NicknameChangeCautionPopup : Popup {

	public static NicknameChangeCautionPopup instance = null;

	public Text txtTitle;
	public Text txtBody;
	public Button btnOK;
	public Button btnRe;
	
	public System.Action procOK;
	
	public int nState = 0; // 0:사용가능하지 않음, 1:사용가능, 2:중복
	public string strNick = string.Empty;

	void Awake () {
		instance = this;
	}

	public override void Show ()
	{
		switch( nState )
		{
		    case 0:
			{
				// States 0 and 2 share a centred single-OK layout and differ only in the title
				// text.
				this.txtTitle.text = LocalizedDiscription.GetDiscript("disc_NickCaution");
				this.txtTitle.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 20.0f );
				this.txtBody.gameObject.SetActive ( false );
				this.btnOK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, -74.0f );
				this.btnRe.gameObject.SetActive ( false );

			} break;
		    
			case 1:
			{
				// The usable state shows the nickname under a raised title, with re-enter and OK
				// 115 units either side of centre.
				this.txtTitle.text = LocalizedDiscription.GetDiscript("disc_NickChangeCaution");
				this.txtTitle.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 82.0f );
				this.txtBody.gameObject.SetActive ( true );
				this.txtBody.text = this.strNick;
				this.btnOK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2( 115.0f, -74.0f );
				this.btnRe.gameObject.SetActive ( true );
				this.btnRe.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2( -115.0f, -74.0f );

			} break;

			case 2:
			{
				this.txtTitle.text = LocalizedDiscription.GetDiscript("disc_DuplicateNickCaution");
				this.txtTitle.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 20.0f );
				this.txtBody.gameObject.SetActive ( false );
				this.btnOK.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, -74.0f );
				this.btnRe.gameObject.SetActive ( false );

			} break;
		}
		base.Show ();
	}

	public void OnBtnOk ()
	{
		if ( this.nState == 1 ) {
			 // 사용가능 상태에서 확인을 누르면 닉네임 생성 화면도 지운다
			NicknameChangePopup.instance.Close();
		}
		// For states 0 and 2 this only closes the popup, and procOK is skipped.
		NicknameChangeCautionPopup.instance.Close();

		if ( this.nState == 1 ) { // 사용가능 상태에서 확인을 누른 경우만 처리
			if ( this.procOK != null )
				this.procOK();
		}
	}
}
