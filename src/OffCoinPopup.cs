/*
 * Shows offline coin earnings against the current cap. On close it credits nGetCoin, zeroes the
 * offline counter and stamps the current time. It then saves and, when logged in, syncs currency.
 * nOverCoin is shown but not credited; the upgrade popup can move part of it into nGetCoin after
 * raising the cap.
 */
using UnityEngine;
using UnityEngine.UI;

public class OffCoinPopup : Popup {

	public static OffCoinPopup instance = null;

	public Text txtCoin;
	public Text txtMax;
	public Text txtCaution;
	
	public int nState = 0; // 0:진입 전, 1:진입 후
	public int nGetCoin = 0;
	public int nOverCoin = 0;

	void Awake () {
		instance = this;
		this.nState = 0;
	}

	public void ShowCoin ( int _coin, int _over ) {
		this.nState = 1;
		this.nGetCoin = _coin;
		this.nOverCoin = _over;

		Reflesh();
		Show ();
	}

	public void Reflesh ()
	{
		// Shows the combined total; for example nGetCoin 20000 and nOverCoin 4000 display 24000.
		txtCoin.text = string.Format( "{0}", nGetCoin + nOverCoin );
		txtMax.text = string.Format( "/ {0}", AppData.nMaxOffGoldCount );

		string cautionText = string.Format( LocalizedDiscription.GetDiscript("disc_OffGold_Caution"), AppData.nMaxOffGoldCount.GetDecrypted() );
		txtCaution.text = cautionText;
	}

	public override void Close ()
	{
		this.nState = 2;

		AppData.nCoin += nGetCoin;
		AppData.nCurrOffGoldCount = 0;
		AppData.SaveLastedTime(GameTime.Now);
		AppData.Save();

		if ( AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE ) {
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Update_To_Server_UserCurrency();
		}

		base.Close ();
	}
	
	public void OnOffUpgrade ()
	{
		OffCoinUpgradePopup.instance.ShowMsg(nOverCoin);
	}
}
