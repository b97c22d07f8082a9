/*
 * Shows one achievement from ArchiveDatas by id; Init first promotes an in-progress entry to
 * claimable when its group's counter satisfies its prop, so the claim button (state 1) and the
 * done mark (state 2) reflect that change.
 */
using UnityEngine;
using UnityEngine.UI;

// 업적 한 줄
public class ArchiveContent : MonoBehaviour
{
	public ArchiveDatas.ArchiveData arc = null;

	public Text txtLabel;
	public Image imgIcon;
	public Text txtAmount;
	public Button btnRecv;
	public GameObject objDone;

	public void Init(int _id)
	{
		arc = ArchiveDatas.dicArchs[_id];
		CheckState();

		txtLabel.text = LocalizedDiscription.GetDiscript(arc.strArchiveLabel);
		if (arc.liProductIDs.Count > 0)
		{
			imgIcon.overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary(arc.liProductIDs[0].ToString());
			txtAmount.text = string.Format("{0}", arc.liProductCounts[0]);
		}
		btnRecv.interactable = (arc.nState == 1);
		objDone.SetActive(arc.nState == 2);
	}

	/// <summary>
	/// 진행 중(0)인 업적이 조건을 채웠으면 보상 대기(1)로
	/// 업적 묶음(nPrevID == -1 부터 이어지는 줄)의 순서가 ArchiveDatas.strArchiveParams 의 순서
	/// </summary>
	void CheckState()
	{
		if (arc.nState != 0 || arc.prop == null)
		{
			return;
		}

		// Follow the nPrevID links back to the chain's first achievement.
		int nFirst = arc.nID;
		while (ArchiveDatas.dicArchs[nFirst].nPrevID != -1)
		{
			nFirst = ArchiveDatas.dicArchs[nFirst].nPrevID;
		}

		// nGroup counts chain starts among ids 1 to nFirst, minus one: with starts at ids 1 and 5
		// and nFirst 5 it is 1, which picks strArchiveParams[1].
		int nGroup = -1;
		for (int i = 1; i <= nFirst; i++)
		{
			if (ArchiveDatas.dicArchs.ContainsKey(i) && ArchiveDatas.dicArchs[i].nPrevID == -1)
			{
				nGroup++;
			}
		}

		int nValue;
		// An out-of-range group or a missing counter keeps the state at 0.
		if (nGroup >= 0 && nGroup < ArchiveDatas.strArchiveParams.Length &&
			ArchiveDatas.dicArchiveParams.TryGetValue(ArchiveDatas.strArchiveParams[nGroup], out nValue) &&
			arc.prop(nValue))
		{
			arc.nState = 1;
		}
	}

	/// <summary> event
	/// 보상 받기
	/// </summary>
	public void OnBtnRecv()
	{
		if (arc != null && arc.nState == 1)
		{
			ArchivePopup.instance.current_arc = arc;
			ArchivePopup.instance.OnPresentPopup();
		}
	}
}
