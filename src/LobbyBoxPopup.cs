/*
 * Shows four reward slots and, on close, flies coin and ruby icons toward their goal markers
 * before granting the rewards. Callers fill nCodes and nCounts and then call Show. After a
 * one-second wait, slot 0 adds coins, slot 1 adds rubies, and slots 2 and 3 become one local post.
 * The arrays then reset to empty and actClose runs.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class LobbyBoxPopup : Popup
{
	public static LobbyBoxPopup instance = null;
	
	public GameObject Coin_Goal;
	public GameObject Ruby_Goal;
	public GameObject[] Frames;
	/// <summary>
	/// Item code for each slot; -1 marks an empty slot whose icon and count stay hidden.
	/// </summary>
	public int[] nCodes = { -1, -1, -1, -1 };
	/// <summary>
	/// ProcClose reads these by fixed index whatever the codes are: index 0 is added as coins and
	/// index 1 as rubies.
	/// </summary>
	public int[] nCounts = new int[4];
	public System.Action actClose;
	
	void Awake ()
	{
		instance = this;
	}

	public override void Show ()
	{
		base.Show ();
		
		for ( int i = 0; i < 4; ++i ) {
			GameObject icon = Frames[i].transform.Find("icon").gameObject;
			GameObject count = Frames[i].transform.Find("count").gameObject;
			
			if ( nCodes[i] != -1 ) {
				icon.SetActive(true);
				count.SetActive(true);
				icon.GetComponent<Image>().overrideSprite = ItemStates.Instance.GetEtcIconFromDictionary( nCodes[i].ToString() );
				count.GetComponent<Text>().text = string.Format( "{0}", nCounts[i] );
			}
			else {
				icon.SetActive(false);
				count.SetActive(false);
			}

			// Hides the fly-out effect and resets its icons, so a reopened popup starts from the
			// initial positions and colours.
			if (Frames[i].transform.Find ("effect_icons") != null) {
				Frames[i].transform.Find ("effect_icons").gameObject.SetActive (false);

				var iconObjects = Frames [i].transform.Find ("effect_icons").gameObject;

				// The effect container needs at least ten children, or GetChild throws.
				for (int idx = 0; idx < 10; ++idx) {
					var icon_obj = iconObjects.transform.GetChild (idx).gameObject;
					icon_obj.GetComponent<UIPositionAction> ().ReSet ();
					icon_obj.GetComponent<UIColorAction> ().ReSet ();
				}
			}
		}
	}

	public override void Close ()
	{
		// The close runs in a coroutine so the fly-out animation can play first; base.Close comes
		// at its end.
		StartCoroutine ( ProcClose() );
	}

	IEnumerator ProcClose ()
	{
		for ( int i = 0; i < 4; ++i ) {
			if ( nCodes[i] != -1 ) {
				GameObject obj = null;

				if (Frames [i].transform.Find ("effect_icons") != null)
					obj = Frames [i].transform.Find ("effect_icons").gameObject;
				
				if ( obj != null ) {
					obj.SetActive ( true );

					for ( int j = 0; j < 10; ++j ) {
						GameObject icon = obj.transform.GetChild(j).gameObject;

						if ( icon ) {
							icon.GetComponent<UIPositionAction>().Start = icon.GetComponent<RectTransform>().anchoredPosition;

							// Codes other than coin or ruby keep whatever End was already set on
							// the icon.
							if ( nCodes[i] == ItemData.nCoinID ) {
								icon.GetComponent<UIPositionAction>().End = Coin_Goal.GetComponent<RectTransform>().anchoredPosition;
							}
							else if ( nCodes[i] == ItemData.nRubyID ) {
								icon.GetComponent<UIPositionAction>().End = Ruby_Goal.GetComponent<RectTransform>().anchoredPosition;
							}

							// The delay of 0 to 0.1 s and the duration of 0.35 to 0.55 s stagger
							// the icons; the slowest finishes by 0.65 s, inside the one-second
							// wait.
							icon.GetComponent<UIPositionAction>().Delay = Random.Range( 0.0f, 0.1f );
							icon.GetComponent<UIPositionAction>().During = Random.Range( 0.35f, 0.55f );
							icon.GetComponent<UIPositionAction>().Play(true);
							icon.GetComponent<UIColorAction>().Play(true);
						}
					}
				}
			}
		}

		yield return new WaitForSeconds( 1.0f );

		AppData.nCoin += nCounts[0];
		AppData.nRuby += nCounts[1];
		AppData.Save();

		string present = string.Empty;

		// Builds code+count pairs; for example nCounts[2]=3 and nCounts[3]=1 give
		// "9003+3/9002+1/".
		if (nCounts [2] > 0) {
			present += string.Format("9003+{0}/", nCounts [2]);
		}

		if (nCounts [3] > 0) {
			present += string.Format("9002+{0}/", nCounts [3]);
		}

		if ( (nCounts[2] > 0) || (nCounts[3] > 0) ) {
			AppData.SendPost_LocalToLocal( LocalizedDiscription.GetDiscript("disc_LobbyBoxTitle"), present );
			// Needs a scene object named "postbox" that has a PostBox component.
			GameObject.Find("postbox").GetComponent<PostBox>().Save_Bin();

			if ( AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE ) {
				ServerlessManager.Instance.bUsingCautionPopup = false;
				ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted();
			}
		}

		if ( AppData.eLoginState != AppData.LOGIN_STATE.LOGIN_NONE ) {
			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Update_To_Server_UserCurrency();

			ServerlessManager.Instance.bUsingCautionPopup = false;
			ServerlessManager.Instance.Insert_In_Server_UserPostBoxLasted();
		}
		
		// Cleared so the next Show starts with every slot empty.
		this.nCodes = new int[] { -1, -1, -1, -1 };
		this.nCounts = new int[4];

		if (this.actClose != null) {
			this.actClose();
		}

		base.Close();
	}
}
