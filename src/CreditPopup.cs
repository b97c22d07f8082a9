/*
 * Scrolls the credits over 90 seconds and hides the banner ad unless ads are removed. A skip jumps
 * the scroll to its end, waits one second, closes and restores the banner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditPopup : Popup 
{
    public static CreditPopup instance = null;
    public GameObject Credit;
    public UIPositionAction act;

    bool bSkip;
    void Awake()
    {
        instance = this;
    }

    public override void Show()
    {
        if (!AppData.bDelAD) {
            AdMobManager.Instance.HideBanner();
        }
        bSkip = false;
        base.Show();
        act.During = 90f;
        act.Play();
    }

    public void OnBtnSkip()
    {
        bSkip = true;
        act.Stop();
        // Snapping to act.End shows the final credit position before the delayed close.
        Credit.GetComponent<RectTransform>().anchoredPosition3D = act.End;
        AutoClose();
    }

    public void AutoClose()
    {
        StartCoroutine(ProcAutoClose());
    }

    System.Collections.IEnumerator ProcAutoClose()
    {
        yield return new WaitForSeconds(1f);
        Close();
        if (!AppData.bDelAD) {
            AdMobManager.Instance.ShowBanner();
        }
    }
}
