/*
 * Collection slot for one weapon code. It shows the weapon object only when the item state is
 * non-zero. On select, it equips the weapon, saves, syncs when logged in and loads the "roby"
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using CodeStage.AntiCheat.ObscuredTypes;

public class WeaponCollectionContent : MonoBehaviour
{
    public int nCode = ItemData.nWeaponID;
    public GameObject weapon;

    // Use this for initialization
    void Start ()
    {
        if (AppData.GetItemState(AppData.GetItemData(nCode).strName) == 0)
        {
            weapon.SetActive(false);
        }
        else
        {
            weapon.SetActive(true);
        }
    }

    public void OnBtnSelect()
    {
        // Selecting the weapon already equipped, or one whose state is not exactly 1, does
        // nothing.
        if (AppData.nWeapon != nCode && AppData.GetItemState(AppData.GetItemData(nCode).strName) == 1)
        {
            AppData.nWeapon = nCode;

            AppData.Save();

            if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_NONE)
            {
                ServerlessManager.Instance.Update_In_Server_UserInfomation();
            }

            SceneManager.LoadSceneAsync("roby");
        }        
    }
}
