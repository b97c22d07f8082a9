/*
 * Runs one gacha shop slot. It labels the buy button, counts down the ad and free-pull cooldowns
 * each frame, and on a press spends cards, coins, rubies, a free premium pull or a rewarded ad
 * before asking ServerlessManager for item codes. Results come back through ActionAfterGetItemCode
 * or ActionAfterGetItemCodes, which load the shared GaChaPopup singleton with the codes, names,
 * icons, cost and range and then show it. AfterFailedGet_1 and AfterFailedGet_n are passed as the
 * failure callbacks; they roll items locally and send them down the same display path. Both read
 * GaChaPopup.instance.normOrPrim, so OnBtnBuy must set it before any request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;


public class ShopContent : MonoBehaviour {
	/// <summary>
	/// Besides 0 and 1, the code treats 2 as a pet slot, which is handled only together with nUsing
	/// 1.
	/// </summary>
	public int nType = 0; //0 - Weapon / 1 - Cloth
	/// <summary>
	/// The code also uses 3 for a ten-pull normal coin gacha and 4 for a ten-pull premium ruby
	/// gacha; 0 is paid in coins, and 1 in rubies, a card, or a free pull every three days.
	/// </summary>
	public int nUsing = 0; //0 - NormalGacha / 1 - PrimGacha / 2 - Ad
	/// <summary>
	/// nMinType and nMaxType are the roll range passed to the server requests and the local
	/// fallback rolls; the card path resets them to 0 and 4 before requesting.
	/// </summary>
	public int nMinType = 0;
	public int nMaxType = 4;
	/// <summary>
	/// Matched against FireDragon, IceSpirit and Fairy, and used to build item-state keys of the
	/// form "{name}Lv{n}Pet".
	/// </summary>
	public string strPetProductName = string.Empty;
	/// <summary>
	/// Price shown on the button and deducted from coins for nUsing 0 and 3 or from rubies for
	/// nUsing 1 and 4; the card path charges cards instead.
	/// </summary>
	public int nCost = 1000;
	/// <summary>
	/// Pet code used by AfterFailedGet_1 when nType is 2; it stays -1 until a pet purchase sets it
	/// from ItemData.nPetID plus an offset.
	/// </summary>
	private int nAfterFailed_get_pet = -1;
	
	// Use this for initialization
	void Start () {
		// Ad slots get no label here; their button is handled in OnEnable and Update.
		if (nUsing != 2) {
			if (nUsing != 1) {
				// The first Button found in the children is labelled with the plain price; this
				// covers the normal slots 0, 3 and the ruby slot 4.
				this.GetComponentInChildren<Button>().GetComponentInChildren<Text>().text = string.Format("{0}", nCost);
			} else if (nUsing == 1 && nType == 2) {
				this.GetComponentInChildren<Button>().GetComponentInChildren<Text>().text = string.Format("{0}", nCost);
			} else if (nUsing == 1 && nType != 2) {

				// A pet slot never reaches this branch, so the key is always free_weapon or
				// free_cloth here.
				string tmp = string.Empty;
				if (nType == 0) {
					tmp = "free_weapon";
				} else if (nType == 1) {
					tmp = "free_cloth";
				}

				TimeSpan span = CustomADDateUser.Instance.GetSpan(tmp);
				Button btnBuy = this.gameObject.transform.Find ("btnBuy").gameObject.GetComponent<Button>();
				// The free pull is open when the stored date is reported valid or at least three
				// days have passed since it was last used. In that case the Image child is hidden
				// and the Text reads the localized "free" label; otherwise the price and the Image
				// are shown together.
				if (CustomADDateUser.Instance.IsVaild(tmp) || span.TotalDays >= 3.0f) {
					btnBuy.gameObject.transform.Find ("Text").gameObject.SetActive (true);
					btnBuy.gameObject.transform.Find ("Image").gameObject.SetActive (false);
					btnBuy.gameObject.transform.Find ("Text").gameObject.GetComponent<Text>().text = LocalizedDiscription.GetDiscript("disc_Free");
				} else {
					btnBuy.gameObject.transform.Find ("Text").gameObject.SetActive (true);
					btnBuy.gameObject.transform.Find ("Image").gameObject.SetActive (true);
					btnBuy.gameObject.transform.Find ("Text").gameObject.GetComponent<Text>().text = string.Format("{0}", nCost);
				}
			}
		}
	}

	/// <summary>
	/// Runs each time the slot is shown. This refreshes the free label, which Start sets only once,
	/// and re-enables the ad button that Update may have disabled during the cooldown.
	/// </summary>
	void OnEnable() {
		if (nUsing == 2) {
			// Points the rewarded-ad callback at this slot, so a finished ad grants this slot's
			// weapon or cloth pull.
			AdMobManager.Instance.actRewarded = new Action(this.Ad_Rewarded);
			Button btnBuy = this.gameObject.transform.Find ("btnBuy").gameObject.GetComponent<Button>();
			btnBuy.interactable = true;
		} else if (nUsing == 1 && nType != 2) {

			string tmp = string.Empty;
			if (nType == 0) {
				tmp = "free_weapon";
			} else if (nType == 1) {
				tmp = "free_cloth";
			}

			TimeSpan span = CustomADDateUser.Instance.GetSpan(tmp);
			Button btnBuy = this.gameObject.transform.Find ("btnBuy").gameObject.GetComponent<Button>();
			if (CustomADDateUser.Instance.IsVaild(tmp) || span.TotalDays >= 3.0f) {
				btnBuy.gameObject.transform.Find ("Text").gameObject.SetActive (true);
				btnBuy.gameObject.transform.Find ("Image").gameObject.SetActive (false);
				btnBuy.gameObject.transform.Find ("Text").gameObject.GetComponent<Text>().text = LocalizedDiscription.GetDiscript("disc_Free");
			} else {
				btnBuy.gameObject.transform.Find ("Text").gameObject.SetActive (true);
				btnBuy.gameObject.transform.Find ("Image").gameObject.SetActive (true);
				btnBuy.gameObject.transform.Find ("Text").gameObject.GetComponent<Text>().text = string.Format("{0}", nCost);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Slots without a "timer" child skip the countdown entirely.
		if (this.gameObject.transform.Find ("timer") != null)
		{
			Text txtTimer = this.gameObject.transform.Find ("timer").gameObject.GetComponent<Text>();
			Button btnBuy = this.gameObject.transform.Find ("btnBuy").gameObject.GetComponent<Button>();

			if (nUsing == 2) {
				// Indexed by nType, so an ad slot must be a weapon (0) or cloth (1) slot.
				string[] tmp = { "reward_normal_gacha_weapon", "reward_normal_gacha_cloth" };
				TimeSpan span = CustomADDateUser.Instance.GetSpan(tmp[nType]);

				txtTimer.text = LocalizedDiscription.GetDiscript("disc_RemainTime");

				// A zero span is skipped, and so is a key reported valid, leaving only the plain
				// label. The remaining time is one hour minus the elapsed span; for example, 20
				// minutes elapsed shows 00:40:00 and disables the button.
				if (!CustomADDateUser.Instance.IsVaild(tmp[nType]) && !span.Equals(new TimeSpan(0L))) {
					TimeSpan TimeTmp = new TimeSpan(1, 0, 0) - span;
					// After the hour has passed the difference is negative, so its components drop
					// below zero and the label keeps no countdown.
					if (TimeTmp.Hours >= 0.0f && TimeTmp.Minutes >= 0.0f && TimeTmp.Seconds >= 0.0f) {
						txtTimer.text = string.Format("{0}\n{1:00}:{2:00}:{3:00}", LocalizedDiscription.GetDiscript("disc_RemainTime"), TimeTmp.Hours, TimeTmp.Minutes, TimeTmp.Seconds); 
						btnBuy.interactable = false;
					}
				}
			} else if (nUsing == 1) {
				string tmp = string.Empty;
				if (nType == 0) {
					tmp = "free_weapon";
				} else if (nType == 1) {
					tmp = "free_cloth";
				}

				TimeSpan span = CustomADDateUser.Instance.GetSpan(tmp);

				string strTmp = string.Format("{0} {1}", LocalizedDiscription.GetDiscript("disc_Free"), LocalizedDiscription.GetDiscript("disc_RemainTime"));

				txtTimer.text = strTmp;

				if (!CustomADDateUser.Instance.IsVaild(tmp) && !span.Equals(new TimeSpan(0L))) {
					// The countdown runs over three days, so the hours shown include the days. For
					// example, 1 day 2 hours elapsed leaves 1 day 22 hours, which shows as
					// 46:00:00.
					TimeSpan TimeTmp = new TimeSpan(3, 0, 0,0) - span;
					if (TimeTmp.Hours >= 0.0f && TimeTmp.Minutes >= 0.0f && TimeTmp.Seconds >= 0.0f) {
						txtTimer.text = string.Format("{0}\n{1:00}:{2:00}:{3:00}", strTmp, TimeTmp.Hours + (TimeTmp.Days * 24), TimeTmp.Minutes, TimeTmp.Seconds); 
					}
				}
			}		
		}
	}

	public void AfterFailedGet_1() {
		ObscuredInt code = -1;
		if (nType == 0) {
			code = GaChaPopup.LetsGaChaBox_Weapon (nMinType, nMaxType, GaChaPopup.instance.normOrPrim);
		} else if (nType == 1) {
			code = GaChaPopup.LetsGaChaBox_Cloth (nMinType, nMaxType, GaChaPopup.instance.normOrPrim);
		} else if (nType == 2) {
			code = nAfterFailed_get_pet;
		}
		// A -1 code is passed on unchanged if nType matches none of the three branches.
		ActionAfterGetItemCode ((int)code);
	}
	
	public void AfterFailedGet_n() {
		List<ObscuredInt> codes = new List<ObscuredInt> ();
		for (int i = 0; i < 10; i++) {
			if (nType == 0) {
				codes.Add(GaChaPopup.LetsGaChaBox_Weapon (nMinType, nMaxType, GaChaPopup.instance.normOrPrim));
			} else if (nType == 1) {
				codes.Add(GaChaPopup.LetsGaChaBox_Cloth (nMinType, nMaxType, GaChaPopup.instance.normOrPrim));
			}
		}
		// This relies on nType being 0 or 1 so that the list holds ten entries. For example, rolls
		// a through j become a list of eleven ending in j, j.
		int tmp = codes[codes.Count - 1];
		codes.Add (tmp);
		ActionAfterGetItemCodes (codes.ConvertAll (c => (int)c));
	}

	/// <summary>
	/// Server or fallback callback for one item. A null argument falls back to a local roll, and
	/// any other value is converted to an int code, looked up for its name and icon, and pushed
	/// into GaChaPopup.
	/// </summary>
	public void ActionAfterGetItemCode(object _arg) {
		if (_arg == null) {
			AfterFailedGet_1();
			return;
		}

		ObscuredInt code = -1;
		string strName = string.Empty;

		code = Convert.ToInt32(_arg);
		// The item name picks the icon "icon_{name}" from ShopPopup's list; when no icon is found,
		// tempIcon is used.
		strName = (string)AppData.GetItemData(code).strName;

		var itemIcon = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", strName)));

		// Normal slots (0 and 3) get re-button sprite 0 and normOrPrim 0; every other slot gets 1.
		if (nUsing == 0 || nUsing == 3) {
			GaChaPopup.instance.SetReButtonSpr (0);
		} else {
			GaChaPopup.instance.SetReButtonSpr (1);
		}
		
		ShopPopup.instance.GachaCanvas_Main.SetActive (true);
		ShopPopup.instance.EffectCanvas_Main.SetActive (true);
		
		GaChaPopup.instance.normOrPrim = (nUsing == 0 || nUsing == 3) ? 0 : 1;
		// Registers this method as GaChaPopup's callback and copies the range, cost and
		// single-pull count, so the popup keeps everything it needs for this slot.
		GaChaPopup.instance.procAct = this.ActionAfterGetItemCode;
		GaChaPopup.instance.nMin = this.nMinType;
		GaChaPopup.instance.nMax = this.nMaxType;
		GaChaPopup.instance.nCost = this.nCost;
		GaChaPopup.instance.nCount = 1;
		GaChaPopup.instance.strName = strName;
		GaChaPopup.instance.code = code;
		GaChaPopup.instance.type = this.nType;
		GaChaPopup.instance.sprIcon = (itemIcon == null) ? ShopPopup.instance.tempIcon : itemIcon;
		
		GaChaPopup.instance.Show ();
	}
		
	/// <summary>
	/// Server or fallback callback for a ten-pull. It expects a List&lt;int&gt; whose last entry is
	/// the highlighted code, with the rest being the pulled items. A null argument falls back to
	/// local rolls.
	/// </summary>
	public void ActionAfterGetItemCodes(object _arg) {
		if (_arg == null) {
			AfterFailedGet_n();
			return;
		}

		ObscuredInt code = -1;
		string strName = string.Empty;

		List<int> codes = _arg as List<int>;
		List<ObscuredInt> codesTmp = new List<ObscuredInt>();
		List<string> strNames = new List<string>();

		for (int i = 0; i < codes.Count; i++) {
			codesTmp.Add(codes[i]);
		}

		// The last entry becomes code and is removed, so GaChaPopup.codes keeps only the pulled
		// items; with the fallback's eleven entries that leaves ten.
		code = codesTmp[codesTmp.Count - 1];
		codesTmp.RemoveAt (codesTmp.Count - 1);
		GaChaPopup.instance.codes = codesTmp.ToArray ();
		strName = (string)AppData.GetItemData(code).strName;

		// sprIcons is rebuilt in the same order as codes, so index i of each refers to the same
		// item, and a missing icon at any index is replaced by tempIcon.
		GaChaPopup.instance.sprIcons.Clear ();
		for (int i = 0; i < codesTmp.Count; i++) {
			strNames.Add((string)AppData.GetItemData(codesTmp[i]).strName);
			GaChaPopup.instance.sprIcons.Add(ShopPopup.instance.itemicons.Find (s => s.name.Equals (string.Format ("icon_{0}", strNames [i]))));

			if (GaChaPopup.instance.sprIcons[i] == null) {
				GaChaPopup.instance.sprIcons[i] = ShopPopup.instance.tempIcon;
			}
		}

		var itemIcon = ShopPopup.instance.itemicons.Find(idx => idx.name.Equals(string.Format("icon_{0}", strName)));

		if (nUsing == 0 || nUsing == 3) {
			GaChaPopup.instance.SetReButtonSpr (0);
		} else {
			GaChaPopup.instance.SetReButtonSpr (1);
		}

		ShopPopup.instance.GachaCanvas_Main.SetActive (true);
		ShopPopup.instance.EffectCanvas_Main.SetActive (true);

		GaChaPopup.instance.normOrPrim = (nUsing == 0 || nUsing == 3) ? 0 : 1;
		// Same popup setup as the single pull, but with this method as callback and nCount set to
		// 10.
		GaChaPopup.instance.procAct = this.ActionAfterGetItemCodes;
		GaChaPopup.instance.nMin = this.nMinType;
		GaChaPopup.instance.nMax = this.nMaxType;
		GaChaPopup.instance.nCost = this.nCost;
		GaChaPopup.instance.nCount = 10;
		GaChaPopup.instance.strName = strName;
		GaChaPopup.instance.code = code;
		GaChaPopup.instance.type = this.nType;
		GaChaPopup.instance.sprIcon = (itemIcon == null) ? ShopPopup.instance.tempIcon : itemIcon;

		GaChaPopup.instance.Show ();
	}

	/// <summary>
	/// Entry point for the buy button. It sets the card count and normOrPrim for the slot, builds
	/// the card-spending action, and then opens one of two confirmation prompts: a free premium
	/// pull or a regular purchase paid in coins, rubies or an ad. Cards are spent only if
	/// GachaMessagePopup calls procCard.
	/// </summary>
	public void OnBtnBuy() {
		string strTmp = string.Empty;
		switch(this.nType) {
		case 0:
			strTmp = LocalizedDiscription.GetDiscript("disc_BuyWeapon_Ask");
			break;
		case 1:
			strTmp = LocalizedDiscription.GetDiscript("disc_BuyCloth_Ask");
			break;
		case 2:
			strTmp = LocalizedDiscription.GetDiscript("disc_BuyPet_Ask");
			break;
		}
		
		// Both flags are cleared before every purchase; the free-pull and ad paths set bAD again
		// only once they actually run.
		GaChaPopup.instance.bAD = false;
		GaChaPopup.instance.bCard = false;

		// One card for a single pull and ten for the ten-pull slots 3 and 4; ad slots (2) never
		// use cards.
		int nCardCost = 1;
		if (nUsing == 1) {
			nCardCost = 1;
			if (this.nType == 0) {
				GachaMessagePopup.instance.nCard = AppData.nWeaponCard;
			} else if (this.nType == 1) {
				GachaMessagePopup.instance.nCard = AppData.nClothCard;
			} else if (this.nType == 2) {
				GachaMessagePopup.instance.nCard = AppData.nPetCard;
			}

			GaChaPopup.instance.normOrPrim = 1;
			
		} else if (nUsing == 0) {
			nCardCost = 1;
			if (this.nType == 0) {
				GachaMessagePopup.instance.nCard = AppData.nWeaponNormalCard;
			} else if (this.nType == 1) {
				GachaMessagePopup.instance.nCard = AppData.nClothNormalCard;
			}
				
			GaChaPopup.instance.normOrPrim = 0;

		} else if (nUsing == 3) {
			nCardCost = 10;
			if (this.nType == 0) {
				GachaMessagePopup.instance.nCard = AppData.nWeaponNormalCard;
			} else if (this.nType == 1) {
				GachaMessagePopup.instance.nCard = AppData.nClothNormalCard;
			}
			
			GaChaPopup.instance.normOrPrim = 0;
			
		} else if (nUsing == 4) {
			nCardCost = 10;
			if (this.nType == 0) {
				GachaMessagePopup.instance.nCard = AppData.nWeaponCard;
			} else if (this.nType == 1) {
				GachaMessagePopup.instance.nCard = AppData.nClothCard;
			}
			
			GaChaPopup.instance.normOrPrim = 1;
		}
		else if (nUsing == 2) {
			GaChaPopup.instance.normOrPrim = 1;
		}
		
		// Card purchase, run by GachaMessagePopup when the player pays with cards. It needs enough
		// cards (remaining count n of zero or more) and free inventory space before it deducts
		// cards and requests items.
		Action procCard = () =>
		{
			List<UserInventory.Inventory.InventoryCell> nInvenList = ItemStates.Instance.GetDivCell_InventoryList (ItemStates.liInven);
			int nn = GachaMessagePopup.instance.nCard;
			int n = nn - nCardCost;
			// A ten-pull reserves eleven cells, so 10 cards need 11 free slots, matching the coin
			// and ruby ten-pull checks below.
			int nCellSize = (nCardCost >= 10) ? nCardCost + 1: nCardCost;

			if(n >= 0)
			{
				if(nInvenList.Count + nCellSize > AppData.nInventoryCapacity)
				{
					SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"), null, null, true);
				} else
				{
					nMinType = 0;
					nMaxType = 4;
					
					GaChaPopup.instance.bCard = true;
					
					if (this.nType == 0) {
						if (nUsing == 1 || nUsing == 4) {
							AppData.nWeaponCard = AppData.nWeaponCard - nCardCost;
						} else if (nUsing == 0 || nUsing == 3) {
							AppData.nWeaponNormalCard = AppData.nWeaponNormalCard - nCardCost;
						}

						// Slots 0 and 1 make a single request and slots 3 and 4 a ten-pull
						// request; nUsing 2 never arrives here because ad slots get no procCard.
						if (nUsing <= 1) {
							ServerlessManager.Instance.Get_From_Server_Weapon(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCode, this.AfterFailedGet_1);
						} else if (nUsing >= 3) {
							ServerlessManager.Instance.Get_From_Server_Weapons(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCodes, this.AfterFailedGet_n);
						}

					} else if (this.nType == 1) {
						if (nUsing == 1 || nUsing == 4) {
							AppData.nClothCard = AppData.nClothCard - nCardCost;
						} else if (nUsing == 0 || nUsing == 3) {
							AppData.nClothNormalCard = AppData.nClothNormalCard - nCardCost;
						}
						
						if (nUsing <= 1) {
							ServerlessManager.Instance.Get_From_Server_Cloth(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCode, this.AfterFailedGet_1);
						} else if (nUsing >= 3) {
							ServerlessManager.Instance.Get_From_Server_Clothes(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCodes, this.AfterFailedGet_n);
						}
					} else if (this.nType == 2 && nUsing == 1 && !string.IsNullOrEmpty(strPetProductName)) {

						// Each pet product maps to a fixed code offset from ItemData.nPetID (0, 3
						// or 6). The result is kept in nAfterFailed_get_pet for the server request
						// and for the local fallback in AfterFailedGet_1.
						if (strPetProductName.Equals ("FireDragon")) {
							nAfterFailed_get_pet = ItemData.nPetID;
						} else if (strPetProductName.Equals ("IceSpirit")) {
							nAfterFailed_get_pet = ItemData.nPetID+3;
						} else if (strPetProductName.Equals ("Fairy")) {
							nAfterFailed_get_pet = ItemData.nPetID+6;
						}
						
						bool bHadPet = false;
						
						// Levels 1 to 3 of the pet are checked; owning any of them blocks the
						// purchase and no card is spent.
						for (int i = 0; i < 3; i++) {
							var nHavePet = AppData.GetItemState (string.Format("{0}Lv{1}Pet", strPetProductName, i+1));
							if (nHavePet > 0) {
								bHadPet = true;
								break;
							}
						}
						
						if (bHadPet) {
							MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_HavePet"), null, null, true);
							
						} else {
							if (nUsing == 1) {
								AppData.nPetCard = AppData.nPetCard - nCardCost;
							}
							
							string tmp = string.Format("{0}Lv1Pet", strPetProductName);
							
							// The pet is created at level 1 locally and saved through PetDB before
							// the server is told. A "PetDB" object must exist in the scene for
							// this lookup.
							AppData.InitPetAddon (tmp);
							
							PetDB petDB = GameObject.Find ("PetDB").GetComponent<PetDB> ();
							petDB.Save_Bin ();
							
							if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {
								ServerlessManager.Instance.bUsingCautionPopup = false;
								ServerlessManager.Instance.Insert_In_Server_UserPetInfo (tmp, AppData.GetPetInfo(tmp), null, null);
							}
							ServerlessManager.Instance.Get_From_Server_Pet(nAfterFailed_get_pet, this.ActionAfterGetItemCode, this.AfterFailedGet_1);
						}
					}
					
					// Runs for every card purchase that passes the space check, syncing the
					// changed card counts when logged in.
					if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {				
						ServerlessManager.Instance.bUsingCautionPopup = false;
						ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
					}
				}
				
			} else
			{
				SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Summon_Caution"), null, null, true);
			}
		};

		string strFree = string.Empty;
		if (this.nType == 0) {
			strFree = "free_weapon";
		} else if (this.nType == 1) {
			strFree = "free_cloth";
		}

		bool isFree = false;

		// Only premium single weapon or cloth slots can be free; a pet slot leaves strFree empty
		// and isFree false.
		if (nUsing == 1 && nType != 2) {
			TimeSpan span = CustomADDateUser.Instance.GetSpan(strFree);

			if (CustomADDateUser.Instance.IsVaild(strFree) || span.TotalDays >= 3.0f) {
				isFree = true;
				// The free path clears procCard so that no card option stays attached from an
				// earlier press.
				GachaMessagePopup.instance.procCard = null;
			}
		}

		if (!isFree) {
			if (nUsing != 2) {
				GachaMessagePopup.instance.procCard = procCard;
			} else {
				GachaMessagePopup.instance.procCard = null;		
			}
		}

		// A free pull needs one free inventory cell. It records the use through
		// CustomADDateUser.View, which restarts the three-day countdown shown by Update, and then
		// requests one item from the server.
		if (nUsing == 1 && isFree) {
			if (nType == 0 || nType == 1) {
				GachaMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_BuyFreePrimium_Ask"), () => {
					List<UserInventory.Inventory.InventoryCell> nInvenList = ItemStates.Instance.GetDivCell_InventoryList (ItemStates.liInven);
					if(nInvenList.Count + 1 > AppData.nInventoryCapacity) {
						SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"), null, null, true);
					} else {
						GaChaPopup.instance.bAD = true;
						
						if (nType == 0) {
							CustomADDateUser.Instance.View(strFree);
							
							CustomFlagUser.Instance.Counting("gacha_premium1_weapon");
							CustomFlagUser.Instance.Counting_Buy("gacha_premium1_weapon");
							ServerlessManager.Instance.Get_From_Server_Weapon(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, 
							                                               this.ActionAfterGetItemCode, this.AfterFailedGet_1);
						}
						else if (nType == 1) {
							CustomADDateUser.Instance.View(strFree);
							
							CustomFlagUser.Instance.Counting("gacha_premium1_dress");
							CustomFlagUser.Instance.Counting_Buy("gacha_premium1_dress");
							ServerlessManager.Instance.Get_From_Server_Cloth(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, 
							                                              this.ActionAfterGetItemCode, this.AfterFailedGet_1);
						}
					}
				}, null);
			}

		} else {
			// Regular purchase. The currency is chosen by nUsing: coins for 0 and 3, rubies for 1
			// and 4, and a rewarded ad for 2. Single pulls need one free cell and ten-pulls need
			// eleven.
			GachaMessagePopup.instance.ShowMsg(strTmp, () => {
				List<UserInventory.Inventory.InventoryCell> nInvenList = ItemStates.Instance.GetDivCell_InventoryList (ItemStates.liInven);
				
				if (nUsing == 0) {
					int nCoin = AppData.nCoin;
					int n = nCoin - this.nCost;
					
					if (n >= 0)
					{
						if(nInvenList.Count + 1 > AppData.nInventoryCapacity) {
							SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"), null, null, true);
						} else {
							// Coins are deducted and synced before the server request, so the
							// spend is recorded even if the request ends in the local fallback.
							AppData.nCoin = AppData.nCoin - this.nCost;
							
							if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {				
								ServerlessManager.Instance.bUsingCautionPopup = false;
								ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
							}
							
							if (this.nType == 0) {
								CustomFlagUser.Instance.Counting ("gacha_normal1_weapon");
								CustomFlagUser.Instance.Counting_Buy("gacha_normal1_weapon");
								ServerlessManager.Instance.Get_From_Server_Weapon(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCode, this.AfterFailedGet_1);
							}
							else if (this.nType == 1) {
								CustomFlagUser.Instance.Counting ("gacha_normal1_dress");
								CustomFlagUser.Instance.Counting_Buy("gacha_normal1_dress");
								ServerlessManager.Instance.Get_From_Server_Cloth(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCode, this.AfterFailedGet_1);
							}
						}
						
					} else
					{
						SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Coin_Caution"), null, null, true);
					}
					
				} else if (nUsing == 1) {
					
					int nRuby = AppData.nRuby;
					int n = nRuby - this.nCost;
					
					if (n >= 0)
					{
						if(nInvenList.Count + 1 > AppData.nInventoryCapacity) {
							SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"), null, null, true);
						} else {
							if (this.nType == 0) {
								CustomFlagUser.Instance.Counting ("gacha_premium1_weapon");
								CustomFlagUser.Instance.Counting_Buy("gacha_premium1_weapon");
								// Each branch deducts rubies itself, so a pet that is already
								// owned costs nothing.
								AppData.nRuby = AppData.nRuby - this.nCost;
								
								if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {				
									ServerlessManager.Instance.bUsingCautionPopup = false;
									ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
								}
								
								ServerlessManager.Instance.Get_From_Server_Weapon(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCode, this.AfterFailedGet_1);
							}
							else if (this.nType == 1) {
								CustomFlagUser.Instance.Counting ("gacha_premium1_dress");
								CustomFlagUser.Instance.Counting_Buy("gacha_premium1_dress");
								AppData.nRuby = AppData.nRuby - this.nCost;								
								
								if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {				
									ServerlessManager.Instance.bUsingCautionPopup = false;
									ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
								}
								
								ServerlessManager.Instance.Get_From_Server_Cloth(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCode, this.AfterFailedGet_1);
							}
							else if (this.nType == 2 && !string.IsNullOrEmpty(strPetProductName)) {
								
								if (strPetProductName.Equals ("FireDragon")) {
									nAfterFailed_get_pet = ItemData.nPetID;
								} else if (strPetProductName.Equals ("IceSpirit")) {
									nAfterFailed_get_pet = ItemData.nPetID+3;
								} else if (strPetProductName.Equals ("Fairy")) {
									nAfterFailed_get_pet = ItemData.nPetID+6;
								}
								
								bool bHadPet = false;
								
								for (int i = 0; i < 3; i++) {
									var nHavePet = AppData.GetItemState (string.Format("{0}Lv{1}Pet", strPetProductName, i+1));
									if (nHavePet > 0) {
										bHadPet = true;
										break;
									}
								}
								
								if (bHadPet) {
									MessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_HavePet"), null, null, true);
									
								} else {
									// Purchase events are reported per pet product before rubies
									// are deducted; the remaining steps match the card path for
									// pets.
									if (strPetProductName.Equals ("FireDragon")) {
										IgaworksManager.Instance.Buy("purchase_pet_fire");
									} else if (strPetProductName.Equals ("IceSpirit")) {
										IgaworksManager.Instance.Buy("purchase_pet_ice");
									} else if (strPetProductName.Equals ("Fairy")) {
										IgaworksManager.Instance.Buy("purchase_pet_fairy");
									}
									
									AppData.nRuby = AppData.nRuby - this.nCost;
									
									if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {
										ServerlessManager.Instance.bUsingCautionPopup = false;
										ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
									}
									
									string tmp = string.Format("{0}Lv1Pet", strPetProductName);
									
									AppData.InitPetAddon (tmp);
									
									PetDB petDB = GameObject.Find ("PetDB").GetComponent<PetDB> ();
									petDB.Save_Bin ();
									
									if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {
										ServerlessManager.Instance.bUsingCautionPopup = false;
										ServerlessManager.Instance.Insert_In_Server_UserPetInfo (tmp, AppData.GetPetInfo(tmp), null, null);
									}
									ServerlessManager.Instance.Get_From_Server_Pet(nAfterFailed_get_pet, this.ActionAfterGetItemCode, this.AfterFailedGet_1);									
								}
							}
						}
						
					} else
					{
						SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true);
					}
					
				} else if (nUsing == 2) {
					
					if(nInvenList.Count + 1 > AppData.nInventoryCapacity) {
						SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"), null, null, true);
					} else {
						// With an ad loaded, it is shown only when the one-hour cooldown is over,
						// and a loaded ad inside the cooldown does nothing. Without a loaded ad, a
						// caution is shown and loading is started.
						if (AdMobManager.Instance.IsLoadedRewardAD()) {
							string[] tmp = { "reward_normal_gacha_weapon", "reward_normal_gacha_cloth" };
							TimeSpan span = CustomADDateUser.Instance.GetSpan(tmp[nType]);
							if (CustomADDateUser.Instance.IsVaild(tmp[nType]) || span.TotalHours >= 1.0f) {
								 
								AdMobManager.Instance.actRewarded = Ad_Rewarded;
								AdMobManager.Instance.ShowRewardAD();
							}
						} else {
							SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_AD_Find_Caution"), null, null, true);
							AdMobManager.Instance.LoadRewardAD();
						}
					}
				} else if (nUsing == 3) {
					int nCoin = AppData.nCoin;
					int n = nCoin - this.nCost;
					
					if (n >= 0)
					{
						// Ten items plus one extra cell, the same eleven-cell reservation as the
						// card ten-pull.
						if(nInvenList.Count + 11 > AppData.nInventoryCapacity) {
							SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"), null, null, true);
						} else {
							AppData.nCoin = AppData.nCoin - this.nCost;
							
							if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {				
								ServerlessManager.Instance.bUsingCautionPopup = false;
								ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
							}
							
							if (nType == 0) {
								CustomFlagUser.Instance.Counting ("gacha_normal10_weapon");
								CustomFlagUser.Instance.Counting_Buy("gacha_normal10_weapon");
								ServerlessManager.Instance.Get_From_Server_Weapons(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCodes, this.AfterFailedGet_n);
							}
							else if (nType == 1) {
								CustomFlagUser.Instance.Counting ("gacha_normal10_dress");
								CustomFlagUser.Instance.Counting_Buy("gacha_normal10_dress");
								ServerlessManager.Instance.Get_From_Server_Clothes(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCodes, this.AfterFailedGet_n);
							}
						}
						
						
					} else
					{
						SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Coin_Caution"), null, null, true);
					}
					
				} else if (nUsing == 4) {
					int nRuby = AppData.nRuby;
					int n = nRuby - this.nCost;
					
					if (n >= 0)
					{
						if(nInvenList.Count + 11 > AppData.nInventoryCapacity) {
							SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_FullBagpack"), null, null, true);
						} else {
							AppData.nRuby = AppData.nRuby - this.nCost;
							
							if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {				
								ServerlessManager.Instance.bUsingCautionPopup = false;
								ServerlessManager.Instance.Update_To_Server_UserCurrency(null, null);
							}
							
							if (nType == 0) {
								CustomFlagUser.Instance.Counting ("gacha_premium10_weapon");
								CustomFlagUser.Instance.Counting_Buy("gacha_premium10_weapon");
								ServerlessManager.Instance.Get_From_Server_Weapons(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCodes, this.AfterFailedGet_n);
							}
							else if (nType == 1) {
								CustomFlagUser.Instance.Counting ("gacha_premium10_dress");
								CustomFlagUser.Instance.Counting_Buy("gacha_premium10_dress");
								ServerlessManager.Instance.Get_From_Server_Clothes(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, this.ActionAfterGetItemCodes, this.AfterFailedGet_n);
							}
						}
						
					} else
					{
						SecMessagePopup.instance.ShowMsg(LocalizedDiscription.GetDiscript("disc_Ruby_Caution"), null, null, true);
					}
				}
			}, null);
		}
		
		
	}

	/// <summary>
	/// Called by AdMobManager once a rewarded ad completes. It counts the view, records the time
	/// that starts the one-hour cooldown in Update, and requests one normal item for this slot's
	/// type.
	/// </summary>
	public void Ad_Rewarded() {
		if (nType == 0) {
			GaChaPopup.instance.bAD = true;
			
			// The "viewadcount" key must already exist in dicArchiveParams, because the indexer
			// reads it before writing the new value.
			ArchiveDatas.dicArchiveParams ["viewadcount"] = ArchiveDatas.dicArchiveParams ["viewadcount"] + 1;
			
			CustomADDateUser.Instance.View("reward_normal_gacha_weapon");
			CustomFlagUser.Instance.Counting ("ad_gacha_weapon");
			CustomFlagUser.Instance.Counting_Buy("ad_gacha_weapon");
			ServerlessManager.Instance.Get_From_Server_Weapon(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, 
			                                               this.ActionAfterGetItemCode, this.AfterFailedGet_1);
		}
		else if (nType == 1) {
			GaChaPopup.instance.bAD = true;
			
			ArchiveDatas.dicArchiveParams ["viewadcount"] = ArchiveDatas.dicArchiveParams ["viewadcount"] + 1;
			
			CustomADDateUser.Instance.View("reward_normal_gacha_cloth");
			CustomFlagUser.Instance.Counting ("ad_gacha_dress");
			CustomFlagUser.Instance.Counting_Buy("ad_gacha_dress");
			ServerlessManager.Instance.Get_From_Server_Cloth(nMinType, nMaxType, GaChaPopup.instance.normOrPrim, 
			                                              this.ActionAfterGetItemCode, this.AfterFailedGet_1);
		}
		
		// The recorded ad time is sent to the server only for logged-in players; otherwise it
		// stays local.
		if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE) {				
			ServerlessManager.Instance.Update_To_Server_UserADDate (null, null);
		}
	}
}
