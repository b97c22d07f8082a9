/*
 * Settings popup with two tab pages. Page 0 holds push options, the account connection label and
 * the accept link button; page 1 holds sound and virtual pad options. Every button handler changes
 * an AppData flag and then calls RefleshInfo with the current page, which redraws all widgets of
 * that page from AppData. Show reopens the last used tab through nPage.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class SettingPoup : Popup
{
    public static SettingPoup instance = null;

    /// <summary>
    /// The open tab. Only 0 and 1 are drawn; any other value is stored but changes no widget.
    /// </summary>
    public int nPage = 0;

    public Sprite[] sprSFXBGM;
    public GameObject[] TabBody;

    public Sprite[] sprTab;
    public Sprite[] sprPush;
    public Button[] btnTab;
    public Button[] btnPush;

    public Image imgSFX;
    public Image imgBGM;

    public Button btnSave;
    public Button btnAcpt;
    public Button btnSFX;
    public Button btnBGM;

    public Button btnFixedPad;
    public Button btnMovablePad;

    public Text txtSocialCaution;

    public CouponPopup coupon;

    // Use this for initialization
    void Awake()
    {
        instance = this;

        // The coupon popup is initialised here, once, when this popup wakes.
        coupon.Init();
    }

    public override void Show()
    {
        base.Show();
        LoadEtc();
        RefleshInfo(nPage);
    }

    public void OnBtnTab(int _tab)
    {
        RefleshInfo(_tab);
    }

    public void SaveEtc()
    {
        // Writes PlayerPrefs to disk; nothing else is stored by this method.
        PlayerPrefs.Save();
    }

    public void LoadEtc()
    {        
    }

    /// <summary>
    /// Each sound toggle flips its flag, has the sound source reapply its volume so the change is
    /// heard at once, then redraws the page.
    /// </summary>
    public void OnBtnSFX()
    {
        if (AppData.bSFX)
        {
            AppData.bSFX = false;
        }
        else
        {
            AppData.bSFX = true;
        }
        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshSFXVolum();
        RefleshInfo(nPage);
    }

    public void OnBtnBGM()
    {
        if (AppData.bBGM)
        {
            AppData.bBGM = false;
        }
        else
        {
            AppData.bBGM = true;
        }
        SoundManager.Instance.GetComponent<CustomSoundSource>().RefleshBGMVolum();
        RefleshInfo(nPage);
    }

    public void OnBtnPushOn()
    {
        AppData.bPush = true;
        // The push handlers pass the new flag straight to IgaworksManager, so the stored value and
        // the push setting match.
        IgaworksManager.Instance.SetPushOption(AppData.bPush);
        RefleshInfo(nPage);
    }

    public void OnBtnPushOff()
    {
        AppData.bPush = false;
        IgaworksManager.Instance.SetPushOption(AppData.bPush);
        RefleshInfo(nPage);
    }

    public void OnBtnMovablePad()
    {
        // bMoveVPad true selects the movable pad, false the fixed one.
        AppData.bMoveVPad = true;
        RefleshInfo(nPage);
    }

    public void OnBtnFixedPad()
    {
        AppData.bMoveVPad = false;
        RefleshInfo(nPage);
    }

    /// <summary>
    /// Opens the page in the device's external handler; the game itself does not navigate.
    /// </summary>
    public void OnAcceptLink()
    {
        Application.OpenURL("https://community.example/cafe/20");
    }

    public void RefleshInfo(int _nPage)
    {
        nPage = _nPage;

        // On page 1 the active tab gets sprTab[1] and the other tab sprTab[0]; page 0 below swaps
        // them.
        if (nPage == 1)
        {
            TabBody[0].SetActive(false);
            TabBody[1].SetActive(true);
            btnTab[0].image.overrideSprite = sprTab[0];
            btnTab[1].image.overrideSprite = sprTab[1];

            // The off state uses the second sprite of each pair at half size, with a
            // half-transparent button and an OFF label. SFX uses sprSFXBGM 0 and 1, BGM uses 2 and
            // 3.
            if (!AppData.bSFX)
            {
                imgSFX.overrideSprite = sprSFXBGM[1];
                imgSFX.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(35.0f, 32.0f);
                btnSFX.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                btnSFX.gameObject.GetComponentInChildren<Text>().text = "OFF";
            }
            else
            {
                imgSFX.overrideSprite = sprSFXBGM[0];
                imgSFX.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(70.0f, 64.0f);
                btnSFX.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                btnSFX.gameObject.GetComponentInChildren<Text>().text = "ON";
            }

            if (!AppData.bBGM)
            {
                imgBGM.overrideSprite = sprSFXBGM[3];
                imgBGM.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(31.5f, 35.0f);
                btnBGM.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                btnBGM.gameObject.GetComponentInChildren<Text>().text = "OFF";
            }
            else
            {
                imgBGM.overrideSprite = sprSFXBGM[2];
                imgBGM.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(63.0f, 70.0f);
                btnBGM.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                btnBGM.gameObject.GetComponentInChildren<Text>().text = "ON";
            }

            // The selected pad button is fully opaque and the other is drawn at half alpha.
            if (AppData.bMoveVPad)
            {
                btnMovablePad.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                btnFixedPad.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            }
            else if (!AppData.bMoveVPad)
            {
                btnMovablePad.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
                btnFixedPad.gameObject.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }
        }
        else if (nPage == 0)
        {
            TabBody[0].SetActive(true);
            TabBody[1].SetActive(false);
            btnTab[0].image.overrideSprite = sprTab[1];
            btnTab[1].image.overrideSprite = sprTab[0];

            // With push on, the first push button shows sprPush[1] and the second sprPush[0]; with
            // push off the sprites are reversed.
            if (AppData.bPush)
            {
                btnPush[0].image.overrideSprite = sprPush[1];
                btnPush[1].image.overrideSprite = sprPush[0];
            }
            else
            {
                btnPush[0].image.overrideSprite = sprPush[0];
                btnPush[1].image.overrideSprite = sprPush[1];
            }

            // Login states not listed here leave the save button text as it was.
            if (AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_NONE)
            {
                btnSave.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SocialConnect_None");
            }
            else if (AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_ANDROID)
            {
                btnSave.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SocialConnect_AOS");
            }
            else if (AppData.eLoginState == AppData.LOGIN_STATE.LOGIN_IOS)
            {
                btnSave.GetComponentInChildren<Text>().text = LocalizedDiscription.GetDiscript("disc_SocialConnect_IOS");
            }

            txtSocialCaution.text = LocalizedDiscription.GetDiscript("disc_SocialAOS_Caution");

            // The accept link button is only visible for the Korean locale.
            btnAcpt.gameObject.SetActive((LocalizedDiscription.eType == LocalizedDiscription.Local_Type.Local_Kor));
            
        }
    }

    public override void Close()
    {
        base.Close();
    }

}
