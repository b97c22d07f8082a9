/*
 * Lets the player edit one of two three-skill presets, working on a local copy in strSave. Show,
 * and OnBtnBuyOrChangeSlot, load the copy from AppData. SlotIn and SlotOut change it, and only
 * OnBtnOk writes it back. bEqMode decides whether tapping a slot equips strName or clears that
 * slot. The popup also sells the second preset for 50 ruby and opens an extra slot through a
 * rewarded ad. When entered from an unskipped tutorial, it moves roby's tutorial marker and focus
 * area as the player goes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

// 스킬 슬롯 변경
public class SkillSelectPopup : Popup
{
	static public SkillSelectPopup instance = null;

	public GameObject		SSPanel;
	/// <summary>
	/// 0 edits the preset kept in AppData skill slots 1–3; any other value edits slots 4–6.
	/// </summary>
	public int				nSlot		= 0;
	/// <summary>
	/// Skill that SlotIn places. It is placed only when AppData.GetSkillState reports it at 1 or
	/// more.
	/// </summary>
	public string			strName		= string.Empty;

	public Image[]			imgIcon;
	public Text				txtDis;
	public Button			btnBuyOrChangeSlot;
	public Sprite			none;
	public GameObject[]		edges;
	public GameObject[]		arrow;
	public GameObject		btnAd;


	// 장착 모드
	bool bEqMode = true;
	// 슬롯 저장
	string[] strSave = new string[3]
	{
		string.Empty,
		string.Empty,
		string.Empty,
	};

	public Button btnEqOrUEq;
	public RobySceneCtrl roby;

	void Awake()
	{
		instance = this;
	}

	public override void Show()
	{
		SSPanel.SetActive(true);

		// 다이얼로그 중앙으로
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		Vector3 temp = transform.position;
		temp.z = 0;
		transform.position = temp;

		// Loads the stored preset into the working copy, so edits made before an earlier close
		// without OK are dropped.
		if( nSlot == 0 )
		{
			strSave[0] = (string)AppData.strSkillSlot1;
			strSave[1] = (string)AppData.strSkillSlot2;
			strSave[2] = (string)AppData.strSkillSlot3;
		}
		else
		{
			strSave[0] = (string)AppData.strSkillSlot4;
			strSave[1] = (string)AppData.strSkillSlot5;
			strSave[2] = (string)AppData.strSkillSlot6;
		}

		for( int i = 0; i < arrow.Length; i++ )
		{
			arrow[i].SetActive(true);
		}

		// Points the rewarded-ad callback at AD_Reward. This is how an ad started from
		// OnBtnOpenSkillSlot grants the slot.
		AdMobManager.Instance.actRewarded = AD_Reward;
		Reflesh();

		base.Show();

		// Runs only on the tutorial path while the first preset is still completely empty. It
		// leaves just the first slot's edge and arrow visible and starts the marker animation
		// between its two positions.
		if( AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tutorial && !AppData.bTutorialSkip
			&& AppData.strSkillSlot1.Equals((ObscuredString)string.Empty)
			&& AppData.strSkillSlot2.Equals((ObscuredString)string.Empty)
			&& AppData.strSkillSlot3.Equals((ObscuredString)string.Empty) )
		{
			edges[1].SetActive(false);
			edges[2].SetActive(false);
			arrow[1].SetActive(false);
			arrow[2].SetActive(false);

			GameObject mrk = roby.tutomark;

			mrk.GetComponent<RectTransform>().anchoredPosition = new Vector2(-190.0f, 169.0f);
			mrk.GetComponent<UIPositionAction>().Start = new Vector2(-190.0f, 169.0f);
			mrk.GetComponent<UIPositionAction>().End = new Vector2(-190.0f, 185.0f);
			mrk.GetComponent<UIPositionAction>().Play(true);
			roby.SetFocusUI(new Vector2(-1.615f, -1.4f), new Vector2(6.0f, 3.4f));
		}
	}

	public void RefleshText()
	{
		// 텍스트
		if( bEqMode )
		{
			txtDis.text = string.Format("{0}\n{1} {2}", LocalizedDiscription.GetDiscript("disc_SlotTitle"), LocalizedDiscription.GetDiscript("disc_SetPreset"), (nSlot + 1));
			btnEqOrUEq.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_UnEquip");
		}
		else
		{
			txtDis.text = string.Format("{0}\n{1} {2}", LocalizedDiscription.GetDiscript("disc_UnSlotTitle"), LocalizedDiscription.GetDiscript("disc_SetPreset"), (nSlot + 1));
			btnEqOrUEq.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_Equip");
		}
	}

	public void OnBtnClose()
	{
		SSPanel.SetActive(false);
		Close();
	}

	public void Reflesh()
	{
		// Searches a copy of SkillStates' icon list for each slot's lowercased name. A sprite
		// matches only if the name is found after its first character. An empty slot gives IndexOf
		// 0, fails the test and shows the none sprite.
		List<Sprite> temp = new List<Sprite>(SkillStates.Instance.skillicons);

		Sprite spr0 = temp.Find((idx) =>
		{
			return (idx.name.IndexOf(strSave[0].ToLower()) > 0);
		});
		Sprite spr1 = temp.Find((idx) =>
		{
			return (idx.name.IndexOf(strSave[1].ToLower()) > 0);
		});
		Sprite spr2 = temp.Find((idx) =>
		{
			return (idx.name.IndexOf(strSave[2].ToLower()) > 0);
		});

		imgIcon[0].overrideSprite = (spr0) ? spr0 : none;
		imgIcon[1].overrideSprite = (spr1) ? spr1 : none;
		imgIcon[2].overrideSprite = (spr2) ? spr2 : none;

		// The label offers to buy the second preset until AppData.bAddSkillSlot2 is set, then
		// offers to switch presets.
		if( btnBuyOrChangeSlot.GetComponentInChildren<Text>() != null )
		{
			if( AppData.bAddSkillSlot2 == false )
			{
				btnBuyOrChangeSlot.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_AddPreset");
			}
			else
			{
				btnBuyOrChangeSlot.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_ChangePreset");
			}
		}

		// The ad button stays visible until the ad slot has been opened.
		if( AppData.bOpenSkillADSlot == true )
		{
			btnAd.SetActive(false);
		}
		else
		{
			btnAd.SetActive(true);
		}

		// Edges are shown in equip mode but never hidden here. Hiding is left to OnBtnUnEQ and
		// OnBtnSlot.
		if( bEqMode == true )
		{
			// 테두리 표시
			for( int i = 0; i < edges.Length; i++ )
			{
				edges[i].SetActive(true);
			}
		}
		

		// 텍스트
		RefleshText();
	}

	/// <summary>
	/// Toggles between equip and unequip mode. The edges are visible only in equip mode, and the
	/// button label is refreshed to offer the opposite action.
	/// </summary>
	public void OnBtnUnEQ()
	{
		if( bEqMode == true )
		{
			bEqMode = false;

			// 테두리 숨김
			for( int i = 0; i < edges.Length; i++ )
			{
				edges[i].SetActive(false);
			}
		}
		else
		{
			bEqMode = true;

			// 테두리 표시
			for( int i = 0; i < edges.Length; i++ )
			{
				edges[i].SetActive(true);
			}
		}

		// 텍스트
		RefleshText();
	}

	/// <summary>
	/// Edges are hidden after SlotIn or SlotOut has run, so this overrides the edges that their
	/// Reflesh call shows in equip mode.
	/// </summary>
	public void OnBtnSlot(int _idx)
	{
		if( bEqMode == true )
		{
			// 장착
			SlotIn(_idx);
		}
		else
		{
			// 해제
			SlotOut(_idx);
		}

		// 테두리 숨김
		for( int i = 0; i < edges.Length; i++ )
		{
			edges[i].SetActive(false);
		}
	}

	/// <summary>
	/// Writes the working copy into the preset chosen by nSlot before any tutorial check. Saving to
	/// disk happens only inside the branches below.
	/// </summary>
	public void OnBtnOk()
	{
		if( nSlot == 0 )
		{
			AppData.strSkillSlot1 = strSave[0];
			AppData.strSkillSlot2 = strSave[1];
			AppData.strSkillSlot3 = strSave[2];
		}
		else
		{
			AppData.strSkillSlot4 = strSave[0];
			AppData.strSkillSlot5 = strSave[1];
			AppData.strSkillSlot6 = strSave[2];
		}

		if( !AppData.bTutorialSkip )
		{
			if( AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tutorial )
			{
				// Finishes the tutorial step: stops the marker, saves, closes both this popup and
				// SkillPopup, and hands off to roby's last tutorial text.
				GameObject mrk = roby.tutomark;
				mrk.GetComponent<UIPositionAction>().Stop();
				mrk.SetActive(false);
				roby.StopFocusUI();
				AppData.Save();
				Reflesh();

				SkillPopup.instance.TutoBtnUnLock();

				OnBtnClose();
				SkillPopup.instance.Close();

				roby.StartLastTutoDisc();
			}
		}
		else
		{
			AppData.Save();
			Reflesh();
			OnBtnClose();
		}
	}

	/// <summary>
	/// Keeps each skill in at most one slot of the preset. For example, with {"A","B",""}, strName
	/// "A" and _idx 2, slot 0 is cleared and slot 2 gets "A", giving {"","B","A"}. An unowned skill
	/// changes nothing, but the icons are still refreshed.
	/// </summary>
	public void SlotIn(int _idx)
	{
		if( bEqMode == true )
		{
			if( AppData.GetSkillState(strName) >= 1 )
			{
				switch( _idx )
				{
					case 0:
						if( !strSave[0].Equals(strName) )
						{
							strSave[0] = strName;
						}

						if( strSave[1].Equals(strName) )
						{
							strSave[1] = string.Empty;
						}

						if( strSave[2].Equals(strName) )
						{
							strSave[2] = string.Empty;
						}

						// Only equipping into the first slot moves the tutorial marker and focus
						// to the next target.
						if( AppData.ePrevMainMode == AppData.MAIN_MODE.Main_Tutorial && !AppData.bTutorialSkip )
						{
							GameObject mrk = roby.tutomark;

							mrk.GetComponent<RectTransform>().anchoredPosition = new Vector2(100.0f, -45.5f);
							mrk.GetComponent<UIPositionAction>().Start = new Vector2(190.0f, -45.5f);
							mrk.GetComponent<UIPositionAction>().End = new Vector2(190.0f, -29.5f);
							mrk.GetComponent<UIPositionAction>().Play(true);
							roby.SetFocusUI(new Vector2(-3.41f, -1.37f), new Vector2(6.0f, 6.0f));
						}
						break;

					case 1:
						if( strSave[0].Equals(strName) )
						{
							strSave[0] = string.Empty;
						}

						if( !strSave[1].Equals(strName) )
						{
							strSave[1] = strName;
						}

						if( strSave[2].Equals(strName) )
						{
							strSave[2] = string.Empty;
						}
						break;

					case 2:
						if( strSave[0].Equals(strName) )
						{
							strSave[0] = string.Empty;
						}

						if( strSave[1].Equals(strName) )
						{
							strSave[1] = string.Empty;
						}

						if( !strSave[2].Equals(strName) )
						{
							strSave[2] = strName;
						}
						break;
				}
			}

			Reflesh();
		}
	}

	/// <summary>
	/// Clears the tapped slot and then goes back to equip mode, so each removal needs the unequip
	/// toggle again. Reflesh runs while still in unequip mode, so it does not show the edges.
	/// </summary>
	public void SlotOut(int _idx)
	{
		if( bEqMode == false )
		{
			strSave[_idx] = string.Empty;

			Reflesh();

			// 해제하기버튼
			bEqMode = true;

			// 텍스트
			RefleshText();
		}
	}

	public void OnBuySkillSlot2()
	{
		MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AddPreset_Ask"), () =>
		{
			// The remaining balance is checked before anything is deducted. With 40 ruby the
			// result is -10, so only the caution message is shown.
			int nAfterRuby = AppData.nRuby - 50;
			if( nAfterRuby >= 0 )
			{
				AppData.nRuby -= 50;
				AppData.bAddSkillSlot2 = true;

				AppData.Save();
				// The server is updated only when eLoginState is above 0. The local save above
				// happens either way.
				if( AppData.eLoginState > 0 )
				{
					ServerlessManager.Instance.bUsingCautionPopup = false;
					ServerlessManager.Instance.Update_To_Server_UserInfomation();
				}
				Reflesh();
			}
			else
			{
				SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"));
			}
		}, null);
	}

	/// <summary>
	/// Once the second preset is owned, the button switches nSlot between 0 and 1 and reloads
	/// strSave from AppData, discarding any unconfirmed edits. Before that, it starts the purchase
	/// instead.
	/// </summary>
	public void OnBtnBuyOrChangeSlot()
	{
		if( AppData.bAddSkillSlot2 == true )
		{
			if( nSlot == 0 )
			{
				nSlot = 1;
			}
			else
			{
				nSlot = 0;
			}

			if( nSlot == 0 )
			{
				strSave[0] = (string)AppData.strSkillSlot1;
				strSave[1] = (string)AppData.strSkillSlot2;
				strSave[2] = (string)AppData.strSkillSlot3;
			}
			else
			{
				strSave[0] = (string)AppData.strSkillSlot4;
				strSave[1] = (string)AppData.strSkillSlot5;
				strSave[2] = (string)AppData.strSkillSlot6;
			}

			Reflesh();
		}
		else
		{
			OnBuySkillSlot2();
		}
	}

	/// <summary>
	/// Pushes the skill slots to the server when logged in, whether or not OK was pressed.
	/// </summary>
	public override void Close()
	{
		if( AppData.eLoginState > 0 )
		{
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Update_To_Server_SkillSlots();
		}
		base.Close();
	}

	public void OnBtnOpenSkillSlot()
	{
		if( !AppData.bOpenSkillADSlot )
		{
			MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_ADSkillSlot_Ask"), () =>
			{
				// The ad is offered only when CustomADDateUser accepts the "reward_openskillslot"
				// key. If no ad is loaded, it requests one and tells the player to try again.
				if( CustomADDateUser.Instance.IsVaild("reward_openskillslot") )
				{
					if( AdMobManager.Instance.IsLoadedRewardAD() )
					{
						AdMobManager.Instance.ShowRewardAD();
					}
					else
					{
						AdMobManager.Instance.LoadRewardAD();
						SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"));
					}
				}
			}, null);
		}
	}

	public void AD_Reward()
	{
		// Records the view under the same key that OnBtnOpenSkillSlot checks, then grants the
		// slot.
		CustomADDateUser.Instance.View("reward_openskillslot");
		OpenSkillSlot();
	}

	public void OpenSkillSlot()
	{
		// The flag is saved locally first. It is sent to the server together with the ad view date
		// only when logged in.
		AppData.bOpenSkillADSlot = true;

		AppData.Save();
		SecMessagePopup.instance.ShowMsg("3번 슬롯 확장!");
		if( AppData.eLoginState > 0 )
		{
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Update_To_Server_Booleans();
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Update_To_Server_UserADDate();
		}
		Reflesh();
	}
}
