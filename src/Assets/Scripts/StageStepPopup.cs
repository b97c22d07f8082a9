/*
 * Shows the steps of one stage. nStage and strTitle must be set before Show, which passes nStage
 * and a 1-based step number to each StageStep and plays the panel animation. Close restores the
 * lobby music and main lobby state.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class StageStepPopup : Popup
{
	static public StageStepPopup instance = null;

	public GameObject[] Steps;
	public string strTitle = string.Empty;
	public Text txtTitle;
	public int nStage = 1;
	public bool bSelect = false;

	void Awake()
	{
		instance = this;
	}

	public override void Show()
	{
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_StageStepSelect;
		bSelect = false;

		for( int i = 0; i < Steps.Length; i++ )
		{
			GameObject obj = Steps[i];
			// Steps are numbered from 1, so the first element gets step 1.
			obj.GetComponent<StageStep>().Init(nStage, i + 1);
		}

		txtTitle.text = strTitle;

		base.Show();
		base.gameObject.GetComponent<PanelAnim>().Fire();
	}

	public override void Close()
	{
		base.Close();

        SoundManager.Instance.Play("bgm_lobi_01");
        SoundManager.Instance.Stop("bgm_stage_choice_01");
		AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
	}
}
