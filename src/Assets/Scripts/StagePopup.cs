/*
 * Opens the stage list. It puts the lobby into stage-select state and re-initialises every
 * StageSelectButton under the scroll content. Closing switches the music back and returns the
 * lobby to its main state.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagePopup : Popup
{
	static public StagePopup instance = null;
	public ScrollRect scroll;

    void Awake()
	{
		instance = this;
	}

	public override void Show()
	{
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_StageSelect;

		for (int i = 0; i < scroll.content.childCount; i++)
		{
			GameObject obj = scroll.content.GetChild(i).gameObject;
			if (obj)
			{
				obj.GetComponent<StageSelectButton>().Init();
			}
		}

		// Horizontal scrolling stays off until stage 20's state reaches 2. Once enabled, the
		// scroll view's position is reset to zero.
		if( AppData.GetStageState(20) < 2 )
		{
			scroll.horizontal = false;
		}
		else
		{
			scroll.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			scroll.horizontal = true;
		}

		base.Show();
	}

	public void OnBtnClose()
	{
		Close();
        SoundManager.Instance.Stop("bgm_stage_choice_01");
        SoundManager.Instance.Play("bgm_lobi_01");
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
	}
}
