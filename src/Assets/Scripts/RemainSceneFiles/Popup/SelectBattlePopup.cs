/*
 * Battle selection popup that sets the lobby state to battle select before showing and back to
 * main after closing, with a static instance for other scripts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectBattlePopup : Popup
{
    public static SelectBattlePopup instance = null;


    // Use this for initialization
    void Awake()
    {
        instance = this;
    }

    public override void Show()
    {
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_BattleSelect;
        base.Show();
    }

    public override void Close()
    {
        base.Close();
        AppData.eLobbyState = AppData.LOBBY_STATE.Lobby_Main;
    }
}
