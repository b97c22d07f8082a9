using UnityEngine;
using UnityEngine.UI;

public class OffCoinUpgradePopup : Popup {

	public static OffCoinUpgradePopup instance = null;

	/// <summary>
	/// Every cap below 100000 must be a key here and in dicCost, or the lookups in ShowMsg throw.
	/// </summary>
	public System.Collections.Generic.Dictionary<int, int> dicNext = new System.Collections.Generic.Dictionary<int, int>
	{
		//기준치, 상승치
		{ 20000, 25000 },
		{ 25000, 30000 },
		{ 30000, 35000 },
		{ 35000, 40000 },
		{ 40000, 50000 },
		{ 50000, 60000 },
		{ 60000, 70000 },
		{ 70000, 80000 },
		{ 80000, 90000 },
		{ 90000, 100000 },
	};
	
	/// <summary>
	/// The cost in rubies to raise each cap. 100000 is the top and has no next step.
	/// </summary>
	public System.Collections.Generic.Dictionary<int, int> dicCost = new System.Collections.Generic.Dictionary<int, int>
	{
		//기준치, 소모치
		{ 20000, 15 },
		{ 25000, 15 },
		{ 30000, 15 },
		{ 35000, 15 },
		{ 40000, 25 },
		{ 50000, 25 },
		{ 60000, 25 },
		{ 70000, 25 },
		{ 80000, 25 },
		{ 90000, 25 },
		{ 100000, -1 }, //Max 값
	};
	
	public Text txtBody;
	public Text txtCost;
	
	private int nGet = 0; // 변화 직전 수급 코인
	
	void Awake () {
		instance = this;
	}

	/// <summary>
	/// _coin is the overflow from OffCoinPopup. It is cached for OnBtnOk.
	/// </summary>
	public void ShowMsg ( int _coin ) {
		if ( AppData.nMaxOffGoldCount < 100000 ) { 
			// 업그레이드 가능한 경우

			nGet = _coin; // 캐시 저장

			int cur = AppData.nMaxOffGoldCount; // 현재 값
			int next = dicNext[cur]; // 다음 값

			// 현재 값
			txtBody.text = string.Format( "{0} > {1}", cur, next );

			// 도토리 소모
			txtCost.text = string.Format( "{0}", dicCost[cur] );
		}
		else {
			// 업그레이드 불가능한 경우
			txtBody.text = "최대 수량입니다.";
			txtCost.text = string.Empty;
		}
		
		Show ();
	}
	
	public void OnBtnOk ()
	{
		// 조건에 따른 값 갱신 필요 = 캐시 플러스
		int cur = AppData.nMaxOffGoldCount;

		// At the top cap there is no next step, so the popup closes without charging.
		if ( !dicNext.ContainsKey(cur) ) {
			Close();
			return;
		}

		int next = dicNext[cur];
		int cost = dicCost[cur];

		// The balance is checked before anything changes, so a short balance charges nothing.
		int ruby_f = AppData.nRuby - cost;

		if ( ruby_f >= 0 ) {
			// 도토리 소모량이 충분한 경우에만

			int over = 0; 
			int get = nGet;

			AppData.nRuby -= cost;
			AppData.nMaxOffGoldCount = next;

			// This re-splits with the new cap. For example, with collected 20000, overflow 8000
			// and new cap 25000, over becomes 3000, get 5000, and collected 25000.
			if ( OffCoinPopup.instance.nGetCoin + nGet >= AppData.nMaxOffGoldCount ) {
				// 지급치가 최대치를 넘는 경우 넘친 코인 수를 오버치로 갱신
				over = OffCoinPopup.instance.nGetCoin + nGet - AppData.nMaxOffGoldCount;
				get = nGet - over;
			}

			OffCoinPopup.instance.nGetCoin += get;
			OffCoinPopup.instance.nOverCoin = over;

			AppData.Save();
			OffCoinPopup.instance.Reflesh();

			if ( AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE ) {
				ServerlessManager.Instance.bUsingCautionPopup = false;
				ServerlessManager.Instance.Update_To_Server_UserCurrency();
			}

			Close();
		}
		else {
			// 도토리 부족
			MessagePopup.instance.ShowMsg( LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true );
			
			Close();
		}
	}
}
