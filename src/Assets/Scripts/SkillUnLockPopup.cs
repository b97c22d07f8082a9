/*
 * Confirm dialog for buying one skill with roon. UnLock fills in the name, cost and text and keeps
 * a refresh callback. OnBtnBuy checks the prerequisite skill and then the balance. On success it
 * marks the skill owned, pays and runs the callback. On failure it clears SkillPopup's selection
 * and shows a message that closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillUnLockPopup : MonoBehaviour
{
	static public SkillUnLockPopup instance = null;

	public Image		icon;
	public Text			txtName;
	public Text			txtCost;
	public Text			txtDisc;
	/// <summary>
	/// Callback supplied by UnLock and invoked after a successful purchase. It is kept until the
	/// next UnLock.
	/// </summary>
	public System.Action procReflesh;
	public GameObject unlock;
	public GameObject select;


	string strName;
	int nCost;

	void Awake()
	{
		instance = this;
		// Starts hidden. strName is still null here, so Close does not touch SkillPopup.
		Close();
	}

	/// <summary>
	/// 스킬 획득창 셋팅
	/// </summary>
	/// <param name="_name">스킬 이름</param>
	/// <param name="_cost">획득 비용</param>
	/// <param name="_disc">설명</param>
	/// <param name="_reflesh">임시 리플레시</param>
	public void UnLock(string _name, int _cost, string _disc, System.Action _reflesh)
	{
		// 세팅
		gameObject.SetActive(true);

		strName = _name;
		nCost = _cost;
		// The name is looked up as "disc_" followed by the skill name.
		txtName.text = LocalizedDiscription.GetDiscript(string.Format("disc_{0}", strName));
		txtCost.text = string.Format("{0}", nCost);
		txtDisc.text = LocalizedDiscription.GetDiscript(_disc);

		procReflesh = _reflesh;
	}

	public void RefleshAfterUnLock()
	{
		// 저장
		AppData.Save();

		SkillPopup.instance.RefleshData();
	}

	public void OnBtnBuy()
	{
		// 선행스킬 존재 & 선행스킬 보유중 확인
		string strPrev = SkillStates.dicPrevNext[strName][0];
		if( strPrev.Equals("none") || AppData.GetSkillState(strPrev) >= 1 )
		{
			// 루룬 재화 차감
			int nAfterRoon = AppData.nRoon - nCost;
			if( nAfterRoon >= 0 )
			{
				AppData.SetSkillState(strName, 1);
				AppData.nRoon -= nCost;

				// 레벨 갔다와서 리플레시..
				if( procReflesh != null )
				{
					procReflesh.Invoke();
				}

				// The cost is added to this hidden value while it is below 123. From then on, each
				// purchase calls Reflesh instead and adds any positive result to the status
				// points.
				if( HiddenStatus.Instance.GetValue("skillloon_123") < 123.0f )
				{
					HiddenStatus.Instance.AddValue("skillloon_123", nCost);
				}
				else
				{
					// 사용 금액 부하 차감
					int nStatPoint = HiddenStatus.Instance.Reflesh();
					if( nStatPoint > 0 )
					{
						AppData.nStatusPoint += nStatPoint;
					}
				}

				Close();

				SkillPopup.instance.UnLockAnim();
			}
			else
			{
				// 클로즈도 엮어줘야 실행됨
				SkillPopup.instance.curSelIcon = null;
				SkillPopup.instance.cursor.SetActive(false);

				SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_SkillLoon_Caution"), Close);
			}
		}
		else
		{
			// 클로즈도 엮어줘야 실행됨
			SkillPopup.instance.curSelIcon = null;
			SkillPopup.instance.cursor.SetActive(false);

			SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_PrevSkill_Caution"), Close);
		}
	}

	public void Close()
	{
		// Clears the selection only if the skill is still unowned. After a successful buy the
		// state is 1, so the selection is kept.
		if( !string.IsNullOrEmpty(strName) && AppData.GetSkillState(strName) == 0 )
		{
			SkillPopup.instance.curSelIcon = null;
			SkillPopup.instance.cursor.SetActive(false);
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Unlike Close, it always clears the selection.
	/// </summary>
	public void Cancel()
	{
		SkillPopup.instance.curSelIcon = null;
		SkillPopup.instance.cursor.SetActive(false);

		gameObject.SetActive(false);
	}
}
