/*
 * Turns a redeemed coupon into up to four reward slots and delivers them as a local post. Show
 * compares strCoupon, which the caller sets first, against a fixed list of codes, but only while
 * the game clock is before a hard-coded cutoff. It fills the parallel nCodes/nCounts arrays and
 * draws one frame per filled slot. OnBtnOk packs the slots into a post body, saves the postbox,
 * marks the coupon used and syncs with the server when logged in, then OnBtnClose resets the
 * slots.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class CouponPresentPopup : MonoBehaviour
{

	/// <summary>
	/// Show indexes frames 0 to 3, so four are needed, and each needs children named Image and
	/// Text.
	/// </summary>
	public GameObject[] Frames;

	public string strCoupon = string.Empty;
	public ObscuredString strBody = string.Empty;
	/// <summary>
	/// Slot i grants nCounts[i] of item nCodes[i]. A -1 code marks an empty slot, which Show hides
	/// and the post leaves out.
	/// </summary>
	public ObscuredInt[] nCodes = new ObscuredInt[] { -1, -1, -1, -1 };
	public ObscuredInt[] nCounts = new ObscuredInt[] { 0, 0, 0, 0 };

	public void Init()
	{
		OnBtnClose();
	}

	public void Show()
	{
		SoundManager.Instance.Play("sfx_reward&achieve_01");

		System.DateTime dt_now = GameTime.Now;
		// After the cutoff no branch runs, so every slot stays -1, all frames hide and strBody
		// stays empty.
		if (new System.DateTime(2019, 6, 30) > dt_now){
			// The first matching code wins. Each branch fills slots from index 0 upward and leaves
			// the rest at -1.
			if (CouponDB.Compare("2844", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9019;
				nCounts[0] = 50;
			}
			else if (CouponDB.Compare("4318", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9019;
				nCounts[0] = 80;
				nCodes[1] = 9002;
				nCounts[1] = 10;
			}
			else if (CouponDB.Compare("1838", strCoupon)){
				// Example: this branch fills three slots, so frames 0 to 2 show 100, 15 and 30
				// while frame 3 hides.
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9019;
				nCounts[0] = 100;
				nCodes[1] = 9002;
				nCounts[1] = 15;
				nCodes[2] = 9003;
				nCounts[2] = 30;
			}
			else if (CouponDB.Compare("3226", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9001;
				nCounts[0] = 150000;
			}
			else if (CouponDB.Compare("9098", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9001;
				nCounts[0] = 150000;
				nCodes[1] = 9018;
				nCounts[1] = 5;
			}
			else if (CouponDB.Compare("1228", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9001;
				nCounts[0] = 150000;
				nCodes[1] = 9018;
				nCounts[1] = 5;
				nCodes[2] = 9017;
				nCounts[2] = 5;
			}
			else if (CouponDB.Compare("9018", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9019;
				nCounts[0] = 20;
				nCodes[1] = 9001;
				nCounts[1] = 50000;
			}
			else if (CouponDB.Compare("2084", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9019;
				nCounts[0] = 30;
				nCodes[1] = 9001;
				nCounts[1] = 100000;
			}
			else if (CouponDB.Compare("3128", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9019;
				nCounts[0] = 100;
				nCodes[1] = 9001;
				nCounts[1] = 150000;
			}
			else if (CouponDB.Compare("2297", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9023;
				nCounts[0] = 10;
				nCodes[1] = 9022;
				nCounts[1] = 10;
			}
			else if (CouponDB.Compare("8081", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9018;
				nCounts[0] = 5;
				nCodes[1] = 9017;
				nCounts[1] = 5;
			}
			else if (CouponDB.Compare("7760", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9018;
				nCounts[0] = 10;
				nCodes[1] = 9017;
				nCounts[1] = 10;
			}
			else if (CouponDB.Compare("8551", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9003;
				nCounts[0] = 30;
			}
			else if (CouponDB.Compare("8439", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9003;
				nCounts[0] = 50;
			}
			else if (CouponDB.Compare("9217", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9003;
				nCounts[0] = 100;
			}
			else if (CouponDB.Compare("4568", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9002;
				nCounts[0] = 10;
			}
			else if (CouponDB.Compare("5583", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9002;
				nCounts[0] = 30;
			}
			else if (CouponDB.Compare("2939", strCoupon)){
				strBody = LocalizedDiscription.GetDiscript("disc_CouponPresentTitle");
				nCodes[0] = 9002;
				nCounts[0] = 100;
			}
		}

		for (int i = 0; i < 4; i++) {
			if ((int)nCodes[i] == -1) {
				Frames[i].SetActive(false);
			}
			else {
				Frames[i].SetActive(true);
				Image img_icon = Frames[i].transform.Find("Image").gameObject.GetComponent<Image>();
				Text txt_count = Frames[i].transform.Find("Text").gameObject.GetComponent<Text>();
				img_icon.overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(nCodes[i].GetDecrypted().ToString());
				txt_count.text = nCounts[i].GetDecrypted().ToString();
			}
		}
		gameObject.SetActive(true);
	}

	public void OnBtnOk()
	{
		// Each filled slot adds code+count/, so slots (9019, 80) and (9002, 10) give
		// 9019+80/9002+10/.
		ObscuredString strPresentBody = string.Empty;
		for (int i = 0; i < 4; i++) {
			if ((int)nCodes[i] != -1) {
				strPresentBody = strPresentBody + string.Format("{0}+{1}/", nCodes[i].GetDecrypted(), nCounts[i].GetDecrypted());
			}
		}

		AppData.SendPost_LocalToLocal(strBody.GetDecrypted(), strPresentBody.GetDecrypted());
		GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();
		// State 1 makes CouponPopup report this code as used next time, since it only accepts
		// state 0.
		CouponDB.SetState(strCoupon, 1);
		// Only a login state above zero syncs the postbox with the server; otherwise the post
		// stays local.
		if ((int)AppData.eLoginState > 0) {
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted();
		}

		OnBtnClose();
	}

	public void OnBtnClose()
	{
		// Fresh arrays make the next Show start from empty slots. Otherwise slots filled by an
		// earlier coupon would carry into a coupon that sets fewer.
		strBody = string.Empty;
		nCodes = new ObscuredInt[] { -1, -1, -1, -1 };
		nCounts = new ObscuredInt[] { 0, 0, 0, 0 };
		gameObject.SetActive(false);
	}
}
