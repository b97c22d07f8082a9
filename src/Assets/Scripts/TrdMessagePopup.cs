/*
 * General two-button message box. ShowMsg stores the text and the OK and cancel callbacks, lays
 * out the buttons and shows the popup. Each button runs its callback and then closes. The close
 * button behaves like cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TrdMessagePopup : Popup
{
	static public TrdMessagePopup instance = null;

	public Button		Ok;
	public Button		Cancel;
	public Text			txtBody;

	// 확인, 취소 삭제시 유무
	public bool			bDelCancel;

	private Action procOk;
	private Action procCancel;
	private string strText = string.Empty;


	void Awake()
	{
		instance = this;
	}

	public void ShowMsg(string _text, Action _ok = null, Action _cancel = null, bool _delcancel = false)
	{
		strText = _text;
		procOk = _ok;
		procCancel = _cancel; 
		txtBody.text = strText;

		bDelCancel = _delcancel;

		// With _delcancel, only OK is shown, centred at x 0. Otherwise OK sits at x 100 and Cancel
		// at x -100.
		if (bDelCancel)
		{
			Ok.gameObject.SetActive(true);
			Cancel.gameObject.SetActive(false);
			Ok.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -97);
		}
		else
		{
			Ok.gameObject.SetActive(true);
			Cancel.gameObject.SetActive(true);
			Ok.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(100, -97);
			Cancel.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-100, -97);
		}

		Show();
	}

	public void OnBtnOk()
	{
		// Callbacks run before Close and stay stored until the next ShowMsg replaces them.
		if( procOk != null )
		{
			procOk.Invoke();
		}

		Close();
	}

	public void OnBtnCancel()
	{
		if( procCancel != null )
		{
			procCancel.Invoke();
		}

		Close();
	}

	/// <summary>
	/// Closing the box counts as cancelling.
	/// </summary>
	public void OnBtnClose()
	{
		if( procCancel != null )
		{
			procCancel.Invoke();
		}

		Close();
	}
}
