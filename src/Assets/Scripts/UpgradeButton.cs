/*
 * One upgrade stat's button: it shows the step out of AppData.nMaxUpgradePoint and the next price,
 * and on a press it spends coins to raise the step, saves and refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

// 강화 버튼 : strStep 은 AppData.dicSteps 의 키 (RunSpeedStep, MPRetentionStep, BlinkCoolStep, GoldStep, RangeStep, HPPotionStep, ReloadStep)
public class UpgradeButton : MonoBehaviour
{
	public string strStep = "RunSpeedStep";
	public int nBasePrice = 1000;

	public Text txtStep;
	public Text txtPrice;

	public void Init()
	{
		int nStep = GetStep();
		txtStep.text = string.Format("{0} / {1}", nStep, AppData.nMaxUpgradePoint);
		txtPrice.text = (nStep < AppData.nMaxUpgradePoint) ? string.Format("{0}", GetPrice(nStep)) : "MAX";
	}

	public int GetStep()
	{
		return AppData.dicSteps[strStep];
	}

	public int GetPrice(int _step)
	{
		// The price grows linearly: with the base 1000, step 0 costs 1000 and step 4 costs 5000.
		return nBasePrice * (_step + 1);
	}

	/// <summary> event
	/// 코인으로 한 단계 강화
	/// </summary>
	public void OnBtnUpgrade()
	{
		int nStep = GetStep();
		if (nStep >= AppData.nMaxUpgradePoint)
		{
			return;
		}

		int nPrice = GetPrice(nStep);
		if (AppData.nCoin < nPrice)
		{
			SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Coin_Caution"), null, null, true);
			return;
		}

		AppData.nCoin -= nPrice;
		AppData.dicSteps[strStep] = nStep + 1;
		AppData.Save();
		SoundManager.Instance.Play("sfx_stat_up_01");

		// Refreshing shows the new step and price, or MAX once the top step is reached.
		Init();
	}
}
