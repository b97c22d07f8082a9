/*
 * Drives one skill icon in the skill popup. Reflesh shows the icon as learned, locked, or covered
 * because its prerequisite is unlearned. OnBtnBuyMe moves the popup cursor to the icon and, for an
 * unlearned skill, opens the unlock popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillButton : MonoBehaviour
{
	public string strName = "";
	public string strSkillDisc = "disc_SkillRatio";
	public string strDisc = "";

	public int[] nCosts;
	public int nMP;
	public int nElem;
	public int nLevel;

	public float fCooltime;
	public float[] fRatios;

	private void Start()
	{
		Reflesh();
	}

	/// <summary>
	/// Picks the first icon whose name contains the lowercased skill name past index 0. Then it
	/// resets lock, cover and arrow to the learned look before applying the state.
	/// </summary>
	public void Reflesh()
	{
		List<Sprite> list = new List<Sprite>(SkillStates.Instance.skillicons);
		Sprite spr = list.Find(idx => idx.name.IndexOf(this.strName.ToLower()) > 0);

		gameObject.SetActive(true);
		gameObject.GetComponent<UnityEngine.UI.Image>().overrideSprite = spr;

		transform.Find("lock").gameObject.SetActive(false);
		transform.Find("cover").gameObject.SetActive(false);
		transform.Find("arrow").gameObject.GetComponent<UnityEngine.UI.Image>().overrideSprite = SkillPopup.instance.sprArrow[1];
		transform.Find("cover").gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(0f, 0f, 0f, 0.78f);

		// A state of 1 or more counts as learned. Otherwise the icon gets the locked material and
		// arrow, and the lock shows if strName is not empty.
		if ( AppData.GetSkillState(this.strName) >= 1)
		{
			gameObject.GetComponent<UnityEngine.UI.Image>().material = SkillPopup.instance.matIcon[0];
		}
		else 
		{
			gameObject.GetComponent<UnityEngine.UI.Image>().material = SkillPopup.instance.matIcon[1];
			transform.Find("arrow").gameObject.GetComponent<UnityEngine.UI.Image>().overrideSprite = SkillPopup.instance.sprArrow[0];

			// Without an entry in dicPrevNext the prerequisite is the empty string. A prerequisite
			// of "none" never raises the cover.
			string[] prevnext = new string[2] { "", "" };
			if (SkillStates.dicPrevNext.ContainsKey(strName)) { prevnext = SkillStates.dicPrevNext[strName]; }
			if (!this.strName.Equals(string.Empty))	{ transform.Find("lock").gameObject.SetActive(true); }
			
			if (!prevnext[0].Equals("none") && AppData.GetSkillState(prevnext[0]) == 0)
			{
				transform.Find("cover").gameObject.SetActive(true);
			}
		}
	}

	private void Update()
	{
		// Shows the skill state out of a fixed 5, e.g. "(2/5)".
		transform.Find("step").Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = string.Format("({0}/{1})", AppData.GetSkillState(this.strName), 5);
	}

	public void ProtoSelect()
	{
		SkillPopup.instance.curSelIcon = gameObject;
	}

	public void OnBtnBuyMe()
	{
		SkillPopup.instance.curSelIcon = gameObject;

		SkillPopup.instance.cursor.SetActive(true);
		Vector2 newpos = SkillPopup.instance.cursor.GetComponent<RectTransform>().anchoredPosition;
		Vector2 pos = gameObject.GetComponent<RectTransform>().anchoredPosition;

		newpos.x = pos.x;
		newpos.y = pos.y;

		SkillPopup.instance.cursor.GetComponent<RectTransform>().anchoredPosition = newpos;

		// Only an unlearned skill opens the unlock popup, with the first cost. RightPage runs in
		// every case.
		if (AppData.GetSkillState(this.strName) == 0)
		{
			SkillUnLockPopup.instance.icon.overrideSprite = this.gameObject.GetComponent<UnityEngine.UI.Image>().overrideSprite;
			SkillUnLockPopup.instance.UnLock(this.strName, this.nCosts[0], this.strDisc,
				() =>
				{
					// On unlock, nElem 0 to 3 picks fire, ice, elec or wind for the flag name,
					// e.g. nElem 1 with nLevel 2 counts "skill_ice_2". Other values count nothing.
					// The icon is then redrawn.
					switch (this.nElem) 
					{
						case 0:
							CustomFlagUser.Instance.Counting($"skill_fire_{this.nLevel}");
							CustomFlagUser.Instance.Counting_Buy($"skill_fire_{this.nLevel}");
							break;
						case 1:
							CustomFlagUser.Instance.Counting($"skill_ice_{this.nLevel}");
							CustomFlagUser.Instance.Counting_Buy($"skill_ice_{this.nLevel}");
							break;
						case 2:
							CustomFlagUser.Instance.Counting($"skill_elec_{this.nLevel}");
							CustomFlagUser.Instance.Counting_Buy($"skill_elec_{this.nLevel}");
							break;
						case 3:
							CustomFlagUser.Instance.Counting($"skill_wind_{this.nLevel}");
							CustomFlagUser.Instance.Counting_Buy($"skill_wind_{this.nLevel}");
							break;
					}
					Reflesh();
				} );
		}

		SkillPopup.instance.RightPage();
	}
}
