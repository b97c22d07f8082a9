/*
 * Checks a typed coupon code against CouponDB. A known code with state 0 is logged to the server
 * and passed to the present popup, while unknown or used codes only change the message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CouponPopup : MonoBehaviour
{

	public CouponPresentPopup present;

	public Text txtAsk;
	public InputField iptCoupon;

	public void Init()
	{
		present.Init();
		OnBtnClose();
	}

	public void Show()
	{
		txtAsk.text = "쿠폰번호를 정확히 입력해주세요.";
		gameObject.SetActive(true);
	}
 
	public void OnBtnOk()
	{
		string str = iptCoupon.text;
		// Text from the first line break onward is cut off before the lookup.
		if (str.IndexOf('\r') > -1) {
			str = str.Remove(str.IndexOf('\r'));
		}
		if (str.IndexOf('\n') > -1) {
			str = str.Remove(str.IndexOf('\n'));
		}
		int nResult = 0;
		if (CouponDB.Compare(str)) {
			nResult = 1;
		}

		if (1 == nResult) {
			if(CouponDB.GetState(str) == 0) {
				txtAsk.text = "쿠폰번호 입력 성공!";
				ServerlessManager.Instance.bUsingCautionPopup = false;
				ServerlessManager.Instance.Insert_In_Server_UseCouponLog(str);
				present.strCoupon = str;
				present.Show();
			}
			else {
				txtAsk.text = "사용한 쿠폰번호입니다.";
			}
		}
		else {
			txtAsk.text = "잘못된 쿠폰번호입니다.";
		}
	}

	public void OnBtnClose()
	{
		gameObject.SetActive(false);
	}
}
