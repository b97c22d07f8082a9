/*
 * Sends the player's game-state reads and writes to a set of HTTP endpoints and turns the JSON
 * replies back into the shared AppData, ItemStates, ArchiveDatas, HiddenStatus and
 * CustomADDateUser stores. Each public request method builds an argument dictionary whose "method"
 * entry names the server operation and hands it to Post together with one of the endpoint URL
 * fields. Post serializes the arguments with JsonFx, sends them through WWW inside a coroutine,
 * and calls a success lambda with the reply text or a failure lambda when the transfer errors. The
 * StringTo... parsers either write straight into the shared stores or leave a value in the private
 * Server_Result field, which the caller's Getter reads right after the parser returns. The
 * full-profile save and update methods chain several requests, so each step starts only after the
 * previous one succeeds.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using static UserInventory;
using static PostBox;

/// <summary>
/// Derives from MonoBehaviour because Post and StringToItemDBs start coroutines, so the component's
/// GameObject has to be active for any request to run. Every public method returns at once, and its
/// result arrives later through the callbacks it was given.
/// </summary>
public class ServerlessManager : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this to whichever instance woke last, so a second copy in a later scene
    /// replaces the first one here. Other code reaches the manager through this field.
    /// </summary>
    public static ServerlessManager Instance = null;
    /// <summary>
    /// The endpoint fields are public so they can be set on the component, and all of them start
    /// empty. Post reads the value at the moment a request is made. Several logical areas share one
    /// endpoint, and the "method" argument tells the operations apart.
    /// </summary>
    public string strUserInfomationCtrlURL = string.Empty;
    public string strUserItemInventoryCtrlURL = string.Empty;
    public string strNormalStageSstageCtrlURL = string.Empty;
    public string strRandomShopContentCtrlURL = string.Empty;
    public string strItemTableCtrlURL = string.Empty;
    public string strPostOfficeCtrlURL = string.Empty;
    public string strArchiveCtrlURL = string.Empty;
    public string strCommonCtrlURL = string.Empty;
    public string strDailyCtrlURL = string.Empty;
    public string strSkillCtrlURL = string.Empty;
    public string strPresentInGameCtrlURL = string.Empty;
    public string strServerCheckCtrlURL = string.Empty;
    /// <summary>
    /// ProcCheckTimeOut activates this object once a request has been pending for two seconds with
    /// the popup enabled, and deactivates it when the wait ends. A null reference skips both steps.
    /// </summary>
    public GameObject CautionPopup;
    public GameObject Error;
    /// <summary>
    /// WaitForRequest reads this once when it starts, and Post sets it back to true when any reply
    /// arrives. Setting it to false before a Post therefore hides the caution popup only for
    /// requests that start before the next reply.
    /// </summary>
    public bool bUsingCautionPopup = true;
    /// <summary>
    /// Callback for requests whose reply goes through a parser into Server_Result. It receives that
    /// object, boxed, which is null whenever the reply was "{}", contained "error", or the parser
    /// found nothing to report.
    /// </summary>
    public delegate void Getter (object _arg);
    /// <summary>
    /// Scratch slot shared by every value-producing parser. Each parser writes it and the Getter
    /// reads it inside the same success lambda, so its value only means something during that
    /// callback and may be overwritten by the next reply.
    /// </summary>
    private object Server_Result;

    /// <summary>
    /// Runs before any request method can be called through Instance, so the static reference is
    /// ready as soon as the scene loads.
    /// </summary>
    void Awake ()
    {
        Instance = this;
        // Keeps the GameObject across scene loads, so the coroutines it runs for pending requests
        // are not stopped by a scene change.
        DontDestroyOnLoad (this.gameObject);
    }

    #region 서버 체크

    /// <summary>
    /// Posts to the server-check endpoint with no arguments. _check_on runs when the reply's
    /// "state" is exactly "y". _check_off runs for any other state and also for an empty or "error"
    /// reply. _failed runs only when the transfer itself fails.
    /// </summary>
    public void IsServerCheck (Action _check_on, Action _check_off, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        Post (
            strServerCheckCtrlURL,
            args,
            (str) =>
            {
                // The parser returns false before any JSON parsing for "{}" or error text, so
                // those cases land in _check_off rather than _failed.
                if (StringToServerCheckState (str))
                    _check_on ();
                else
                    _check_off ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Expects a single JSON object, not an array. For example {"state":"y"} gives true, while
    /// {"state":"n"} or {"state":"Y"} give false, because the comparison is an exact,
    /// case-sensitive string match on the converted value.
    /// </summary>
    public bool StringToServerCheckState (string _str)
    {
        bool b = false;

        // Every parser in this class opens with this guard. An empty object, or any reply
        // containing the substring "error" anywhere, is treated as having no data.
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return b;

        Dictionary <string, object> dicJson = JsonReader.Deserialize <Dictionary<string, object>> (_str);
        // Convert.ToString turns a JSON null into an empty string, which then compares as false
        // instead of throwing.
        b = Convert.ToString (dicJson ["state"]).Equals ("y");
        return b;
    }

    #endregion

    #region Delete (회원 탈퇴)

    /// <summary>
    /// Sends both the user ID and the social ID so the server can find the account under either
    /// key. The reply body is ignored, and _after runs for any reply that arrives without a
    /// transfer error.
    /// </summary>
    public void Delete_User (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "DeleteUser");
        // GetDecrypted returns the plain value of the obscured field. The plain string is what
        // goes into the JSON body.
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion

    #region [GET/SET/STRING] UserRecovUserState

    /// <summary>
    /// Reads the recovery flag. StringToUserRecovState stores it in AppData.IsRecovUserState before
    /// _after runs, so _after sees the new value. An empty or error reply leaves the old value in
    /// place and still calls _after.
    /// </summary>
    public void Get_UserRecovState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetRecovUserState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToUserRecovState (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }


    /// <summary>
    /// Writes the current local AppData.IsRecovUserState to the server as the decrypted integer.
    /// Whatever was last loaded or set locally is what gets stored.
    /// </summary>
    public void Set_UserRecovState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "UpdateRecovUserState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("IsRecovUser", AppData.IsRecovUserState.GetDecrypted());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Reads only the first row of a JSON array reply. The reply has to hold at least one row,
    /// because element 0 is indexed directly.
    /// </summary>
    public void StringToUserRecovState (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object> dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];

        // Convert.ToInt32 accepts a JSON number or a numeric string, so the column may arrive as
        // either.
        int IsRecovUser = Convert.ToInt32 (dicJson ["IsRecovUser"]);

        AppData.IsRecovUserState = IsRecovUser;
    }

    #endregion
    #region [Save/Update/Save/Load] UserInfomation
    /// <summary>
    /// First-time save of the whole profile. It sends every profile column under "Save" and, on
    /// success, runs the archive, stage, skill and daily saves in sequence.
    /// </summary>
    public void Save_In_Server_UserInfomation (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        // Set before the "InServer" argument below reads it, so that value is always sent as 1.
        // The flag stays true locally even if this request fails.
        AppData.bIsRegistInServer = true;
        args.Add ("method", "Save");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        // Booleans go out as 1 or 0, and the loaders read them back by comparing with 1, so any
        // other stored value reads as false.
        args.Add ("InServer", AppData.bIsRegistInServer ? 1 : 0);
        args.Add ("Tutorial", AppData.bTutorial ? 1 : 0);
        args.Add ("DelAD", AppData.bDelAD ? 1 : 0);
        args.Add ("AddSkillSlot2", AppData.bAddSkillSlot2 ? 1 : 0);
        args.Add ("OpenSkillADSlot", AppData.bOpenSkillADSlot ? 1 : 0);
        // The enum goes out as its underlying integer. StringToUserInfomation casts the integer
        // straight back, so enum values must not be renumbered.
        args.Add ("PVPRank", (int)AppData.ePVPRanking);
        args.Add ("RankPoint", AppData.nRankPoint.GetDecrypted ());
        args.Add ("Coin", AppData.nCoin.GetDecrypted ());
        args.Add ("Ruby", AppData.nRuby.GetDecrypted ());
        // The "Loon" key carries AppData.nRoon, and the loaders read "Loon" back into nRoon, so
        // the key and the field have to stay paired.
        args.Add ("Loon", AppData.nRoon.GetDecrypted ());
        args.Add ("RevolutionStone", AppData.nRevolutionStone.GetDecrypted ());
        args.Add ("Wins", AppData.nPVPWins.GetDecrypted ());
        args.Add ("Draws", AppData.nPVPDraws.GetDecrypted ());
        args.Add ("Loses", AppData.nPVPLoses.GetDecrypted ());
        args.Add ("StatusPoint", AppData.nStatusPoint.GetDecrypted ());
        args.Add ("StatusAttackPointStep", AppData.nStatusAttackPointStep.GetDecrypted ());
        args.Add ("StatusCriticalStep", AppData.nStatusCriticalStep.GetDecrypted ());
        args.Add ("StatusHPStep", AppData.nStatusHPStep.GetDecrypted ());
        args.Add ("UpgradeRunSpeedStep", AppData.nUpgradeRunSpeedStep.GetDecrypted ());
        // The "UpgradeMPRetentionStep" key carries nUpgradeMpRetentionStep, and the
        // "UpgradeGoldRatioStep" key below carries nUpgradeGoldStep. The loaders use the same
        // pairs in reverse.
        args.Add ("UpgradeMPRetentionStep", AppData.nUpgradeMpRetentionStep.GetDecrypted ());
        args.Add ("UpgradeBlinkCoolStep", AppData.nUpgradeBlinkCoolStep.GetDecrypted ());
        args.Add ("UpgradeGoldRatioStep", AppData.nUpgradeGoldStep.GetDecrypted ());
        args.Add ("UpgradeRangeStep", AppData.nUpgradeRangeStep.GetDecrypted ());
        args.Add ("UpgradeHPPotionStep", AppData.nUpgradeHPPotionStep.GetDecrypted ());
        args.Add ("UpgradeReloadStep", AppData.nUpgradeReloadStep.GetDecrypted ());
        args.Add ("Nickname", AppData.strNickName.GetDecrypted ());
        args.Add ("SkillSlot1", AppData.strSkillSlot1.GetDecrypted ());
        args.Add ("SkillSlot2", AppData.strSkillSlot2.GetDecrypted ());
        args.Add ("SkillSlot3", AppData.strSkillSlot3.GetDecrypted ());
        args.Add ("SkillSlot4", AppData.strSkillSlot4.GetDecrypted ());
        args.Add ("SkillSlot5", AppData.strSkillSlot5.GetDecrypted ());
        args.Add ("SkillSlot6", AppData.strSkillSlot6.GetDecrypted ());
        args.Add ("WeaponSlot", AppData.nWeapon.GetDecrypted ());
        args.Add ("ClothSlot", AppData.nCloth.GetDecrypted ());
        args.Add ("PetSlot", AppData.nPet.GetDecrypted ());
        args.Add ("Weapon_Idx", AppData.nWeapon_Idx.GetDecrypted ());
        args.Add ("Cloth_Idx", AppData.nCloth_Idx.GetDecrypted ());
        args.Add ("Pet_Idx", AppData.nPet_Idx.GetDecrypted ());
        // ObscuredFloat values are decrypted to float before serialization, so JsonFx writes plain
        // numbers.
        args.Add ("DamageToWorldBoss", AppData.fDamageToWorldBoss.GetDecrypted ());
        args.Add ("DamageToLoonGolem", AppData.fDamageToLoonGolem.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());
        args.Add ("WeaponCard", AppData.nWeaponCard.GetDecrypted ());
        args.Add ("ClothCard", AppData.nClothCard.GetDecrypted ());
        args.Add ("PetCard", AppData.nPetCard.GetDecrypted ());
        args.Add ("ClothNormalCard", AppData.nClothNormalCard.GetDecrypted ());
        args.Add ("WeaponNormalCard", AppData.nWeaponNormalCard.GetDecrypted ());
        args.Add ("DailyPackOffset", AppData.nDailyPackOffset.GetDecrypted ());
        args.Add ("OpenPackageState", AppData.nOpenPackageState.GetDecrypted ());
        // The date is first formatted as yyyy-MM-dd HH:mm:ss and then passed through
        // AppData.FuckingDateFormat. The profile loaders shift dates read from the server back
        // nine hours, so the form sent and the form loaded are not the same text.
        args.Add ("LobbyDoubleGoldDate", AppData.FuckingDateFormat (AppData.Lobby_Double_Gold_Date.ToString ("yyyy-MM-dd HH:mm:ss")));
        args.Add ("DailyPackState", AppData.strDailyPackState.GetDecrypted ());
        // Here the stored previous-pack date string goes straight to FuckingDateFormat.
        // Update_To_Server_UserInfomation instead re-parses it with DateTime.Parse and re-formats
        // it.
        args.Add ("DailyPackPrevGetDate", AppData.FuckingDateFormat (AppData.strDailyPackPrevGetDate.GetDecrypted ()));
        args.Add ("CurrOffGoldCount", AppData.nCurrOffGoldCount.GetDecrypted ());
        args.Add ("MaxOffGoldCount", AppData.nMaxOffGoldCount.GetDecrypted ());
        args.Add ("CreateDate", AppData.FuckingDateFormat (AppData.strCreateDate.GetDecrypted ()));

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                // The nested chain runs archive states, archive params, stage clears, skill states
                // and then the daily state. A failure at any step calls _failed and skips the
                // remaining steps, and _after runs only after all five follow-up requests succeed.
                Insert_In_Server_UserArchiveStates (() => {
                        Insert_In_Server_UserArchiveParams (() => {
                                Save_In_Server_NormalStageClear (() => {
                                        Insert_In_Server_UserSkillState (() => {
                                                // Set_To_Server_DailyState is the last link in the
                                                // chain, and it receives the caller's own _after and
                                                // _failed directly.
                                                Set_To_Server_DailyState (_after, _failed);
                                            }, _failed);
                                    }, _failed);
                            }, _failed);
                    }, _failed);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    /// <summary>
    /// Encodes stage progress as one character per stage, stage 1 first, up to
    /// AppData.nMaxStageNum. For example, three stages in states 1, 2 and 0 give "120".
    /// StringToNormalStageClear reads one character per stage, so each state must stay a single
    /// digit to round-trip.
    /// </summary>
    public void Save_In_Server_NormalStageClear (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        string s = string.Empty;
        // Stage numbers are 1-based, so loop index i reads stage i + 1. Repeated string
        // concatenation builds a new string on each step, which grows linearly with the stage
        // count.
        for (int i = 0; i < AppData.nMaxStageNum; i++)
            s += string.Format ("{0}", AppData.GetStageState (i + 1));
        // Uses the same endpoint as Update_To_Server_NormalStageClear, and the two requests differ
        // only in "Save" versus "Update".
        args.Add ("method", "Save");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("State", s);

        Post (
            strNormalStageSstageCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    #endregion
    #region [Insert] UserInventory & UserArchive
    /// <summary>
    /// Sends the whole local inventory, ItemStates.liInven, as Param_Cell rows under
    /// InsertItemInInventory. Each row's UserID comes from its cell rather than from AppData, and
    /// no top-level user ID is sent.
    /// </summary>
    public void Insert_In_Server_UserInventory (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<Param_Cell> items = new List<Param_Cell> ();

        // Copies the cell fields into fresh Param_Cell objects, so the local list is not handed to
        // the serializer.
        for (int i = 0; i < ItemStates.liInven.Count; i++) {
            items.Add (new Param_Cell(){
                    UserID = ItemStates.liInven [i].UserID,
                    ItemIdx = ItemStates.liInven [i].nIdx,
                    ItemID = ItemStates.liInven [i].nID,
                    ItemUpgrade = ItemStates.liInven [i].Upgrade,
                    ItemCount = ItemStates.liInven [i].nCount,
                    ItemCritical = ItemStates.liInven [i].Critical,
                    ItemGetDate = ItemStates.liInven [i].dtGet
                });
        }

        // Sorts by ItemIdx into a new list and leaves ItemStates.liInven in its own order. OrderBy
        // is stable, so cells with equal indexes keep their relative order.
        items = items.OrderBy (c => c.ItemIdx).ToList ();

        args.Add ("method", "InsertItemInInventory");
        // Post serializes this list as a JSON array of objects, one per cell, named after the
        // Param_Cell members.
        args.Add ("Items", items);

        Post (
            strUserItemInventoryCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Builds the same payload shape as Insert_In_Server_UserInventory, but only from the given
    /// cells. An empty list still posts, with an empty Items array, and both callbacks are
    /// optional.
    /// </summary>
    public void Insert_In_Server_UserInventory_Range (List <Inventory.InventoryCell> _cells, ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<Param_Cell> items = new List<Param_Cell> ();

        for (int i = 0; i < _cells.Count; i++) {
            items.Add (new Param_Cell(){
                    UserID = _cells [i].UserID,
                    ItemIdx = _cells [i].nIdx,
                    ItemID = _cells [i].nID,
                    ItemUpgrade = _cells [i].Upgrade,
                    ItemCount = _cells [i].nCount,
                    ItemCritical = _cells [i].Critical,
                    ItemGetDate = _cells [i].dtGet
                });
        }

        // Sorted by ItemIdx as in the full insert, so the server receives rows in index order
        // whatever order the caller passed.
        items = items.OrderBy (c => c.ItemIdx).ToList ();

        args.Add ("method", "InsertItemInInventory");
        args.Add ("Items", items);

        Post (
            strUserItemInventoryCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Single-cell form. It wraps the cell in a one-element list so the server receives the same
    /// Items array shape as the bulk inserts, and no sort is needed.
    /// </summary>
    public void Insert_In_Server_UserInventoryCell (Inventory.InventoryCell _cell, ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<Param_Cell> items = new List<Param_Cell> ();

        items.Add (new Param_Cell(){
                UserID = _cell.UserID,
                ItemIdx = _cell.nIdx,
                ItemID = _cell.nID,
                ItemUpgrade = _cell.Upgrade,
                ItemCount = _cell.nCount,
                ItemCritical = _cell.Critical,
                ItemGetDate = _cell.dtGet
            });

        args.Add ("method", "InsertItemInInventory");
        args.Add ("Items", items);

        Post (
            strUserItemInventoryCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Concatenates each achievement's nState as one character, reading keys 1 through
    /// dicArchs.Count in key order. For example, states 1, 0 and 2 for keys 1 to 3 give "102".
    /// </summary>
    public void Insert_In_Server_UserArchiveStates (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string cat = string.Empty;
        // Indexes the dictionary by i + 1, so its keys are expected to be the consecutive integers
        // 1 to Count. A missing key throws KeyNotFoundException.
        for (int i = 0; i < ArchiveDatas.dicArchs.Count; i++) {
            ArchiveDatas.ArchiveData data = ArchiveDatas.dicArchs [i + 1];
            // A null entry adds no character. StringToUserArchiveStates maps string position i
            // back to key i + 1.
            if (null != data)
                cat += string.Format ("{0}", data.nState);
        }

        args.Add ("method", "InsertUserArchiveStates");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("State", cat);

        Post (
            strArchiveCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Serializes the counters named in ArchiveDatas.strArchiveParams as name:value pairs joined by
    /// commas, in array order. For example, names A and B with values 3 and 5 give "A:3,B:5".
    /// </summary>
    public void Insert_In_Server_UserArchiveParams (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string Params = string.Empty;
        for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++) {
            string name = ArchiveDatas.strArchiveParams[i];
            // Every name in strArchiveParams has to exist in dicArchiveParams already, because the
            // indexer throws for an unknown key.
            int value = ArchiveDatas.dicArchiveParams[name];
            
            Params += string.Format ("{0}:{1}", name, value);
            
            // A comma goes only between items, so there is no trailing separator, and
            // StringToUserArchiveParams splits on the comma again when loading.
            if (i < (ArchiveDatas.strArchiveParams.Length - 1))
                Params += ",";
        }


        args.Add ("method", "InsertUserArchiveParams");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("ArchiveParams", Params);

        Post (
            strArchiveCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region InsertIAPReceipts

    /// <summary>
    /// Reads each receipt array by position: 0 is the product ID, 1 the purchase date and 2 the
    /// transaction ID. An empty list returns at once without posting and without calling _after or
    /// _failed.
    /// </summary>
    public void Insert_In_Server_UserIAPReceipts (List <string []> _receipts, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        // Note that callers waiting on either callback get neither when the list is empty.
        if (_receipts.Count <= 0)
            return;

        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<Receipt_Cell> items = new List<Receipt_Cell> ();

        for (int i = 0; i < _receipts.Count; i++) {
            // The user ID comes from AppData rather than from the receipt. Each array needs at
            // least three elements, or indexing throws.
            items.Add (new Receipt_Cell(){
                    UserID = AppData.strUserID.GetDecrypted (),
                    ProductID = _receipts [i] [0],
                    PurchaseDate = _receipts [i] [1],
                    TransactionID = _receipts [i] [2]
                });
        }

        args.Add ("method", "AddIAPReceipts");
        args.Add ("Items", items);

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region 펫

    /// <summary>
    /// Posts one pet's full stat block under InsertPetInfo with the name given.
    /// Update_To_Server_UserPetInfo and Upsert_To_Server_UserPetInfo send the same fields and
    /// differ only in the method name.
    /// </summary>
    public void Insert_In_Server_UserPetInfo (string _name, PetDB.PetDatas.PetData _data, ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "InsertPetInfo");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("PetName", _name);
        args.Add ("PetType", _data.nType);
        args.Add ("PetLevel", _data.nLevel);
        args.Add ("PetStep", _data.nStep);
        args.Add ("PetAddAttackStep", _data.nAddAttackStep);
        args.Add ("PetAddNormalRatioStep", _data.nAddNormalRatioStep);
        args.Add ("PetAddCooldownStep", _data.nAddCooldownStep);
        args.Add ("PetNormalRatio", _data.fNormalRatio);
        args.Add ("PetSkillRatio", _data.fSkillRatio);
        args.Add ("PetSkillRatioStep", _data.fSkillRatioStep);
        args.Add ("PetCooltime", _data.fCooltime);
        args.Add ("PetCooltimeStep", _data.fCooltimeStep);
        args.Add ("PetNext", _data.strNext);
        args.Add ("PetSkillName", _data.strSkill);
        args.Add ("PetSkillDst", _data.strSkillDst);

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Builds name/date pairs for every name in CustomADDateUser.strADDateName, joined by commas,
    /// with each date as yyyy-MM-dd HH:mm:ss. For example, names X and Y give
    /// "X/&lt;date&gt;,Y/&lt;date&gt;".
    /// </summary>
    public void Insert_In_Server_UserADDate (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string cat = string.Empty;
        for (int i = 0; i < CustomADDateUser.strADDateName.Length; i++) {
            string name = CustomADDateUser.strADDateName[i];
            DateTime date = CustomADDateUser.Instance.Get (name);
            // A slash separates the name from the date because the date text contains a space and
            // colons. StringToUserADDate splits on commas, then on '/', and parses the second
            // part.
            cat += string.Format ("{0}/{1}", name, date.ToString ("yyyy-MM-dd HH:mm:ss"));
            
            // The comma goes only between pairs, so the string has no trailing separator.
            if (i < (CustomADDateUser.strADDateName.Length - 1))
                cat += ",";
        }

        args.Add ("method", "InsertADDate");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Params", cat);

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Collects every inventory cell whose item data is of type Item_Pet, looks up each pet's stats
    /// by the item's name, and posts them together under InsertPetInfos. With no pets it skips the
    /// request and calls _failed.
    /// </summary>
    public void Insert_In_Server_UserPetInfos (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<PetInfo_Cell> items = new List<PetInfo_Cell> ();

        // The filter is lazy, so AppData.GetItemData runs for each cell when ToList enumerates
        // below. GetItemData is called for every cell in liInven, not only for pets.
        var results = ItemStates.liInven.Where (c => AppData.GetItemData (c.nID).eType == ItemData.ItemType.Item_Pet);
        if (null != results) {
            var liPets = results.ToList ();
            if (liPets.Count > 0) {
                for (int i = 0; i < liPets.Count; i++) {

                    // Pet data is looked up by the item name. The name in the item table has to
                    // match the key that AppData.GetPetInfo uses.
                    string name = (string)AppData.GetItemData (liPets [i].nID).strName;
                    PetDB.PetDatas.PetData data = AppData.GetPetInfo (name);

                    // One row per pet cell. Two cells of the same pet item therefore send two rows
                    // with identical stats.
                    items.Add (new PetInfo_Cell(){
                            UserID = liPets [i].UserID,
                            PetName = name,
                            PetType = data.nType,
                            PetLevel = data.nLevel,
                            PetStep = data.nStep,
                            PetAddAttackStep = data.nAddAttackStep,
                            PetAddNormalRatioStep = data.nAddNormalRatioStep,
                            PetAddCooldownStep = data.nAddCooldownStep,
                            PetNormalRatio = data.fNormalRatio,
                            PetSkillRatio = data.fSkillRatio,
                            PetSkillRatioStep = data.fSkillRatioStep,
                            PetCooltime = data.fCooltime,
                            PetCooltimeStep = data.fCooltimeStep,
                            PetNext = data.strNext,
                            PetSkillName = data.strSkill,
                            PetSkillDst = data.strSkillDst
                        });
                }

                args.Add ("method", "InsertPetInfos");
                args.Add ("Items", items);

                Post (
                    strUserInfomationCtrlURL,
                    args,
                    (str) =>
                    {
                        if (_after != null)
                            _after ();
                    },
                    () =>
                    {
                        if (_failed != null)
                            _failed ();
                    }
                );
            }
            else {
                // An empty pet list is reported through _failed, so callers cannot tell "no pets"
                // apart from a transfer failure.
                if (_failed != null)
                    _failed ();
            }
        }
    }

    #endregion
    #region [Insert] UserSkillState
    /// <summary>
    /// Packs skill states into four five-character strings, one per element, in a fixed skill order
    /// that StringToUserSkillState reads back by position. For example, Fire states 1, 1, 0, 0, 0
    /// send "11000".
    /// </summary>
    public void Insert_In_Server_UserSkillState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string Fire = string.Empty;
        string Water = string.Empty;
        string Lighting = string.Empty;
        string Wind = string.Empty;

        // The order inside each list is the wire format. Reordering a list here without changing
        // the matching SetSkillState calls in StringToUserSkillState would swap skill states on
        // the next load.
        List <int> FireSkills = new List<int> () { 
            AppData.GetSkillState ("FireBolt"),
            AppData.GetSkillState ("FireBall"),
            AppData.GetSkillState ("FireArrow"),
            AppData.GetSkillState ("FireWall"),
            AppData.GetSkillState ("FireExplosion"),
        };

        List <int> WaterSkills = new List<int> () { 
            AppData.GetSkillState ("IceBolt"),
            AppData.GetSkillState ("IceArrow"),
            AppData.GetSkillState ("WaterShield"),
            AppData.GetSkillState ("IceStrike"),
            AppData.GetSkillState ("FrostField"),
        };

        List <int> LightingSkills = new List<int> () { 
            AppData.GetSkillState ("LightingBolt"),
            AppData.GetSkillState ("LightingBall"),
            AppData.GetSkillState ("ChainLighting"),
            AppData.GetSkillState ("ElectricShower"),
            AppData.GetSkillState ("ElectricBlast"),
        };

        List <int> WindSkills = new List<int> () { 
            AppData.GetSkillState ("AirGun"),
            AppData.GetSkillState ("WindBlade"),
            AppData.GetSkillState ("BlowAttack"),
            AppData.GetSkillState ("WindCutter"),
            AppData.GetSkillState ("Accelerate"),
        };

        // Each state is written as its decimal text. The reader takes exactly one character per
        // skill, so every state has to stay a single digit.
        for (int i = 0, max = 5; i < max; i++) {
            Fire += string.Format ("{0}", FireSkills [i]);
            Water += string.Format ("{0}", WaterSkills [i]);
            Lighting += string.Format ("{0}", LightingSkills [i]);
            Wind += string.Format ("{0}", WindSkills [i]);
        }

        // Sent under "Save" here, while Update_To_Server_UserSkillState sends the same four
        // strings under "Update".
        args.Add ("method", "Save");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("FireSkills", Fire);
        args.Add ("WaterSkills", Water);
        args.Add ("LightingSkills", Lighting);
        args.Add ("WindSkills", Wind);

        Post (
            strSkillCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region [Insert] UserHiddenStatusState

    /// <summary>
    /// Serializes every entry of HiddenStatus.Instance.dicStatus as key:value, with commas between
    /// entries, in the dictionary's enumeration order. Keys and values are decrypted first. The
    /// float is formatted with the current culture, and StringToHiddenStatusState reads it back
    /// with float.Parse.
    /// </summary>
    public void Insert_In_Server_UserHiddenStatusState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string s = string.Empty;
        int nCnt = 0;
        foreach (KeyValuePair <ObscuredString, HiddenStatus.StatusData> p in HiddenStatus.Instance.dicStatus) {
            string strKey = p.Key.GetDecrypted ();
            float fValue = p.Value.fValue.GetDecrypted ();
            // For example, key A with value 1.5 and key B with value 2 give "A:1.5,B:2" under an
            // invariant-style culture.
            string str = string.Format ("{0}:{1}", strKey, fValue);
            s += str;
            // nCnt counts entries so that no comma is added after the last one.
            if (nCnt < HiddenStatus.Instance.dicStatus.Count - 1)
                s += ",";
            nCnt++;
        }

        args.Add ("method", "SaveHiddenStatusState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("States", s);

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region [Insert] UserPostBox
    /// <summary>
    /// Sends every post in AppData.liPosts, read or unread, as Post_Cell rows. bRecv becomes IsRecv
    /// 1 or 0, and the rows are ordered by parsed RecvDate.
    /// </summary>
    public void Insert_In_Server_UserPostBox (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<Post_Cell> items = new List<Post_Cell> ();

        foreach (KeyValuePair <DateTime, PostBox.PostDatas.PostData> p in AppData.liPosts) {
            items.Add (new Post_Cell(){
                    IsRecv = (p.Value.bRecv ? 1 : 0),
                    Sender = p.Value.strSender,
                    Reciver = p.Value.strReciver,
                    Body = p.Value.strBody,
                    Present = p.Value.present,
                    RecvDate = p.Value.RecvTime,
                    MaxDate = p.Value.MaxTime
                });
        }

        // RecvDate is stored as text, so it is parsed for the sort. A value that DateTime.Parse
        // cannot read throws here, before any request is sent.
        items = items.OrderBy (c => DateTime.Parse (c.RecvDate)).ToList ();

        args.Add ("method", "InsertUserPostBox");
        args.Add ("Items", items);

        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends only the last pair that enumerating AppData.liPosts yields, found by counting
    /// positions. An empty liPosts posts an empty Items array.
    /// </summary>
    public void Insert_In_Server_UserPostBoxLasted (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<Post_Cell> items = new List<Post_Cell> ();

        int nCnt = 0;
        foreach (KeyValuePair <DateTime, PostBox.PostDatas.PostData> p in AppData.liPosts) {

            // Count - 1 is the last position. Only the pair at that position is turned into a row.
            if (nCnt == AppData.liPosts.Count - 1) {
                items.Add (new Post_Cell(){
                        IsRecv = (p.Value.bRecv ? 1 : 0),
                        Sender = p.Value.strSender,
                        Reciver = p.Value.strReciver,
                        Body = p.Value.strBody,
                        Present = p.Value.present,
                        RecvDate = p.Value.RecvTime,
                        MaxDate = p.Value.MaxTime
                    });
            }

            nCnt++;
        }

        args.Add ("method", "InsertUserPostBox");
        args.Add ("Items", items);

        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    #endregion
    #region [Insert] UserDeleteLog
    /// <summary>
    /// Logs a coupon use with the user ID and the current GameTime formatted yyyy-MM-dd HH:mm:ss.
    /// The reply is ignored.
    /// </summary>
    public void Insert_In_Server_UseCouponLog (string _coupon, ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "LogCoupon");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Coupon", _coupon);
        args.Add ("UseDate", GameTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"));

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends only the ID, nickname and login passed in, and reads nothing from AppData, so it works
    /// with values the caller captured at any time.
    /// </summary>
    public void Insert_In_Server_UserDeletedLog (string _id, string _nick, string _login, ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "LogDeletedUser");
        args.Add ("UserID", _id);
        args.Add ("Nickname", _nick);
        args.Add ("Login", _login);

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    #endregion
    #region [Delete] UserInventory & UserPostBox & PostList
    /// <summary>
    /// Asks the inventory endpoint to delete every row for the current user. The local ItemStates
    /// list is not changed.
    /// </summary>
    public void Delete_In_Server_UserInventory (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "DeleteInventory");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strUserItemInventoryCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Identifies the row by both item ID and item index, and sends no other cell fields.
    /// </summary>
    public void Delete_In_Server_UserInventoryCell (Inventory.InventoryCell _cell, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "DeleteItemInInventory");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("ItemID", _cell.nID);
        args.Add ("ItemIdx", _cell.nIdx);

        Post (
            strUserItemInventoryCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Deletes the stored post box for the current user on the post-office endpoint.
    /// AppData.liPosts is not changed here.
    /// </summary>
    public void Delete_In_Server_UserPostBox (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "DelUserPostBox");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends DelMyPost for the current user and ignores the reply body.
    /// </summary>
    public void Delete_In_Server_MyPostList (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "DelMyPost");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    /// <summary>
    /// Sends DelReLocalDailyState to the daily endpoint. Check_To_Server_ReLocalDailyState asks the
    /// same endpoint whether such a state exists.
    /// </summary>
    public void Delete_In_Server_ReLocalDailyState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "DelReLocalDailyState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        
        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    #endregion
    #region [Update(Alone)] UserInfomation, NormalStageClear, ArchiveStates, ArchiveParams, DailyState
    /// <summary>
    /// Sends the full profile under "Update" with the same keys as the Save request. The
    /// differences are that InServer reflects the current flag instead of being forced to true, and
    /// that the previous-pack date is re-parsed.
    /// </summary>
    public void Update_To_Server_UserInfomation (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        // Parsed before any argument is added, so a stored previous-pack date that DateTime.Parse
        // cannot read throws here and nothing is sent. Re-formatting normalizes the date to
        // yyyy-MM-dd HH:mm:ss.
        DateTime prevDate = DateTime.Parse (AppData.strDailyPackPrevGetDate.GetDecrypted ());
        
        args.Add ("method", "Update");
        args.Add ("InServer", AppData.bIsRegistInServer ? 1 : 0);
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Tutorial", AppData.bTutorial ? 1 : 0);
        args.Add ("DelAD", AppData.bDelAD ? 1 : 0);
        args.Add ("AddSkillSlot2", AppData.bAddSkillSlot2 ? 1 : 0);
        args.Add ("OpenSkillADSlot", AppData.bOpenSkillADSlot ? 1 : 0);
        args.Add ("PVPRank", (int)AppData.ePVPRanking);
        args.Add ("RankPoint", AppData.nRankPoint.GetDecrypted ());
        args.Add ("Coin", AppData.nCoin.GetDecrypted ());
        args.Add ("Ruby", AppData.nRuby.GetDecrypted ());
        args.Add ("Loon", AppData.nRoon.GetDecrypted ());
        args.Add ("RevolutionStone", AppData.nRevolutionStone.GetDecrypted ());
        args.Add ("Wins", AppData.nPVPWins.GetDecrypted ());
        args.Add ("Draws", AppData.nPVPDraws.GetDecrypted ());
        args.Add ("Loses", AppData.nPVPLoses.GetDecrypted ());
        args.Add ("StatusPoint", AppData.nStatusPoint.GetDecrypted ());
        args.Add ("StatusAttackPointStep", AppData.nStatusAttackPointStep.GetDecrypted ());
        args.Add ("StatusCriticalStep", AppData.nStatusCriticalStep.GetDecrypted ());
        args.Add ("StatusHPStep", AppData.nStatusHPStep.GetDecrypted ());
        args.Add ("UpgradeRunSpeedStep", AppData.nUpgradeRunSpeedStep.GetDecrypted ());
        args.Add ("UpgradeMPRetentionStep", AppData.nUpgradeMpRetentionStep.GetDecrypted ());
        args.Add ("UpgradeBlinkCoolStep", AppData.nUpgradeBlinkCoolStep.GetDecrypted ());
        args.Add ("UpgradeGoldRatioStep", AppData.nUpgradeGoldStep.GetDecrypted ());
        args.Add ("UpgradeRangeStep", AppData.nUpgradeRangeStep.GetDecrypted ());
        args.Add ("UpgradeHPPotionStep", AppData.nUpgradeHPPotionStep.GetDecrypted ());
        args.Add ("UpgradeReloadStep", AppData.nUpgradeReloadStep.GetDecrypted ());
        args.Add ("Nickname", AppData.strNickName.GetDecrypted ());
        args.Add ("SkillSlot1", AppData.strSkillSlot1.GetDecrypted ());
        args.Add ("SkillSlot2", AppData.strSkillSlot2.GetDecrypted ());
        args.Add ("SkillSlot3", AppData.strSkillSlot3.GetDecrypted ());
        args.Add ("SkillSlot4", AppData.strSkillSlot4.GetDecrypted ());
        args.Add ("SkillSlot5", AppData.strSkillSlot5.GetDecrypted ());
        args.Add ("SkillSlot6", AppData.strSkillSlot6.GetDecrypted ());
        args.Add ("WeaponSlot", AppData.nWeapon.GetDecrypted ());
        args.Add ("ClothSlot", AppData.nCloth.GetDecrypted ());
        args.Add ("PetSlot", AppData.nPet.GetDecrypted ());
        args.Add ("Weapon_Idx", AppData.nWeapon_Idx.GetDecrypted ());
        args.Add ("Cloth_Idx", AppData.nCloth_Idx.GetDecrypted ());
        args.Add ("Pet_Idx", AppData.nPet_Idx.GetDecrypted ());
        args.Add ("DamageToWorldBoss", AppData.fDamageToWorldBoss.GetDecrypted ());
        args.Add ("DamageToLoonGolem", AppData.fDamageToLoonGolem.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());
        args.Add ("WeaponCard", AppData.nWeaponCard.GetDecrypted ());
        args.Add ("ClothCard", AppData.nClothCard.GetDecrypted ());
        args.Add ("PetCard", AppData.nPetCard.GetDecrypted ());
        args.Add ("ClothNormalCard", AppData.nClothNormalCard.GetDecrypted ());
        args.Add ("WeaponNormalCard", AppData.nWeaponNormalCard.GetDecrypted ());
        args.Add ("DailyPackOffset", AppData.nDailyPackOffset.GetDecrypted ());
        args.Add ("OpenPackageState", AppData.nOpenPackageState.GetDecrypted ());
        args.Add ("LobbyDoubleGoldDate", AppData.FuckingDateFormat (AppData.Lobby_Double_Gold_Date.ToString ("yyyy-MM-dd HH:mm:ss")));
        args.Add ("DailyPackState", AppData.strDailyPackState.GetDecrypted ());
        // Sends the re-formatted prevDate text rather than passing the raw string through
        // FuckingDateFormat as the Save path does.
        args.Add ("DailyPackPrevGetDate", prevDate.ToString ("yyyy-MM-dd HH:mm:ss"));
        args.Add ("CurrOffGoldCount", AppData.nCurrOffGoldCount.GetDecrypted ());
        args.Add ("MaxOffGoldCount", AppData.nMaxOffGoldCount.GetDecrypted ());
        args.Add ("CreateDate", AppData.FuckingDateFormat (AppData.strCreateDate.GetDecrypted ()));

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Update counterpart of the save chain. The order is profile, archive states, archive params,
    /// stage clears, skill states and then the daily state. A failure at any step calls _failed
    /// once and skips the steps after it.
    /// </summary>
    public void Update_In_Server_UserInfomation (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Update_To_Server_UserInfomation (() =>
            {
                Update_To_Server_UserArchiveStates (() =>
                    {
                        Update_To_Server_UserArchiveParams (() =>
                            {
                                Update_To_Server_NormalStageClear (() =>
                                    {
                                        Update_To_Server_UserSkillState (() =>
                                            {
                                                // Uses Update_To_Server_DailyState, whereas the save
                                                // chain ends with Set_To_Server_DailyState.
                                                Update_To_Server_DailyState (_after, _failed);
                                            }, _failed);
                                    }, _failed);
                            }, _failed);
                    }, _failed);
            }, () =>
            {
                if (_failed != null)
                    _failed ();
            });
    }

    /// <summary>
    /// Partial update under UpdateBooleans that sends the five flags as 1 or 0, plus the user ID
    /// and social ID.
    /// </summary>
    public void Update_To_Server_Booleans (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdateBooleans");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("InServer", AppData.bIsRegistInServer ? 1 : 0);
        args.Add ("Tutorial", AppData.bTutorial ? 1 : 0);
        args.Add ("DelAD", AppData.bDelAD ? 1 : 0);
        args.Add ("AddSkillSlot2", AppData.bAddSkillSlot2 ? 1 : 0);
        args.Add ("OpenSkillADSlot", AppData.bOpenSkillADSlot ? 1 : 0);
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends only the equipped weapon, cloth and pet values and their inventory indexes, plus the
    /// IDs.
    /// </summary>
    public void Update_To_Server_ItemSlots (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdateItemSlot");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("WeaponSlot", AppData.nWeapon.GetDecrypted ());
        args.Add ("ClothSlot", AppData.nCloth.GetDecrypted ());
        args.Add ("PetSlot", AppData.nPet.GetDecrypted ());
        args.Add ("Weapon_Idx", AppData.nWeapon_Idx.GetDecrypted ());
        args.Add ("Cloth_Idx", AppData.nCloth_Idx.GetDecrypted ());
        args.Add ("Pet_Idx", AppData.nPet_Idx.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends the six skill slot strings and the IDs under UpdateSkillSlot.
    /// </summary>
    public void Update_To_Server_SkillSlots (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdateSkillSlot");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("SkillSlot1", AppData.strSkillSlot1.GetDecrypted ());
        args.Add ("SkillSlot2", AppData.strSkillSlot2.GetDecrypted ());
        args.Add ("SkillSlot3", AppData.strSkillSlot3.GetDecrypted ());
        args.Add ("SkillSlot4", AppData.strSkillSlot4.GetDecrypted ());
        args.Add ("SkillSlot5", AppData.strSkillSlot5.GetDecrypted ());
        args.Add ("SkillSlot6", AppData.strSkillSlot6.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends currencies, card counts and the off-gold counters under UpdateCurrency. The "Loon" key
    /// again carries nRoon.
    /// </summary>
    public void Update_To_Server_UserCurrency (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdateCurrency");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Coin", AppData.nCoin.GetDecrypted ());
        args.Add ("Ruby", AppData.nRuby.GetDecrypted ());
        args.Add ("Loon", AppData.nRoon.GetDecrypted ());
        args.Add ("RevolutionStone", AppData.nRevolutionStone.GetDecrypted ());
        args.Add ("WeaponCard", AppData.nWeaponCard.GetDecrypted ());
        args.Add ("ClothCard", AppData.nClothCard.GetDecrypted ());
        args.Add ("PetCard", AppData.nPetCard.GetDecrypted ());
        args.Add ("ClothNormalCard", AppData.nClothNormalCard.GetDecrypted ());
        args.Add ("WeaponNormalCard", AppData.nWeaponNormalCard.GetDecrypted ());
        args.Add ("CurrOffGoldCount", AppData.nCurrOffGoldCount.GetDecrypted ());
        args.Add ("MaxOffGoldCount", AppData.nMaxOffGoldCount.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends the status point and every status and upgrade step under UpdatePoint, using the same
    /// key-to-field pairs as the full save.
    /// </summary>
    public void Update_To_Server_UserPoints (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdatePoint");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("StatusPoint", AppData.nStatusPoint.GetDecrypted ());
        args.Add ("StatusAttackPointStep", AppData.nStatusAttackPointStep.GetDecrypted ());
        args.Add ("StatusCriticalStep", AppData.nStatusCriticalStep.GetDecrypted ());
        args.Add ("StatusHPStep", AppData.nStatusHPStep.GetDecrypted ());
        args.Add ("UpgradeRunSpeedStep", AppData.nUpgradeRunSpeedStep.GetDecrypted ());
        args.Add ("UpgradeMPRetentionStep", AppData.nUpgradeMpRetentionStep.GetDecrypted ());
        args.Add ("UpgradeBlinkCoolStep", AppData.nUpgradeBlinkCoolStep.GetDecrypted ());
        args.Add ("UpgradeGoldRatioStep", AppData.nUpgradeGoldStep.GetDecrypted ());
        args.Add ("UpgradeRangeStep", AppData.nUpgradeRangeStep.GetDecrypted ());
        args.Add ("UpgradeHPPotionStep", AppData.nUpgradeHPPotionStep.GetDecrypted ());
        args.Add ("UpgradeReloadStep", AppData.nUpgradeReloadStep.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends the package and daily-pack fields under UpdatePackage, together with the nickname and
    /// IDs.
    /// </summary>
    public void Update_To_Server_UserPackage (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        // Parsed up front, as in Update_To_Server_UserInfomation. An unreadable stored date throws
        // before anything is sent.
        DateTime prevDate = DateTime.Parse (AppData.strDailyPackPrevGetDate.GetDecrypted ());

        args.Add ("method", "UpdatePackage");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Nickname", AppData.strNickName.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());
        args.Add ("DailyPackOffset", AppData.nDailyPackOffset.GetDecrypted ());
        args.Add ("OpenPackageState", AppData.nOpenPackageState.GetDecrypted ());
        args.Add ("LobbyDoubleGoldDate", AppData.FuckingDateFormat (AppData.Lobby_Double_Gold_Date.ToString ("yyyy-MM-dd HH:mm:ss")));
        args.Add ("DailyPackState", AppData.strDailyPackState.GetDecrypted ());
        args.Add ("DailyPackPrevGetDate", prevDate.ToString ("yyyy-MM-dd HH:mm:ss"));

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends the nickname, social ID and creation date. The creation date goes through
    /// FuckingDateFormat like the other date columns.
    /// </summary>
    public void Update_To_Server_UserString (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdateString");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Nickname", AppData.strNickName.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());
        args.Add ("CreateDate", AppData.FuckingDateFormat (AppData.strCreateDate.GetDecrypted ()));

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends both damage totals as decrypted floats, with the user ID and social ID.
    /// </summary>
    public void Update_To_Server_UserDamage (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdateDamage");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("DamageToWorldBoss", AppData.fDamageToWorldBoss.GetDecrypted ());
        args.Add ("DamageToLoonGolem", AppData.fDamageToLoonGolem.GetDecrypted ());
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Uses the same one-character-per-stage encoding as Save_In_Server_NormalStageClear, sent
    /// under "Update".
    /// </summary>
    public void Update_To_Server_NormalStageClear (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        string s = string.Empty;
        for (int i = 0; i < AppData.nMaxStageNum; i++)
            s += string.Format ("{0}", AppData.GetStageState (i + 1));
        args.Add ("method", "Update");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("State", s);

        Post (
            strNormalStageSstageCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Stamps AppData.strPrevGamePostCheckDate with GameTime.Now before sending.
    /// StringToGamePostList then skips posts created at or before this moment. The local stamp is
    /// kept even if the request fails.
    /// </summary>
    public void Update_To_Server_PostOfficeCheckDate (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        AppData.strPrevGamePostCheckDate = (ObscuredString)GameTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
        args.Add ("method", "UpdateUserPostCheck");
        args.Add ("PrevPostOfficeDate", AppData.strPrevGamePostCheckDate.GetDecrypted ());
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        
        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends the whole local inventory, sorted by ItemIdx, under RefleshInventory. Unlike the
    /// insert methods it also sends the user ID at the top level.
    /// </summary>
    public void Update_To_Server_UserInventory (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<Param_Cell> items = new List<Param_Cell> ();

        for (int i = 0; i < ItemStates.liInven.Count; i++) {
            items.Add (new Param_Cell(){
                    UserID = ItemStates.liInven [i].UserID,
                    ItemIdx = ItemStates.liInven [i].nIdx,
                    ItemID = ItemStates.liInven [i].nID,
                    ItemUpgrade = ItemStates.liInven [i].Upgrade,
                    ItemCount = ItemStates.liInven [i].nCount,
                    ItemCritical = ItemStates.liInven [i].Critical,
                    ItemGetDate = ItemStates.liInven [i].dtGet
                });
        }

        items = items.OrderBy (c => c.ItemIdx).ToList ();

        args.Add ("method", "RefleshInventory");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Items", items);

        Post (
            strUserItemInventoryCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends one cell's fields flat rather than as an Items list. ItemID and ItemIdx pick the row,
    /// and the other fields carry the new values.
    /// </summary>
    public void Update_To_Server_UserInventoryCell (Inventory.InventoryCell _cell, ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdateInventory");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("ItemID", _cell.nID);
        args.Add ("ItemIdx", _cell.nIdx);
        args.Add ("ItemUpgrade", _cell.Upgrade);
        args.Add ("ItemCount", _cell.nCount);
        args.Add ("ItemCritical", _cell.Critical);
        args.Add ("ItemGetDate", _cell.dtGet);

        Post (
            strUserItemInventoryCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Uses the same encoding as Insert_In_Server_UserArchiveStates and also caches the string
    /// locally before posting.
    /// </summary>
    public void Update_To_Server_UserArchiveStates (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string cat = string.Empty;
        for (int i = 0; i < ArchiveDatas.dicArchs.Count; i++) {
            ArchiveDatas.ArchiveData data = ArchiveDatas.dicArchs [i + 1];
            if (null != data)
                cat += string.Format ("{0}", data.nState);
        }

        // The cache is written before the request, so AppData.strArchiveState_Local changes even
        // when the post fails.
        AppData.strArchiveState_Local = (ObscuredString)cat;

        args.Add ("method", "UpdateUserArchiveStates");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("State", cat);

        Post (
            strArchiveCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Uses the same name:value,name:value encoding as the insert and caches the result in
    /// AppData.strArchiveParams_Local before posting.
    /// </summary>
    public void Update_To_Server_UserArchiveParams (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string Params = string.Empty;
        for (int i = 0; i < ArchiveDatas.strArchiveParams.Length; i++) {
            string name = ArchiveDatas.strArchiveParams[i];
            int value = ArchiveDatas.dicArchiveParams[name];

            Params += string.Format ("{0}:{1}", name, value);

            if (i < (ArchiveDatas.strArchiveParams.Length - 1))
                Params += ",";
        }

        AppData.strArchiveParams_Local = (ObscuredString)Params;

        args.Add ("method", "UpdateUserArchiveParams");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("ArchiveParams", Params);

        Post (
            strArchiveCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Encodes AppData.liDayChecks as one character per slot and sends it with the loop count and
    /// the previous check date. For example, a list 1, 1, 0 gives "110". StringToDailySatate reads
    /// one character per slot, so each value must stay a single digit.
    /// </summary>
    public void Update_To_Server_DailyState (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        string s = string.Empty;

        for (int i = 0; i < AppData.liDayChecks.Count; i++) {
            s += string.Format ("{0}", AppData.liDayChecks [i]);
        }

        args.Add ("method", "UpdateDailyState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("DailyLoopCount", AppData.nDailyLoopCount.GetDecrypted ());
        args.Add ("State", s);
        // The previous check date goes through FuckingDateFormat, and StringToDailySatate shifts
        // it back nine hours when loading.
        args.Add ("PrevDate", AppData.FuckingDateFormat (AppData.strPrevCheckedDate.GetDecrypted ()));

        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Same digit encoding for AppData.liSpecialDayChecks. This update sends only the previous
    /// date, while Set_To_Server_SpecialDailyState also sends the start date.
    /// </summary>
    public void Update_To_Server_SpecialDailyState (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        string s = string.Empty;

        for (int i = 0; i < AppData.liSpecialDayChecks.Count; i++) {
            s += string.Format ("{0}", AppData.liSpecialDayChecks [i]);
        }

        args.Add ("method", "UpdateSpecialDailyState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("State", s);
        args.Add ("PrevDate", AppData.FuckingDateFormat (AppData.strSpecialDailyDate.GetDecrypted ()));

        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region [UPDATE] UserPetInfo

    /// <summary>
    /// Sends the pet's full stat block under OnlyUpdatePetInfo. The payload has the same keys as
    /// Insert_In_Server_UserPetInfo.
    /// </summary>
    public void Update_To_Server_UserPetInfo (string _name, PetDB.PetDatas.PetData _data, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "OnlyUpdatePetInfo");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("PetName", _name);
        args.Add ("PetType", _data.nType);
        args.Add ("PetLevel", _data.nLevel);
        args.Add ("PetStep", _data.nStep);
        args.Add ("PetAddAttackStep", _data.nAddAttackStep);
        args.Add ("PetAddNormalRatioStep", _data.nAddNormalRatioStep);
        args.Add ("PetAddCooldownStep", _data.nAddCooldownStep);
        args.Add ("PetNormalRatio", _data.fNormalRatio);
        args.Add ("PetSkillRatio", _data.fSkillRatio);
        args.Add ("PetSkillRatioStep", _data.fSkillRatioStep);
        args.Add ("PetCooltime", _data.fCooltime);
        args.Add ("PetCooltimeStep", _data.fCooltimeStep);
        args.Add ("PetNext", _data.strNext);
        args.Add ("PetSkillName", _data.strSkill);
        args.Add ("PetSkillDst", _data.strSkillDst);

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Same payload again, under the method name UpdatePetInfo.
    /// </summary>
    public void Upsert_To_Server_UserPetInfo (string _name, PetDB.PetDatas.PetData _data, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "UpdatePetInfo");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("PetName", _name);
        args.Add ("PetType", _data.nType);
        args.Add ("PetLevel", _data.nLevel);
        args.Add ("PetStep", _data.nStep);
        args.Add ("PetAddAttackStep", _data.nAddAttackStep);
        args.Add ("PetAddNormalRatioStep", _data.nAddNormalRatioStep);
        args.Add ("PetAddCooldownStep", _data.nAddCooldownStep);
        args.Add ("PetNormalRatio", _data.fNormalRatio);
        args.Add ("PetSkillRatio", _data.fSkillRatio);
        args.Add ("PetSkillRatioStep", _data.fSkillRatioStep);
        args.Add ("PetCooltime", _data.fCooltime);
        args.Add ("PetCooltimeStep", _data.fCooltimeStep);
        args.Add ("PetNext", _data.strNext);
        args.Add ("PetSkillName", _data.strSkill);
        args.Add ("PetSkillDst", _data.strSkillDst);

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region [UPDATE] UserSkillState

    /// <summary>
    /// Builds the four five-digit skill strings exactly as Insert_In_Server_UserSkillState does and
    /// sends them under "Update". It is called from the Update_In_Server_UserInfomation chain.
    /// </summary>
    public void Update_To_Server_UserSkillState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string Fire = string.Empty;
        string Water = string.Empty;
        string Lighting = string.Empty;
        string Wind = string.Empty;

        List <int> FireSkills = new List<int> () { 
            AppData.GetSkillState ("FireBolt"),
            AppData.GetSkillState ("FireBall"),
            AppData.GetSkillState ("FireArrow"),
            AppData.GetSkillState ("FireWall"),
            AppData.GetSkillState ("FireExplosion"),
        };

        List <int> WaterSkills = new List<int> () { 
            AppData.GetSkillState ("IceBolt"),
            AppData.GetSkillState ("IceArrow"),
            AppData.GetSkillState ("WaterShield"),
            AppData.GetSkillState ("IceStrike"),
            AppData.GetSkillState ("FrostField"),
        };

        List <int> LightingSkills = new List<int> () { 
            AppData.GetSkillState ("LightingBolt"),
            AppData.GetSkillState ("LightingBall"),
            AppData.GetSkillState ("ChainLighting"),
            AppData.GetSkillState ("ElectricShower"),
            AppData.GetSkillState ("ElectricBlast"),
        };

        List <int> WindSkills = new List<int> () { 
            AppData.GetSkillState ("AirGun"),
            AppData.GetSkillState ("WindBlade"),
            AppData.GetSkillState ("BlowAttack"),
            AppData.GetSkillState ("WindCutter"),
            AppData.GetSkillState ("Accelerate"),
        };

        // One character per skill, in list order, which is the same order StringToUserSkillState
        // reads back.
        for (int i = 0, max = 5; i < max; i++) {
            Fire += string.Format ("{0}", FireSkills [i]);
            Water += string.Format ("{0}", WaterSkills [i]);
            Lighting += string.Format ("{0}", LightingSkills [i]);
            Wind += string.Format ("{0}", WindSkills [i]);
        }

        args.Add ("method", "Update");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("FireSkills", Fire);
        args.Add ("WaterSkills", Water);
        args.Add ("LightingSkills", Lighting);
        args.Add ("WindSkills", Wind);

        Post (
            strSkillCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region [Update] HWIGState

    /// <summary>
    /// Sends the given name and state, decrypted, under ItsMine to the present-in-game endpoint. No
    /// user ID is included.
    /// </summary>
    public void Update_To_Server_HWIGState (ObscuredString _name, ObscuredInt _state, ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "ItsMine");
        args.Add ("Name", _name.GetDecrypted ());
        args.Add ("State", _state.GetDecrypted ());

        Post (
            strPresentInGameCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region [Update] UserADDate

    /// <summary>
    /// Builds the same name/date,name/date string as Insert_In_Server_UserADDate and sends it under
    /// UpdateADDate.
    /// </summary>
    public void Update_To_Server_UserADDate (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        string cat = string.Empty;
        for (int i = 0; i < CustomADDateUser.strADDateName.Length; i++) {
            string name = CustomADDateUser.strADDateName [i];
            DateTime date = CustomADDateUser.Instance.Get (name);
            cat += string.Format ("{0}/{1}", name, date.ToString ("yyyy-MM-dd HH:mm:ss"));
            
            if (i < (CustomADDateUser.strADDateName.Length - 1))
                cat += ",";
        }

        args.Add ("method", "UpdateADDate");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Params", cat);

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }


    #endregion
    #region [Update] PostBox
    /// <summary>
    /// Sends only the unread posts (IsRecv 0), ordered by parsed RecvDate, under RefleshUserPostBox
    /// with the user ID. Read posts stay in liPosts but are not sent.
    /// </summary>
    public void Reflesh_To_Server_UserPostBox (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        List<Post_Cell> items = new List<Post_Cell> ();

        foreach (KeyValuePair <DateTime, PostBox.PostDatas.PostData> p in AppData.liPosts) {
            items.Add (new Post_Cell(){
                    IsRecv = (p.Value.bRecv ? 1 : 0),
                    Sender = p.Value.strSender,
                    Reciver = p.Value.strReciver,
                    Body = p.Value.strBody,
                    Present = p.Value.present,
                    RecvDate = p.Value.RecvTime,
                    MaxDate = p.Value.MaxTime
                });
        }

        // The filter runs before the sort, so only unread RecvDate values are parsed. Any one of
        // them that DateTime.Parse cannot read throws.
        items = items.Where (c => c.IsRecv == 0).OrderBy (c => DateTime.Parse (c.RecvDate)).ToList ();

        args.Add ("method", "RefleshUserPostBox");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("Items", items);

        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    #endregion

    #region [Load] UserInfomation & NormalStageClear
    /// <summary>
    /// Fetches the profile row for the current user ID. StringToUserInfomation overwrites the
    /// AppData profile fields and calls AppData.DataSave before _after runs.
    /// </summary>
    public void Load_From_Server_UserInfomation (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "View");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToUserInfomation (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads the stage progress string. StringToNormalStageClear applies it stage by stage before
    /// _after runs.
    /// </summary>
    public void Load_From_Server_NormalStageClear (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "Load");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strNormalStageSstageCtrlURL,
            args,
            (str) =>
            {
                StringToNormalStageClear (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Looks the profile up by social ID rather than user ID. The parser also replaces
    /// AppData.strUserID with the stored one and sets the server-registration flags.
    /// </summary>
    public void Load_From_Server_UserInfomation_By_SocialLogin (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "FromSocial");
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToUserInfomationBySocial (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads the four skill strings and applies them through StringToUserSkillState before _after.
    /// </summary>
    public void Load_From_Server_UserSkillState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "Load");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strSkillCtrlURL,
            args,
            (str) =>
            {
                StringToUserSkillState (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads the hidden status string into the existing entries of HiddenStatus.Instance.dicStatus.
    /// </summary>
    public void Load_From_Server_UserHiddenStatusState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "LoadHiddenStatusState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToHiddenStatusState (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends only the method name. StringToHPresentState merges every returned name and state into
    /// AppData.dicHWIGState.
    /// </summary>
    public void Load_From_Server_HWIGState (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "Load");

        Post (
            strPresentInGameCtrlURL,
            args,
            (str) =>
            {
                StringToHPresentState (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends the same daily fields as Update_To_Server_DailyState, under SetDailyState. It is the
    /// final step of Save_In_Server_UserInfomation.
    /// </summary>
    public void Set_To_Server_DailyState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        string s = string.Empty;

        for (int i = 0; i < AppData.liDayChecks.Count; i++) {
            s += string.Format ("{0}", AppData.liDayChecks [i]);
        }

        args.Add ("method", "SetDailyState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("DailyLoopCount", AppData.nDailyLoopCount.GetDecrypted ());
        args.Add ("State", s);
        args.Add ("PrevDate", AppData.FuckingDateFormat (AppData.strPrevCheckedDate.GetDecrypted ()));

        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Like the update form, but also sends the special start date, passed through
    /// FuckingDateFormat.
    /// </summary>
    public void Set_To_Server_SpecialDailyState (ActionAfterSuccessConvertData _after = null, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        string s = string.Empty;

        for (int i = 0; i < AppData.liSpecialDayChecks.Count; i++) {
            s += string.Format ("{0}", AppData.liSpecialDayChecks [i]);
        }

        args.Add ("method", "SetSpecialDailyState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("State", s);
        args.Add ("StartDate", AppData.FuckingDateFormat (AppData.strSpecialDailyStartDate.GetDecrypted ()));
        args.Add ("PrevDate", AppData.FuckingDateFormat (AppData.strSpecialDailyDate.GetDecrypted ()));

        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region [Get] UserADDate

    /// <summary>
    /// Loads the stored name/date pairs. StringToUserADDate hands each pair to
    /// CustomADDateUser.Instance.Set before _after runs.
    /// </summary>
    public void Get_From_Server_UserADDate (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "ViewADDate");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToUserADDate (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    #endregion
    #region [GET] GameItem
    /// <summary>
    /// Asks the random shop endpoint for one weapon product in the given range and type. The Getter
    /// receives the ProductID as a boxed int, or null when the reply was empty or an error.
    /// </summary>
    public void Get_From_Server_Weapon (int _min, int _max, int _type, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetWeapon");
        args.Add ("Arr_min", _min);
        args.Add ("Arr_max", _max);
        args.Add ("Type", _type);

        Post (
            strRandomShopContentCtrlURL,
            args,
            (str) =>
            {
                // Parsing fills Server_Result just before it is read on the next line.
                StringToItemCode (str);
                _get (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Cloth version of Get_From_Server_Weapon. It shares the parser and the boxed-int or null
    /// result.
    /// </summary>
    public void Get_From_Server_Cloth (int _min, int _max, int _type, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetCloth");
        args.Add ("Arr_min", _min);
        args.Add ("Arr_max", _max);
        args.Add ("Type", _type);

        Post (
            strRandomShopContentCtrlURL,
            args,
            (str) =>
            {
                StringToItemCode (str);
                _get (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// The reply is an array, and StringToPetCode takes only the first row's ProductID.
    /// </summary>
    public void Get_From_Server_Pet (int pet_productid, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetPet");
        args.Add ("Pet_ProductID", pet_productid);

        Post (
            strRandomShopContentCtrlURL,
            args,
            (str) =>
            {
                StringToPetCode (str);
                _get (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Asks for several weapons. The Getter receives a List&lt;int&gt; of product IDs in reply
    /// order, or null.
    /// </summary>
    public void Get_From_Server_Weapons (int _min, int _max, int _type, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetManyWeapon");
        args.Add ("Arr_min", _min);
        args.Add ("Arr_max", _max);
        args.Add ("Type", _type);

        Post (
            strRandomShopContentCtrlURL,
            args,
            (str) =>
            {
                StringToItemCodes (str);
                _get (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Cloth version of Get_From_Server_Weapons, with the same List&lt;int&gt; result.
    /// </summary>
    public void Get_From_Server_Clothes (int _min, int _max, int _type, Getter _get, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetManyCloth");
        args.Add ("Arr_min", _min);
        args.Add ("Arr_max", _max);
        args.Add ("Type", _type);

        Post (
            strRandomShopContentCtrlURL,
            args,
            (str) =>
            {
                StringToItemCodes (str);
                _get (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads every item definition. The coroutine started by StringToItemDBs has no yield before
    /// its loop, so the table is already filled when _after runs.
    /// </summary>
    public void Get_From_Server_ItemDBs (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetAllData");

        Post (
            strItemTableCtrlURL,
            args,
            (str) =>
            {
                StringToItemDBs (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads one item definition by product ID and adds or replaces it in ItemData.dicItemDB before
    /// _after.
    /// </summary>
    public void Get_From_Server_ItemDB (int _id, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetData");
        args.Add ("ProductID", _id);

        Post (
            strItemTableCtrlURL,
            args,
            (str) =>
            {
                StringToItemDB (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Replaces the local inventory with the server's rows through StringToInven, then runs _after.
    /// </summary>
    public void Get_From_Server_MyInventory (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "ViewInventory");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        
        Post (
            strUserItemInventoryCtrlURL,
            args,
            (str) =>
            {
                StringToInven (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    /// <summary>
    /// Adds unread personal posts to AppData.liPosts, with local timestamps as keys, before _after
    /// runs.
    /// </summary>
    public void Get_From_Server_MyPostList (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetMyPostList");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        
        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                StringToPostList (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    /// <summary>
    /// The request carries only the method name. StringToGamePostList keeps posts created after
    /// AppData.strPrevGamePostCheckDate.
    /// </summary>
    public void Get_From_Server_GamePostList (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetGamePost");

        
        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                StringToGamePostList (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends the player's rank tier and rank point. The parser picks one returned row and turns it
    /// into a PvPAICtrl, which the Getter receives, or null for an empty or error reply.
    /// </summary>
    public void Get_From_Server_PVPEnemyInfo (Getter _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetPVPEnemyInfo");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("PVPRank", (int)AppData.ePVPRanking);
        args.Add ("RankPoint", AppData.nRankPoint.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToPVPEnemyUserInfomation (str);
                if (_after != null)
                    _after (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Rebuilds ArchiveDatas.dicArchs from the server definitions. An error reply falls back to
    /// ArchiveDatas.LoadFromLocal inside the parser.
    /// </summary>
    public void Get_From_Server_ArchiveDatas (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetAllArchives");

        Post (
            strArchiveCtrlURL,
            args,
            (str) =>
            {
                StringToArchiveDatas (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads the per-user state string and applies it to the already loaded archive definitions.
    /// The definitions therefore need to be in dicArchs first, or the states are skipped.
    /// </summary>
    public void Get_From_Server_UserArchiveStates (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetUserArchiveStates");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strArchiveCtrlURL,
            args,
            (str) =>
            {
                StringToUserArchiveStates (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads the name:value counter string into ArchiveDatas.dicArchiveParams.
    /// </summary>
    public void Get_From_Server_UserArchiveParams (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetUserArchiveParams");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strArchiveCtrlURL,
            args,
            (str) =>
            {
                StringToUserArchiveParams (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }



    /// <summary>
    /// The Getter receives the player's PvP position as a percentage of all returned rows, or null
    /// when the player is not in the reply.
    /// </summary>
    public void Get_From_Server_UserPVPRank (Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetRank_PVP");

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToUserPVPRank (str);
                if (_getter != null)
                    _getter (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// World-boss version of Get_From_Server_UserPVPRank, using the same percentage calculation.
    /// </summary>
    public void Get_From_Server_UserWorldBossRank (Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetRank_WorldBoss");

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToUserWBRank (str);
                
                if (_getter != null)
                    _getter (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// StringToUserCount leaves the count in Server_Result, and this method's callback takes no
    /// argument.
    /// </summary>
    public void Get_From_Server_UserCount (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetUserCount");

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToUserCount (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends the same GetRank_WorldBoss request as Get_From_Server_UserWorldBossRank, but
    /// StringToWBRanks turns the reply into the top tenth of rows for the Getter.
    /// </summary>
    public void Get_From_Server_WorldBossRank (Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetRank_WorldBoss");
        
        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToWBRanks (str);
                
                if (_getter != null)
                    _getter (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    /// <summary>
    /// The Getter receives the first element of the returned JSON array as a string, or null.
    /// </summary>
    public void Get_From_Server_KSTTime (Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetTime");
        
        Post (
            strCommonCtrlURL,
            args,
            (str) =>
            {
                StringToKST (str);
                
                if (_getter != null)
                    _getter (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads the daily loop count, check digits and previous date into AppData before _after runs.
    /// </summary>
    public void Get_From_Server_DailyState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "GetDailyState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                StringToDailySatate (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Loads the special daily digits, start date and previous date into AppData.
    /// </summary>
    public void Get_From_Server_SpecialDailyState (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        
        args.Add ("method", "GetSpecialDailyState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        
        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                StringToSpecialDailySatate (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// The Getter receives a two-element string array, present ID then count, taken from the first
    /// row for the given day.
    /// </summary>
    public void Get_From_Server_FirstDailyPresent (int _day, Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();

        args.Add ("method", "GetFirstDailyPresent");
        args.Add ("Day", _day);

        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                StringToDailyPresent (str);

                if (_getter != null)
                    _getter (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Same reply shape as Get_From_Server_FirstDailyPresent, under GetDailyPresent.
    /// </summary>
    public void Get_From_Server_DailyPresent (int _day, Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        
        args.Add ("method", "GetDailyPresent");
        args.Add ("Day", _day);
        
        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                StringToDailyPresent (str);
                
                if (_getter != null)
                    _getter (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// The Getter receives a List&lt;string[]&gt;, each entry a present ID and count pair, in reply
    /// order.
    /// </summary>
    public void Get_From_Server_FirstDailyPresentList (Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetAllFirstDailyPresent");

        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                StringToAllDailyPresent (str);
                
                if (_getter != null)
                    _getter (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Same list shape as Get_From_Server_FirstDailyPresentList, under GetAllDailyPresent.
    /// </summary>
    public void Get_From_Server_DailyPresentList (Getter _getter, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetAllDailyPresent");
        
        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                StringToAllDailyPresent (str);
                
                if (_getter != null)
                    _getter (Server_Result);
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }
    /// <summary>
    /// Clears AppData.liPosts and refills it with the unread posts stored on the server, keeping
    /// their stored receive and expiry dates.
    /// </summary>
    public void Get_From_Server_UserPostBoxCell (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetUserPostBox");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                StringToUserPostBox (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Stores every returned pet row through AppData.SetPetInfo, keyed by pet name, before _after.
    /// </summary>
    public void Get_From_Server_UserPetDatas (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "GetPetInfos");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                StringToUserPetDatas (str);
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion
    #region [Check] ServerPost & UserInfomation & ReLocalDailyState & HaveUserADDate

    /// <summary>
    /// Sends SetMyPost for the current user and ignores the reply body.
    /// </summary>
    public void Check_To_Server_MyPostList (ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "SetMyPost");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());

        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Sends SetPost with one post ID for the current user.
    /// </summary>
    public void Check_To_Server_PostList (int _idx, ActionAfterSuccessConvertData _after, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "SetPost");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        args.Add ("PostID", _idx);

        Post (
            strPostOfficeCtrlURL,
            args,
            (str) =>
            {
                if (_after != null)
                    _after ();
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// _check receives true when the server returns any row for the nickname. An empty array, "{}",
    /// or any reply containing "error" gives false.
    /// </summary>
    public void Check_To_Server_DuplicateNickname (ObscuredString _nick, Action<bool> _check, ActionAfterFailed _failed = null)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "IsDuplicateNickname");
        args.Add ("Nickname", _nick.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_check != null)
                    _check (StringToCheckDuplicateNick (str));
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// Looks up AppData.strSocialID. On a match, StringToCheckSocialID writes bIsServer and
    /// strUserID before _check receives true.
    /// </summary>
    public void Check_To_Server_FindSocial (ObscuredString _social, Action<bool> _check, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "FindSocialID");
        args.Add ("SocialID", AppData.strSocialID.GetDecrypted ());

        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_check != null)
                    _check (StringToCheckSocialID (str));
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    /// <summary>
    /// _check receives true when the daily endpoint returns a non-empty array for the current user.
    /// </summary>
    public void Check_To_Server_ReLocalDailyState (System.Action<bool> _check, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "IsReLocalDailyState");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        
        Post (
            strDailyCtrlURL,
            args,
            (str) =>
            {
                if (_check != null)
                    _check (StringToCheckRelocalDailyState (str));
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }


    /// <summary>
    /// Sends the same ViewADDate request as Get_From_Server_UserADDate, but only reports whether
    /// any row came back.
    /// </summary>
    public void Check_To_Server_HaveUserADDate (System.Action<bool> _check, ActionAfterFailed _failed)
    {
        Dictionary <string, object> args = new Dictionary<string, object> ();
        args.Add ("method", "ViewADDate");
        args.Add ("UserID", AppData.strUserID.GetDecrypted ());
        
        Post (
            strUserInfomationCtrlURL,
            args,
            (str) =>
            {
                if (_check != null)
                    _check (StringToCheckHaveUserADDate (str));
            },
            () =>
            {
                if (_failed != null)
                    _failed ();
            }
        );
    }

    #endregion

    #region String => 

    /// <summary>
    /// True only for a non-empty JSON array. For example "[{...}]" gives true and "[]" gives false.
    /// </summary>
    public bool StringToCheckDuplicateNick (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return false;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        return dicJson.Length > 0;
    }

    /// <summary>
    /// Besides answering yes or no, this writes AppData on a match, so callers see the new user ID
    /// as soon as _check runs.
    /// </summary>
    public bool StringToCheckSocialID (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return false;
        
        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        if (dicJson.Length > 0) {
        
            Dictionary <string, object> info = dicJson [0];
            // Any InServer value other than 1 reads as false.
            AppData.bIsServer = (Convert.ToInt32 (info ["InServer"]) == 1 ? true : false);
            AppData.strUserID = (ObscuredString)Convert.ToString (info ["UserID"]);

            return true;
        }
        else
            return false;
    }

    public bool StringToCheckRelocalDailyState (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return false;
        
        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        
        
        // Non-empty means the server still holds a daily state for the user.
        if (dicJson.Length > 0)
            return true;
        else
            return false;
    }

    public bool StringToCheckHaveUserADDate (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return false;
        else {
            Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
            if (dicJson.Length > 0)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Overwrites every profile field in AppData from the first row, mirrors the upgrade steps into
    /// AppData.dicSteps, shifts the previous-pack and creation dates back nine hours, and then
    /// persists everything with AppData.DataSave.
    /// </summary>
    public void StringToUserInfomation (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object> dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];
        AppData.strUserID = (ObscuredString)Convert.ToString (dicJson ["UserID"]);
        // A column that is 1 becomes true, and every other number becomes false.
        AppData.bTutorial = (ObscuredBool)(Convert.ToInt32 (dicJson ["Tutorial"]) == 1 ? true : false);
        AppData.bDelAD = (ObscuredBool)(Convert.ToInt32 (dicJson ["DelAD"]) == 1 ? true : false);
        AppData.bAddSkillSlot2 = (ObscuredBool)(Convert.ToInt32 (dicJson ["AddSkillSlot2"]) == 1 ? true : false);
        AppData.bOpenSkillADSlot = (ObscuredBool)(Convert.ToInt32 (dicJson ["OpenSkillADSlot"]) == 1 ? true : false);
        AppData.ePVPRanking = (AppData.PVP_RANK)Convert.ToInt32 (dicJson ["PVPRank"]);
        AppData.nRankPoint = (ObscuredInt)Convert.ToInt32 (dicJson ["RankPoint"]);
        AppData.nCoin = (ObscuredInt)Convert.ToInt32 (dicJson ["Coin"]);
        AppData.nRuby = (ObscuredInt)Convert.ToInt32 (dicJson ["Ruby"]);
        AppData.nRoon = (ObscuredInt)Convert.ToInt32 (dicJson ["Loon"]);
        AppData.nRevolutionStone = (ObscuredInt)Convert.ToInt32 (dicJson ["RevolutionStone"]);
        AppData.nPVPWins = (ObscuredInt)Convert.ToInt32 (dicJson ["Wins"]);
        AppData.nPVPDraws = (ObscuredInt)Convert.ToInt32 (dicJson ["Draws"]);
        AppData.nPVPLoses = (ObscuredInt)Convert.ToInt32 (dicJson ["Loses"]);
        AppData.nStatusPoint = (ObscuredInt)Convert.ToInt32 (dicJson ["StatusPoint"]);
        AppData.nStatusAttackPointStep = (ObscuredInt)Convert.ToInt32 (dicJson ["StatusAttackPointStep"]);
        AppData.nStatusCriticalStep = (ObscuredInt)Convert.ToInt32 (dicJson ["StatusCriticalStep"]);
        AppData.nStatusHPStep = (ObscuredInt)Convert.ToInt32 (dicJson ["StatusHPStep"]);
        AppData.nUpgradeRunSpeedStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeRunSpeedStep"]);
        AppData.nUpgradeMpRetentionStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeMPRetentionStep"]);
        AppData.nUpgradeBlinkCoolStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeBlinkCoolStep"]);
        AppData.nUpgradeGoldStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeGoldRatioStep"]);
        AppData.nUpgradeRangeStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeRangeStep"]);
        AppData.nUpgradeHPPotionStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeHPPotionStep"]);
        AppData.nUpgradeReloadStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeReloadStep"]);
        AppData.strNickName = (ObscuredString)Convert.ToString (dicJson ["Nickname"]);
        AppData.strSkillSlot1 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot1"]);
        AppData.strSkillSlot2 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot2"]);
        AppData.strSkillSlot3 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot3"]);
        AppData.strSkillSlot4 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot4"]);
        AppData.strSkillSlot5 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot5"]);
        AppData.strSkillSlot6 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot6"]);
        AppData.nWeapon = (ObscuredInt)Convert.ToInt32 (dicJson ["WeaponSlot"]);
        AppData.nCloth = (ObscuredInt)Convert.ToInt32 (dicJson ["ClothSlot"]);
        AppData.nPet = (ObscuredInt)Convert.ToInt32 (dicJson ["PetSlot"]);
        AppData.nWeapon_Idx = (ObscuredInt)Convert.ToInt32 (dicJson ["Weapon_Idx"]);
        AppData.nCloth_Idx = (ObscuredInt)Convert.ToInt32 (dicJson ["Cloth_Idx"]);
        AppData.nPet_Idx = (ObscuredInt)Convert.ToInt32 (dicJson ["Pet_Idx"]);
        AppData.fDamageToWorldBoss = (ObscuredFloat)Convert.ToDouble (dicJson ["DamageToWorldBoss"]);
        AppData.fDamageToLoonGolem = (ObscuredFloat)Convert.ToDouble (dicJson ["DamageToLoonGolem"]);
        AppData.strSocialID = (ObscuredString)Convert.ToString (dicJson ["SocialID"]);
        AppData.nWeaponCard = (ObscuredInt)Convert.ToInt32 (dicJson ["WeaponCard"]);
        AppData.nClothCard = (ObscuredInt)Convert.ToInt32 (dicJson ["ClothCard"]);
        AppData.nPetCard = (ObscuredInt)Convert.ToInt32 (dicJson ["PetCard"]);
        AppData.nClothNormalCard = (ObscuredInt)Convert.ToInt32 (dicJson ["ClothNormalCard"]);
        AppData.nWeaponNormalCard = (ObscuredInt)Convert.ToInt32 (dicJson ["WeaponNormalCard"]);
        AppData.nDailyPackOffset = (ObscuredInt)Convert.ToInt32 (dicJson ["DailyPackOffset"]);
        AppData.nOpenPackageState = (ObscuredInt)Convert.ToInt32 (dicJson ["OpenPackageState"]);
        // Converted to DateTime and stored nine hours earlier. For example, a stored 12:00 becomes
        // 03:00 of the same day.
        AppData.Lobby_Double_Gold_Date = Convert.ToDateTime (dicJson ["LobbyDoubleGoldDate"]).AddHours (-9);
        AppData.strDailyPackState = (ObscuredString)Convert.ToString (dicJson ["DailyPackState"]);
        AppData.strDailyPackPrevGetDate = (ObscuredString)Convert.ToString (dicJson ["DailyPackPrevGetDate"]);
        AppData.nCurrOffGoldCount = (ObscuredInt)Convert.ToInt32 (dicJson ["CurrOffGoldCount"]);
        AppData.nMaxOffGoldCount = (ObscuredInt)Convert.ToInt32 (dicJson ["MaxOffGoldCount"]);
        AppData.strCreateDate = (ObscuredString)Convert.ToString (dicJson ["CreateDate"]);
        // The step dictionary is refreshed from the fields just loaded, so both views agree. Its
        // keys are short names that differ from the server column names.
        AppData.dicSteps ["RunSpeedStep"] = AppData.nUpgradeRunSpeedStep;
        AppData.dicSteps ["MPRetentionStep"] = AppData.nUpgradeMpRetentionStep;
        AppData.dicSteps ["BlinkCoolStep"] = AppData.nUpgradeBlinkCoolStep;
        AppData.dicSteps ["GoldStep"] = AppData.nUpgradeGoldStep;
        AppData.dicSteps ["RangeStep"] = AppData.nUpgradeRangeStep;
        AppData.dicSteps ["HPPotionStep"] = AppData.nUpgradeHPPotionStep;
        AppData.dicSteps ["ReloadStep"] = AppData.nUpgradeReloadStep;
        
        // Parses the strings assigned just above through the ObscuredString to string conversion.
        // For example, a stored 08:30 becomes 23:30 of the previous day.
        DateTime prevDate = DateTime.Parse (AppData.strDailyPackPrevGetDate).AddHours (-9);
        DateTime createDate = DateTime.Parse (AppData.strCreateDate).AddHours (-9);

        // The shifted values replace the raw ones, so AppData holds the shifted text from here on.
        AppData.strDailyPackPrevGetDate = (ObscuredString)prevDate.ToString ("yyyy-MM-dd HH:mm:ss");
        AppData.strCreateDate = (ObscuredString)createDate.ToString ("yyyy-MM-dd HH:mm:ss");
        // Saves only after all fields and the shifted dates are in place.
        AppData.DataSave ();
    }

    /// <summary>
    /// Picks one row at random from the reply and derives AI tuning from its rank tier and rank
    /// point. It then copies equipment, skill slots and stat steps into a new PvPAICtrl, which it
    /// leaves in Server_Result.
    /// </summary>
    public void StringToPVPEnemyUserInfomation (string _str)
    {
        // Cleared first, so an empty or error reply hands the Getter null.
        Server_Result = null;

        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        // Random.Range with int arguments excludes the upper bound, so any index from 0 to Length
        // - 1 can be chosen.
        Dictionary <string, object> info = dicJson [UnityEngine.Random.Range (0, dicJson.Length)];

        PvPAICtrl ai = new PvPAICtrl ();
        AppData.PVP_RANK ePvPRank = (AppData.PVP_RANK)Convert.ToInt32 (info ["PVPRank"]);
        int nRankPoint = Convert.ToInt32 (info ["RankPoint"]);

        // Mathf.Lerp clamps t to the range 0 to 1, so 4500 points or more give the end values. For
        // example, 2250 points gives t = 0.5, fAICheckRatio 5.5 and nStrategicStep 5.
        ai.fAICheckRatio = Mathf.Lerp (10, 1, (float)nRankPoint / 4500f);
        ai.nStrategicStep = (int)Mathf.Lerp (0, 10, (float)nRankPoint / 4500f);
        
        // The tier bands are up to 2, 3 to 4, 5, 6 and above 6, and each band interpolates over
        // its own point span. For example, tier 1 with 1000 points gives t = 0.5, positiveness 7
        // and deliberation (int)3.5 = 3.
        if ((int)ePvPRank <= 2) {
            ai.nPositivenessStep = (int)Mathf.Lerp (6, 8, (float)nRankPoint / 2000f);
            ai.nDeliberationStep = (int)Mathf.Lerp (3, 4, (float)nRankPoint / 2000f);
        }
        else if (2 < (int)ePvPRank && (int)ePvPRank <= 4) {
            // Span of 3500 points. For example, 1750 points gives positiveness (int)6.5 = 6 and
            // deliberation 5.
            ai.nPositivenessStep = (int)Mathf.Lerp (6, 7, (float)nRankPoint / 3500f);
            ai.nDeliberationStep = (int)Mathf.Lerp (4, 6, (float)nRankPoint / 3500f);
        }
        else if (4 < (int)ePvPRank && (int)ePvPRank <= 5) {
            ai.nPositivenessStep = (int)Mathf.Lerp (6, 8, (float)nRankPoint / 4000f);
            ai.nDeliberationStep = (int)Mathf.Lerp (6, 7, (float)nRankPoint / 4000f);
        }
        else if (5 < (int)ePvPRank && (int)ePvPRank <= 6) {
            // Span of 4500 points, the same as the strategic step above. For example, 4500 points
            // or more gives 10 for both values.
            ai.nPositivenessStep = (int)Mathf.Lerp (7, 10, (float)nRankPoint / 4500f);
            ai.nDeliberationStep = (int)Mathf.Lerp (7, 10, (float)nRankPoint / 4500f);
        }
        else if (6 < (int)ePvPRank) {
            // The top band ignores rank point, sets all three steps to 10, and overrides the
            // nStrategicStep computed above.
            ai.nDeliberationStep = 10;
            ai.nPositivenessStep = 10;
            ai.nStrategicStep = 10;
        }

        // Equipment, skills and steps come from the chosen row, so the opponent mirrors that
        // stored profile.
        ai.nWeapon = Convert.ToInt32 (info ["WeaponSlot"]);
        ai.nCloth = Convert.ToInt32 (info ["ClothSlot"]);
        ai.nPet = Convert.ToInt32 (info ["PetSlot"]);

        ai.strSkill1 = Convert.ToString (info ["SkillSlot1"]);
        ai.strSkill2 = Convert.ToString (info ["SkillSlot2"]);
        ai.strSkill3 = Convert.ToString (info ["SkillSlot3"]);
        ai.strSkill4 = Convert.ToString (info ["SkillSlot4"]);
        ai.strSkill5 = Convert.ToString (info ["SkillSlot5"]);
        ai.strSkill6 = Convert.ToString (info ["SkillSlot6"]);

        ai.nAttackPointStep = Convert.ToInt32 (info ["StatusAttackPointStep"]);
        ai.nCriticalStep = Convert.ToInt32 (info ["StatusCriticalStep"]);
        ai.nHPStep = Convert.ToInt32 (info ["StatusHPStep"]);

        ai.nRunSpeedStep = Convert.ToInt32 (info ["UpgradeRunSpeedStep"]);
        ai.nMPRetetionStep = Convert.ToInt32 (info ["UpgradeMPRetentionStep"]);
        ai.nBlinkCoolStep = Convert.ToInt32 (info ["UpgradeBlinkCoolStep"]);
        ai.nRangeStep = Convert.ToInt32 (info ["UpgradeRangeStep"]);
        ai.nReloadStep = Convert.ToInt32 (info ["UpgradeReloadStep"]);

        // Holds the opponent's raw point value, separate from the tuning derived from it above.
        ai.nRankPoint = Convert.ToInt32 (info ["RankPoint"]);
        
        Server_Result = ai;
    }

    /// <summary>
    /// Reads the first row's State string, one character per stage, for nMaxStageNum stages. A
    /// non-digit character becomes state 0.
    /// </summary>
    public void StringToNormalStageClear (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        string s = Convert.ToString (dicJson [0] ["State"]);

        for (int i = 0; i < AppData.nMaxStageNum; i++) {
            // The string has to be at least nMaxStageNum characters long, because indexing past
            // its end throws.
            string c = s [i].ToString ();
            int state = 0;
            // TryParse already sets state to 0 when it fails, so a stray letter loads as 0 rather
            // than aborting the loop.
            if (!int.TryParse (c, out state))
                state = 0;

            AppData.SetStageStage (i + 1, state);
        }
        // If stage 1 loaded as 0 it is set to 1, so stage 1 never ends up in state 0 after a load.
        if (AppData.GetStageState (1) == 0)
            AppData.SetStageStage (1, 1);
    }

    /// <summary>
    /// Expects a single JSON object with a ProductID, not an array. The result is a boxed int in
    /// Server_Result.
    /// </summary>
    public void StringToItemCode (string _str)
    {
        Server_Result = null;
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object> dicJson = JsonReader.Deserialize <Dictionary<string, object>> (_str);

        Server_Result = Convert.ToInt32 (dicJson ["ProductID"]);
    }

    /// <summary>
    /// Expects an array and uses only the first row's ProductID.
    /// </summary>
    public void StringToPetCode (string _str)
    {
        Server_Result = null;
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        Dictionary <string, object> hit = dicJson [0];
        
        Server_Result = Convert.ToInt32 (hit ["ProductID"]);
    }

    /// <summary>
    /// Collects every row's ProductID into a List&lt;int&gt;. An empty array gives an empty list
    /// rather than null.
    /// </summary>
    public void StringToItemCodes (string _str)
    {
        Server_Result = null;
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        List <int> results = new List<int> ();

        for (int i = 0; i < dicJson.Length; i++) {
            Dictionary <string, object> hit = dicJson [i];
            results.Add (Convert.ToInt32 (hit ["ProductID"]));
        }

        Server_Result = results;
    }

    /// <summary>
    /// Hands the whole array to InsertItemInLocalDB. That coroutine fills ItemData.dicItemDB before
    /// its first yield, so the work happens during the StartCoroutine call.
    /// </summary>
    public void StringToItemDBs (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        StartCoroutine (InsertItemInLocalDB (dicJson));
    }

    /// <summary>
    /// Adds or replaces one entry in ItemData.dicItemDB, keyed by product ID, with the same field
    /// mapping as InsertItemInLocalDB.
    /// </summary>
    public void StringToItemDB (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        Dictionary <string, object> hit = dicJson [0];
        ItemData item = new ItemData
        {
            eType = (ItemData.ItemType)(Convert.ToInt32 (hit ["ProductType"])),
            nProductID = (ObscuredInt)(Convert.ToInt32 (hit ["ProductID"])),
            nPrice = (ObscuredInt)(Convert.ToInt32 (hit ["ProductPrice"])),
            nLevel = (ObscuredInt)(Convert.ToInt32 (hit ["ProductLevel"])),
            fAttack = (ObscuredFloat)(float)(Convert.ToDouble (hit ["AttackPoint"])),
            fMaxHP = (ObscuredFloat)(float)(Convert.ToDouble (hit ["MaxHPPoint"])),
            fCritical = (ObscuredFloat)(float)(Convert.ToDouble (hit ["Critical"])),
            strName = (ObscuredString)Convert.ToString (hit ["ProductName"])
        };

        // An existing entry for the same product ID is replaced, so the latest load wins.
        if (!ItemData.dicItemDB.ContainsKey (item.nProductID))
            ItemData.dicItemDB.Add (item.nProductID, item);
        else
            ItemData.dicItemDB [item.nProductID] = item;
    }

    /// <summary>
    /// Clears AppData.dicItemState and ItemStates.liInven, rebuilds the inventory from every row,
    /// sorts it by nIdx, and marks each owned item's name with state 1. An empty array leaves both
    /// stores empty.
    /// </summary>
    public void StringToInven (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        if (null != dicJson) {
            AppData.dicItemState.Clear ();
            ItemStates.liInven.Clear ();
            for (int i = 0; i < dicJson.Length; i++) {
                Dictionary <string, object> hit = dicJson [i];
                
                int idx = Convert.ToInt32 (hit ["ItemIdx"]);
                int id = Convert.ToInt32 (hit ["ItemID"]);
                int upgrade = Convert.ToInt32 (hit ["ItemUpgrade"]);
                int count = Convert.ToInt32 (hit ["ItemCount"]);
                float critical = (float)Convert.ToDouble (hit ["ItemCritical"]);
                string id2 = Convert.ToString (hit ["UserID"]);
                // The get date is shifted forward nine hours and formatted yyyy-MM-dd HH:mm:ss.
                // That is the opposite direction from the profile date shifts.
                string date = Convert.ToDateTime (hit ["ItemGetDate"]).AddHours (9).ToString ("yyyy-MM-dd HH:mm:ss");

                Inventory.InventoryCell cell = new Inventory.InventoryCell {
                    nIdx = idx,
                    nID = id,
                    Upgrade = upgrade,
                    nCount = count,
                    Critical = critical,
                    UserID = id2,
                    dtGet = date
                };

                // Marks the item name with 1 only if its state is currently 0.
                if (AppData.GetItemState ((string)AppData.GetItemData (id).strName) == 0)
                    AppData.SetItemState ((string)AppData.GetItemData (id).strName, 1);

                ItemStates.liInven.Add (cell);
            }

            // The server rows may arrive in any order, so the list is re-sorted to follow the item
            // index.
            ItemStates.liInven = ItemStates.liInven.OrderBy (c => c.nIdx).ToList ();

            // Second pass that sets state 1 for every cell whose item data exists, skipping
            // lookups that return null.
            for (int i = 0; i < ItemStates.liInven.Count; i++) {
                Inventory.InventoryCell c = ItemStates.liInven [i];
                ItemData data = AppData.GetItemData (c.nID);
                if (null != data)
                    AppData.SetItemState ((string)data.strName, 1);
            }
        }
    }

    /// <summary>
    /// Adds each unread post to AppData.liPosts, keyed by the current GameTime, with a seven-day
    /// expiry. Posts already received are skipped, and existing entries are kept.
    /// </summary>
    public void StringToPostList (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        if (null != dicJson) {
            for (int i = 0; i < dicJson.Length; i++) {
                Dictionary <string, object> hit = dicJson [i];
                
                int idx = Convert.ToInt32 (hit ["PostID"]);
                // Convert.ToBoolean accepts true/false or a number, where 0 is false.
                bool isRecv = Convert.ToBoolean (hit ["IsRecv"]);
                string sender = Convert.ToString (hit ["Sender"]);
                string reciver = Convert.ToString (hit ["Reciver"]);
                string body = Convert.ToString (hit ["Body"]);
                string present = Convert.ToString (hit ["Present"]);
                // The round-trip through text drops sub-second precision, so keys compare at whole
                // seconds.
                DateTime sendTime = DateTime.Parse (GameTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"));
                DateTime maxTime = sendTime.AddDays (7f);

                // Only unread posts are added, and read ones are dropped from this load.
                if (!isRecv)    // 아직 안 읽었으면
                {
                    PostBox.PostDatas.PostData post = new PostBox.PostDatas.PostData ();
                    post.nIdx = idx;
                    post.bRecv = isRecv;
                    post.strSender = sender;
                    post.strReciver = reciver;
                    post.strBody = body;
                    post.present = present;
                    post.RecvTime = sendTime.ToString ("yyyy-MM-dd HH:mm:ss");
                    post.MaxTime = maxTime.ToString ("yyyy-MM-dd HH:mm:ss");
                    if (!AppData.liPosts.ContainsKey (sendTime))
                        AppData.liPosts.Add (sendTime, post);
                    else {
                        // On a clash the key moves forward a minute at a time until it is free.
                        // For example, three posts loaded at 12:00 get 12:00, 12:01 and 12:02,
                        // each with its own seven-day expiry.
                        while (AppData.liPosts.ContainsKey (sendTime))
                            sendTime = sendTime.AddMinutes (1);
                        maxTime = sendTime.AddDays (7f);
                        post.RecvTime = sendTime.ToString ("yyyy-MM-dd HH:mm:ss");
                        post.MaxTime = maxTime.ToString ("yyyy-MM-dd HH:mm:ss");
                        AppData.liPosts.Add (sendTime, post);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Like StringToPostList, but the receiver is always the current user. Posts created at or
    /// before AppData.strPrevGamePostCheckDate are skipped.
    /// </summary>
    public void StringToGamePostList (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        
        if (null != dicJson) {
            // The check date is parsed once, before the loop, and compared with each post's
            // creation date after that date is shifted back nine hours.
            DateTime prevDate  = DateTime.Parse (AppData.strPrevGamePostCheckDate.GetDecrypted ());
            for (int i = 0; i < dicJson.Length; i++) {
                Dictionary <string, object> hit = dicJson [i];
                
                int idx = Convert.ToInt32 (hit ["PostID"]);
                bool isRecv = Convert.ToBoolean (hit ["IsRecv"]);
                string sender = Convert.ToString (hit ["Sender"]);
                string reciver = AppData.strUserID.GetDecrypted ();
                string body = Convert.ToString (hit ["Body"]);
                string present = Convert.ToString (hit ["Present"]);
                DateTime sendTime = DateTime.Parse (GameTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"));
                DateTime maxTime = sendTime.AddDays (7f);
                DateTime createDate = DateTime.Parse (Convert.ToString (hit ["CreateDate"])).AddHours (-9);

                // For example, with a check date of 10:00, a post whose shifted creation time is
                // 10:00 or earlier is skipped, and one at 10:01 is added.
                if (prevDate >= createDate)
                    continue;

                if (!isRecv)    // 아직 안 읽었으면
                {
                    PostBox.PostDatas.PostData post = new PostBox.PostDatas.PostData ();
                    post.nIdx = idx;
                    post.bRecv = isRecv;
                    post.strSender = sender;
                    post.strReciver = reciver;
                    post.strBody = body;
                    post.present = present;
                    post.RecvTime = sendTime.ToString ("yyyy-MM-dd HH:mm:ss");
                    post.MaxTime = maxTime.ToString ("yyyy-MM-dd HH:mm:ss");

                    if (!AppData.liPosts.ContainsKey (sendTime))
                        AppData.liPosts.Add (sendTime, post);
                    else {
                        // Same one-minute-step clash handling as StringToPostList.
                        while (AppData.liPosts.ContainsKey (sendTime))
                            sendTime = sendTime.AddMinutes (1);
                        maxTime = sendTime.AddDays (7f);
                        post.RecvTime = sendTime.ToString ("yyyy-MM-dd HH:mm:ss");
                        post.MaxTime = maxTime.ToString ("yyyy-MM-dd HH:mm:ss");
                        AppData.liPosts.Add (sendTime, post);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds ArchiveDatas.dicArchs from the server definitions. An empty or error reply loads
    /// the local copy instead, and an empty array leaves the existing entries untouched.
    /// </summary>
    public void StringToArchiveDatas (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1) {
            ArchiveDatas.LoadFromLocal ();
            return;
        }

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        if (null != dicJson) {
            if (dicJson.Length > 0) {
                // The dictionary is cleared only when at least one row arrived, so a non-empty
                // reply fully replaces the old definitions.
                ArchiveDatas.dicArchs.Clear ();

                for (int i = 0; i < dicJson.Length; i++) {
                    Dictionary <string, object> hit = dicJson [i];

                    if (null == hit)
                        continue;

                    ArchiveDatas.ArchiveData data = new ArchiveDatas.ArchiveData ();
                    // Fallbacks used when a row lacks PresentID, PresentCount or CheckProp.
                    string str_product_ids = "9001";
                    string str_product_counts = "1";
                    // CheckProp has the form operator:value, such as ">=:1". The colon splits it
                    // into the operator and an integer threshold.
                    string str_check = ">=:1";
                    if (hit.ContainsKey ("PresentID")) {
                        str_product_ids = Convert.ToString (hit ["PresentID"]);
                    }
                    if (hit.ContainsKey ("PresentCount"))
                        str_product_counts = Convert.ToString (hit ["PresentCount"]);
                    if (hit.ContainsKey ("CheckProp"))
                        str_check = Convert.ToString (hit ["CheckProp"]);

                    // Rewards are slash-separated parallel lists, such as ids "a/b" with counts
                    // "2/3". The counts list needs at least as many entries as the ids list, and
                    // every entry must be an integer.
                    List <string> liProducts = new List<string> (str_product_ids.Split (new char[]{'/'}));
                    List <string> liCounts = new List<string> (str_product_counts.Split (new char[]{'/'}));

                    List <string> liCheck = new List<string> (str_check.Split (new char[]{':'}));
                    // The part after the colon has to parse as an integer, or the load throws.
                    int nCheck_value = int.Parse (liCheck [1]);

                    int nPrevID = -1;
                    // nID defaults to 1 and nPrevID to -1 when the row lacks ArchiveID or PrevID.
                    data.nID = 1;

                    if (hit.ContainsKey ("PrevID"))
                        nPrevID = Convert.ToInt32 (hit ["PrevID"]);
                    if (hit.ContainsKey ("ArchiveID"))
                        data.nID = Convert.ToInt32 (hit ["ArchiveID"]);                    

                    data.nPrevID = nPrevID;
                    // State always starts at 0 here, and StringToUserArchiveStates fills in the
                    // user's progress later.
                    data.nState = 0;

                    for (int j = 0; j < liProducts.Count; j++) {
                        data.liProductIDs.Add (int.Parse (liProducts [j]));
                        data.liProductCounts.Add (int.Parse (liCounts [j]));
                    }

                    // Default label, replaced when the row carries ArchiveLabel.
                    data.strArchiveLabel = "disc_stage_boss_kill_10";

                    if (hit.ContainsKey ("ArchiveLabel"))
                        data.strArchiveLabel = Convert.ToString (hit ["ArchiveLabel"]);

                    // The operator selects a comparison closure over nCheck_value. For example,
                    // ">=:10" makes prop(12) true and prop(9) false. An operator outside =, >, <,
                    // >=, <= leaves data.prop unassigned.
                    if (liCheck [0].Equals ("=")) {
                        // Each closure captures its own nCheck_value, because the variable is
                        // declared inside the loop body.
                        data.prop = delegate (int value) {
                            return value == nCheck_value;
                        };
                    }
                    else if (liCheck [0].Equals (">")) {
                        data.prop = delegate (int value) {
                            return value > nCheck_value;
                        };
                    }
                    else if (liCheck [0].Equals ("<")) {
                        data.prop = delegate (int value) {
                            return value < nCheck_value;
                        };
                    }
                    else if (liCheck [0].Equals (">=")) {
                        data.prop = delegate (int value) {
                            return value >= nCheck_value;
                        };
                    }
                    else if (liCheck [0].Equals ("<=")) {
                        data.prop = delegate (int value) {
                            return value <= nCheck_value;
                        };
                    }
                    
                    // When two rows share an ID, the first definition is kept.
                    if (!ArchiveDatas.dicArchs.ContainsKey (data.nID))
                        ArchiveDatas.dicArchs.Add (data.nID, data);
                }
            }
        }
    }

    /// <summary>
    /// Applies each character of the first row's State string to the archive whose key is position
    /// + 1, ignoring positions that have no archive. Every character must be a digit, or int.Parse
    /// throws.
    /// </summary>
    public void StringToUserArchiveStates (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        Dictionary <string, object> hit = dicJson [0];
        if (null != hit) {
            if (hit.ContainsKey ("State")) {
                string states = Convert.ToString (hit ["State"]);
                if (!string.IsNullOrEmpty (states)) {
                    if (states.Length > 0) {
                        for (int i = 0; i < states.Length; i++) {
                            string c = states.Substring (i, 1);
                            int state = int.Parse (c);

                            // For example, "102" sets key 1 to 1, key 2 to 0 and key 3 to 2.
                            if (ArchiveDatas.dicArchs.ContainsKey (i + 1)) {
                                ArchiveDatas.dicArchs [i + 1].nState = state;
                            }
                        }
                        // Cached only when the string is non-empty, so an empty State keeps the
                        // old cache.
                        AppData.strArchiveState_Local = states;
                    }
                }
            }
        }    
    }

    /// <summary>
    /// Parses name:value pairs split on commas, adding or overwriting entries in dicArchiveParams,
    /// and then caches the raw string.
    /// </summary>
    public void StringToUserArchiveParams (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        Dictionary <string, object> hit = dicJson [0];
        if (null != hit) {
            if (hit.ContainsKey ("Params")) {
                string Params = Convert.ToString (hit ["Params"]);
                if (!string.IsNullOrEmpty (Params)) {
                    if (Params.Length > 0) {
                        List <string> liParams = new List<string> (Params.Split (new char[]{','}));

                        for (int i = 0; i < liParams.Count; i++) {
                            string Param = liParams [i];
                            // Each pair needs a colon and an integer after it, or splits[1] or
                            // int.Parse throws.
                            string[] splits = Param.Split (new char[]{':'});
                            string key = splits [0];
                            int value = int.Parse (splits [1]);

                            int nValue = 0;

                            // A new name is added and a known name is overwritten. Names that are
                            // missing from the string keep their current values.
                            if (!ArchiveDatas.dicArchiveParams.TryGetValue (key, out nValue))
                                ArchiveDatas.dicArchiveParams.Add (key, value);
                            else
                                ArchiveDatas.dicArchiveParams [key] = value;
                        }
                        AppData.strArchiveParams_Local = Params;
                    }
                }
            }
        }    
    }

    /// <summary>
    /// Finds the current user's row by UserID, stores its real_rank and the row count, and leaves
    /// the rank as a percentage of the row count in Server_Result. For example, rank 25 of 500 rows
    /// gives 5.
    /// </summary>
    public void StringToUserPVPRank (string _str)
    {
        Server_Result = null;

        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        List <Dictionary <string, object>> results = new List <Dictionary<string, object>> (dicJson);

        // The match is an exact string comparison with the decrypted user ID. If no row matches,
        // Server_Result stays null and AppData is unchanged.
        Dictionary <string, object> hit = results.Find (js => Convert.ToString (js ["UserID"]).Equals ((string)AppData.strUserID));

        if (null != hit) {
            AppData.nPVP_RANK = Convert.ToInt32 (hit ["real_rank"]);
            AppData.nMAXUser = results.Count;

            // Both values are cast to float before dividing, so the percentage is not cut down by
            // integer division.
            Server_Result = ((float)(int)AppData.nPVP_RANK / (float)(int)AppData.nMAXUser) * 100f;
        }
    }

    /// <summary>
    /// World-boss version of StringToUserPVPRank. It stores nWorldBoss_RANK and the row count, and
    /// also produces a percentage.
    /// </summary>
    public void StringToUserWBRank (string _str)
    {
        Server_Result = null;

        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        List <Dictionary <string, object>> results = new List <Dictionary<string, object>> (dicJson);

        Dictionary <string, object> hit = results.Find (js => Convert.ToString (js ["UserID"]).Equals ((string)AppData.strUserID));
        
        if (null != hit) {
            AppData.nWorldBoss_RANK = Convert.ToInt32 (hit ["real_rank"]);
            AppData.nMAXUser = results.Count;

            Server_Result = ((float)(int)AppData.nWorldBoss_RANK / (float)(int)AppData.nMAXUser) * 100f;
        }
    }

    /// <summary>
    /// Keeps the first tenth of the returned rows, with at least one row. For example, 37 rows
    /// gives 3.7, truncated to 3, and 5 rows gives 0.5, truncated to 0 and then clamped up to 1.
    /// </summary>
    public void StringToWBRanks (string _str)
    {
        Server_Result = null;

        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        
        List <Dictionary <string, object>> results = new List <Dictionary<string, object>> (dicJson);

        // Records the total row count in AppData.nMAXUser, whatever number of rows is kept.
        AppData.nMAXUser = results.Count;

        float fResult = (int)AppData.nMAXUser;

        int nRank10 = Mathf.Clamp ((int)(fResult * 0.1f), 1, (int)AppData.nMAXUser);

        List<Dictionary <string, object>> results10 = new List<Dictionary<string,object>> ();

        // Takes rows in reply order, and no sorting happens here.
        for (int i = 0; i < nRank10; i++) {
            results10.Add (results [i]);
        }

        Server_Result = results10;
    }

    /// <summary>
    /// Same field mapping as StringToUserInfomation, plus InServer, which sets both bIsServer and
    /// bIsRegistInServer, and a user ID taken from the row.
    /// </summary>
    public void StringToUserInfomationBySocial (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object> dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];
        AppData.strUserID = (ObscuredString)Convert.ToString (dicJson ["UserID"]);
        AppData.bIsServer = (ObscuredBool)(Convert.ToInt32 (dicJson ["InServer"]) == 1 ? true : false);
        AppData.bTutorial = (ObscuredBool)(Convert.ToInt32 (dicJson ["Tutorial"]) == 1 ? true : false);
        AppData.bDelAD = (ObscuredBool)(Convert.ToInt32 (dicJson ["DelAD"]) == 1 ? true : false);
        AppData.bAddSkillSlot2 = (ObscuredBool)(Convert.ToInt32 (dicJson ["AddSkillSlot2"]) == 1 ? true : false);
        AppData.bOpenSkillADSlot = (ObscuredBool)(Convert.ToInt32 (dicJson ["OpenSkillADSlot"]) == 1 ? true : false);
        AppData.ePVPRanking = (AppData.PVP_RANK)Convert.ToInt32 (dicJson ["PVPRank"]);
        AppData.nRankPoint = (ObscuredInt)Convert.ToInt32 (dicJson ["RankPoint"]);
        AppData.nCoin = (ObscuredInt)Convert.ToInt32 (dicJson ["Coin"]);
        AppData.nRuby = (ObscuredInt)Convert.ToInt32 (dicJson ["Ruby"]);
        AppData.nRoon = (ObscuredInt)Convert.ToInt32 (dicJson ["Loon"]);
        AppData.nRevolutionStone = (ObscuredInt)Convert.ToInt32 (dicJson ["RevolutionStone"]);
        AppData.nPVPWins = (ObscuredInt)Convert.ToInt32 (dicJson ["Wins"]);
        AppData.nPVPDraws = (ObscuredInt)Convert.ToInt32 (dicJson ["Draws"]);
        AppData.nPVPLoses = (ObscuredInt)Convert.ToInt32 (dicJson ["Loses"]);
        AppData.nStatusPoint = (ObscuredInt)Convert.ToInt32 (dicJson ["StatusPoint"]);
        AppData.nStatusAttackPointStep = (ObscuredInt)Convert.ToInt32 (dicJson ["StatusAttackPointStep"]);
        AppData.nStatusCriticalStep = (ObscuredInt)Convert.ToInt32 (dicJson ["StatusCriticalStep"]);
        AppData.nStatusHPStep = (ObscuredInt)Convert.ToInt32 (dicJson ["StatusHPStep"]);
        AppData.nUpgradeRunSpeedStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeRunSpeedStep"]);
        AppData.nUpgradeMpRetentionStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeMPRetentionStep"]);
        AppData.nUpgradeBlinkCoolStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeBlinkCoolStep"]);
        AppData.nUpgradeGoldStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeGoldRatioStep"]);
        AppData.nUpgradeRangeStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeRangeStep"]);
        AppData.nUpgradeHPPotionStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeHPPotionStep"]);
        AppData.nUpgradeReloadStep = (ObscuredInt)Convert.ToInt32 (dicJson ["UpgradeReloadStep"]);
        AppData.strNickName = (ObscuredString)Convert.ToString (dicJson ["Nickname"]);
        AppData.strSkillSlot1 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot1"]);
        AppData.strSkillSlot2 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot2"]);
        AppData.strSkillSlot3 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot3"]);
        AppData.strSkillSlot4 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot4"]);
        AppData.strSkillSlot5 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot5"]);
        AppData.strSkillSlot6 = (ObscuredString)Convert.ToString (dicJson ["SkillSlot6"]);
        AppData.nWeapon = (ObscuredInt)Convert.ToInt32 (dicJson ["WeaponSlot"]);
        AppData.nCloth = (ObscuredInt)Convert.ToInt32 (dicJson ["ClothSlot"]);
        AppData.nPet = (ObscuredInt)Convert.ToInt32 (dicJson ["PetSlot"]);
        AppData.nWeapon_Idx = (ObscuredInt)Convert.ToInt32 (dicJson ["Weapon_Idx"]);
        AppData.nCloth_Idx = (ObscuredInt)Convert.ToInt32 (dicJson ["Cloth_Idx"]);
        AppData.nPet_Idx = (ObscuredInt)Convert.ToInt32 (dicJson ["Pet_Idx"]);
        AppData.fDamageToWorldBoss = (ObscuredFloat)Convert.ToDouble (dicJson ["DamageToWorldBoss"]);
        AppData.fDamageToLoonGolem = (ObscuredFloat)Convert.ToDouble (dicJson ["DamageToLoonGolem"]);
        AppData.strSocialID = (ObscuredString)Convert.ToString (dicJson ["SocialID"]);
        AppData.nWeaponCard = (ObscuredInt)Convert.ToInt32 (dicJson ["WeaponCard"]);
        AppData.nClothCard = (ObscuredInt)Convert.ToInt32 (dicJson ["ClothCard"]);
        AppData.nPetCard = (ObscuredInt)Convert.ToInt32 (dicJson ["PetCard"]);
        AppData.nClothNormalCard = (ObscuredInt)Convert.ToInt32 (dicJson ["ClothNormalCard"]);
        AppData.nWeaponNormalCard = (ObscuredInt)Convert.ToInt32 (dicJson ["WeaponNormalCard"]);
        AppData.nDailyPackOffset = (ObscuredInt)Convert.ToInt32 (dicJson ["DailyPackOffset"]);
        AppData.nOpenPackageState = (ObscuredInt)Convert.ToInt32 (dicJson ["OpenPackageState"]);
        AppData.Lobby_Double_Gold_Date = Convert.ToDateTime (dicJson ["LobbyDoubleGoldDate"]).AddHours (-9);
        AppData.strDailyPackState = (ObscuredString)Convert.ToString (dicJson ["DailyPackState"]);
        AppData.strDailyPackPrevGetDate = (ObscuredString)Convert.ToString (dicJson ["DailyPackPrevGetDate"]);
        AppData.nCurrOffGoldCount = (ObscuredInt)Convert.ToInt32 (dicJson ["CurrOffGoldCount"]);
        AppData.nMaxOffGoldCount = (ObscuredInt)Convert.ToInt32 (dicJson ["MaxOffGoldCount"]);
        AppData.strCreateDate = (ObscuredString)Convert.ToString (dicJson ["CreateDate"]);

        AppData.dicSteps ["RunSpeedStep"] = AppData.nUpgradeRunSpeedStep;
        AppData.dicSteps ["MPRetentionStep"] = AppData.nUpgradeMpRetentionStep;
        AppData.dicSteps ["BlinkCoolStep"] = AppData.nUpgradeBlinkCoolStep;
        AppData.dicSteps ["GoldStep"] = AppData.nUpgradeGoldStep;
        AppData.dicSteps ["RangeStep"] = AppData.nUpgradeRangeStep;
        AppData.dicSteps ["HPPotionStep"] = AppData.nUpgradeHPPotionStep;
        AppData.dicSteps ["ReloadStep"] = AppData.nUpgradeReloadStep;

        // Copied from the loaded flag, so a later full save or update sends the registration state
        // the server reported.
        AppData.bIsRegistInServer = AppData.bIsServer;

        // Same nine-hour shift and re-format as StringToUserInfomation, followed by
        // AppData.DataSave.
        DateTime prevDate = DateTime.Parse (AppData.strDailyPackPrevGetDate).AddHours (-9);
        DateTime createDate = DateTime.Parse (AppData.strCreateDate).AddHours (-9);
        
        AppData.strDailyPackPrevGetDate = (ObscuredString)prevDate.ToString ("yyyy-MM-dd HH:mm:ss");
        AppData.strCreateDate = (ObscuredString)createDate.ToString ("yyyy-MM-dd HH:mm:ss");
        AppData.DataSave ();
    }

    /// <summary>
    /// Stores the raw count(*) column value, boxed, in Server_Result, or null for an empty or error
    /// reply.
    /// </summary>
    public void StringToUserCount (string _str)
    {
        Server_Result = null;
        
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object> info = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];
        Server_Result = info ["count(*)"];
    }

    /// <summary>
    /// The reply is a JSON array. Its first element is converted to a string and left in
    /// Server_Result.
    /// </summary>
    public void StringToKST (string _str)
    {
        Server_Result = null;
        
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        object Time = JsonReader.Deserialize <object[]> (_str) [0];

        Server_Result = Convert.ToString (Time);
    }
    /// <summary>
    /// Reads the loop count, state string and previous date from the first row. The date is shifted
    /// back nine hours and re-formatted.
    /// </summary>
    public void StringToDailySatate (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object> info = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];

        int nLoopCount = Convert.ToInt32 (info ["DailyLoopCount"]);
        string s = Convert.ToString (info ["State"]);
        string prevDate = Convert.ToString (info ["PrevDate"]);
        DateTime outputDate = DateTime.Parse (prevDate).AddHours (-9);

        AppData.nDailyLoopCount = (ObscuredInt)nLoopCount;
        AppData.strPrevCheckedDate = (ObscuredString)outputDate.ToString ("yyyy-MM-dd HH:mm:ss");

        // Each list slot takes the digit at its position, so the State string must be at least as
        // long as liDayChecks, with one digit per slot.
        for (int i = 0; i < AppData.liDayChecks.Count; i++) {
            AppData.liDayChecks [i] = int.Parse (string.Format ("{0}", s [i]));
        }
    }

    /// <summary>
    /// Reads the special daily digits and both dates. StartDate is stored exactly as received,
    /// while PrevDate is shifted back nine hours and re-formatted.
    /// </summary>
    public void StringToSpecialDailySatate (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object> info = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];
        
        string s = Convert.ToString (info ["State"]);
        string startDate = Convert.ToString (info ["StartDate"]);
        string prevDate = Convert.ToString (info ["PrevDate"]);
        DateTime outputDate = DateTime.Parse (prevDate).AddHours (-9);

        // Same rule as the normal daily state: one digit per slot of liSpecialDayChecks.
        for (int i = 0; i < AppData.liSpecialDayChecks.Count; i++) {
            AppData.liSpecialDayChecks [i] = int.Parse (string.Format ("{0}", s [i]));
        }
        
        AppData.strSpecialDailyStartDate = (ObscuredString)startDate;
        AppData.strSpecialDailyDate = (ObscuredString)outputDate.ToString ("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// Takes PresentID and PresentCount from the first row as strings and leaves the pair in
    /// Server_Result.
    /// </summary>
    public void StringToDailyPresent (string _str)
    {
        Server_Result = null;

        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object> info = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];

        string[] results = {
            Convert.ToString (info ["PresentID"]), Convert.ToString (info ["PresentCount"])
        };

        Server_Result = results;
    }

    /// <summary>
    /// Builds one present ID and count pair per row, in reply order. An empty array gives an empty
    /// list.
    /// </summary>
    public void StringToAllDailyPresent (string _str)
    {
        Server_Result = null;
        
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        List<string[]> results = new List<string[]> ();

        for (int i = 0; i < dicJson.Length; i++) {
            Dictionary <string, object> info = dicJson [i];
            
            string[] result = {
                Convert.ToString (info ["PresentID"]), Convert.ToString (info ["PresentCount"])
            };

            results.Add (result);
        }

        Server_Result = results;
    }

    /// <summary>
    /// Reads the first five characters of each element string, one digit per skill, and applies
    /// them in the same order the save methods write them.
    /// </summary>
    public void StringToUserSkillState (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object> info = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];

        string sFire = Convert.ToString (info ["FireSkills"]);
        string sWater = Convert.ToString (info ["WaterSkills"]);
        string sLighting = Convert.ToString (info ["LightingSkills"]);
        string sWind = Convert.ToString (info ["WindSkills"]);

        List <int> Fire = new List<int> ();
        List <int> Water = new List<int> ();
        List<int> Lighting = new List<int> ();
        List<int> Wind = new List<int> ();

        // Each string must be at least five characters of digits, or indexing or int.Parse throws.
        for (int i = 0, max = 5; i < max; i++) {
            Fire.Add (int.Parse (string.Format ("{0}", sFire [i])));
            Water.Add (int.Parse (string.Format ("{0}", sWater [i])));
            Lighting.Add (int.Parse (string.Format ("{0}", sLighting [i])));
            Wind.Add (int.Parse (string.Format ("{0}", sWind [i])));
        }

        AppData.SetSkillState ("FireBolt", Fire [0]);
        AppData.SetSkillState ("FireBall", Fire [1]);
        AppData.SetSkillState ("FireArrow", Fire [2]);
        AppData.SetSkillState ("FireWall", Fire [3]);
        AppData.SetSkillState ("FireExplosion", Fire [4]);

        AppData.SetSkillState ("IceBolt", Water [0]);
        AppData.SetSkillState ("IceArrow", Water [1]);
        AppData.SetSkillState ("WaterShield", Water [2]);
        AppData.SetSkillState ("IceStrike", Water [3]);
        AppData.SetSkillState ("FrostField", Water [4]);

        AppData.SetSkillState ("LightingBolt", Lighting [0]);
        AppData.SetSkillState ("LightingBall", Lighting [1]);
        AppData.SetSkillState ("ChainLighting", Lighting [2]);
        AppData.SetSkillState ("ElectricShower", Lighting [3]);
        AppData.SetSkillState ("ElectricBlast", Lighting [4]);

        AppData.SetSkillState ("AirGun", Wind [0]);
        AppData.SetSkillState ("WindBlade", Wind [1]);
        AppData.SetSkillState ("BlowAttack", Wind [2]);
        AppData.SetSkillState ("WindCutter", Wind [3]);
        AppData.SetSkillState ("Accelerate", Wind [4]);
    }

    /// <summary>
    /// Splits key:value pairs on commas and skips empty segments. Keys that are not already in
    /// dicStatus are ignored, so the server cannot add new statuses.
    /// </summary>
    public void StringToHiddenStatusState (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object> info = JsonReader.Deserialize <Dictionary<string, object>[]> (_str) [0];

        string states = Convert.ToString (info ["States"]);
        List <string> liStates = new List<string> (states.Split (new char[]{','}));

        for (int i = 0; i < liStates.Count; i++) {
            if (string.IsNullOrEmpty (liStates [i]))
                continue;

            if (liStates [i].Length < 0)
                continue;

            string[] splits = liStates [i].Split (new char[]{':'});
            string key = splits [0];
            // float.Parse uses the current culture, the same one the save side used to format the
            // value.
            float value = float.Parse (splits [1]);

            if (HiddenStatus.Instance.dicStatus.ContainsKey ((ObscuredString)key)) {
                HiddenStatus.StatusData values = HiddenStatus.Instance.dicStatus [(ObscuredString)key];
                values.fValue = (ObscuredFloat)value;
            }
        }
    }

    /// <summary>
    /// Sets nMaxHWIGCount to the row count, adds or overwrites each name's state, and then sets
    /// bUsingHPState to true. Names already present but missing from the reply keep their old
    /// state.
    /// </summary>
    public void StringToHPresentState (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        AppData.nMaxHWIGCount = dicJson.Length;

        for (int i = 0; i < dicJson.Length; i++) {
            Dictionary <string, object> hit = dicJson [i];
            
            string name = Convert.ToString (hit ["Name"]);
            int state = Convert.ToInt32 (hit ["State"]);

            if (!AppData.dicHWIGState.ContainsKey ((ObscuredString)name))
                AppData.dicHWIGState.Add ((ObscuredString)name, (ObscuredInt)state);
            else
                AppData.dicHWIGState [(ObscuredString)name] = (ObscuredInt)state;
        }
        
        AppData.bUsingHPState = true;
    }

    /// <summary>
    /// Clears AppData.liPosts and refills it with unread posts, using the server's RecvDate and
    /// MaxDate as key and expiry. Each post gets nIdx 0.
    /// </summary>
    public void StringToUserPostBox (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;

        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);

        if (null != dicJson) {
            AppData.liPosts.Clear ();
            for (int i = 0; i < dicJson.Length; i++) {
                Dictionary <string, object> hit = dicJson [i];
                
                // Unlike the post-list parsers, IsRecv is read as an integer here, and only 1
                // counts as received.
                bool isRecv = Convert.ToInt32 (hit ["IsRecv"]) == 1 ? true : false;
                string sender = Convert.ToString (hit ["Sender"]);
                string reciver = Convert.ToString (hit ["Reciver"]);
                string body = Convert.ToString (hit ["Body"]);
                string present = Convert.ToString (hit ["Present"]);
                string RecvTime = Convert.ToString (hit ["RecvDate"]);
                string MaxTime = Convert.ToString (hit ["MaxDate"]);
                DateTime sendTime = DateTime.Parse (RecvTime);
                DateTime maxTime = DateTime.Parse (MaxTime);

                if (!isRecv) {   // 아직 안 읽었으면
                    PostBox.PostDatas.PostData post = new PostBox.PostDatas.PostData ();
                    post.nIdx = 0;
                    post.bRecv = isRecv;
                    post.strSender = sender;
                    post.strReciver = reciver;
                    post.strBody = body;
                    post.present = present;
                    post.RecvTime = sendTime.ToString ("yyyy-MM-dd HH:mm:ss");
                    post.MaxTime = maxTime.ToString ("yyyy-MM-dd HH:mm:ss");
                    if (!AppData.liPosts.ContainsKey (sendTime))
                        AppData.liPosts.Add (sendTime, post);
                    else {
                        // On a key clash the post moves one minute later and gets a fresh
                        // seven-day expiry counted from the new key.
                        sendTime = sendTime.AddMinutes (1);
                        maxTime = sendTime.AddDays (7f);
                        post.RecvTime = sendTime.ToString ("yyyy-MM-dd HH:mm:ss");
                        post.MaxTime = maxTime.ToString ("yyyy-MM-dd HH:mm:ss");
                        AppData.liPosts.Add (sendTime, post);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a PetData from each row and stores it through AppData.SetPetInfo under the row's
    /// PetName, so a later row with the same name replaces an earlier one.
    /// </summary>
    public void StringToUserPetDatas (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        
        Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
        
        if (null != dicJson) {
            for (int i = 0; i < dicJson.Length; i++) {
                Dictionary <string, object> hit = dicJson [i];

                string UserID = Convert.ToString (hit ["UserID"]);
                string PetName = Convert.ToString (hit ["PetName"]);
                int PetType = Convert.ToInt32 (hit ["PetType"]);
                int PetLevel = Convert.ToInt32 (hit ["PetLevel"]);
                int PetStep = Convert.ToInt32 (hit ["PetStep"]);
                int PetAddAttackStep = Convert.ToInt32 (hit ["PetAddAttackStep"]);
                int PetAddNormalRatioStep = Convert.ToInt32 (hit ["PetAddNormalRatioStep"]);
                int PetAddCooldownStep = Convert.ToInt32 (hit ["PetAddCooldownStep"]);
                float PetNormalRatio = (float)Convert.ToDouble (hit ["PetNormalRatio"]);
                float PetSkillRatio = (float)Convert.ToDouble (hit ["PetSkillRatio"]);
                float PetSkillRatioStep = (float)Convert.ToDouble (hit ["PetSkillRatioStep"]);
                float PetCooltime = (float)Convert.ToDouble (hit ["PetCooltime"]);
                float PetCooltimeStep = (float)Convert.ToDouble (hit ["PetCooltimeStep"]);
                string PetNext = Convert.ToString (hit ["PetNext"]);
                string PetSkillName = Convert.ToString (hit ["PetSkillName"]);
                string PetSkillDst = Convert.ToString (hit ["PetSkillDst"]);

                PetDB.PetDatas.PetData data = new PetDB.PetDatas.PetData () {
                    nType = PetType,
                    nLevel = PetLevel,
                    nStep = PetStep,
                    nAddAttackStep = PetAddAttackStep,
                    nAddNormalRatioStep = PetAddNormalRatioStep,
                    nAddCooldownStep = PetAddCooldownStep,
                    fNormalRatio = PetNormalRatio,
                    fSkillRatio = PetSkillRatio,
                    fSkillRatioStep = PetSkillRatioStep,
                    fCooltime = PetCooltime,
                    fCooltimeStep = PetCooltimeStep,
                    strNext = PetNext,
                    strSkill = PetSkillName,
                    strSkillDst = PetSkillDst
                };

                PetDB.PetDatas.PetData c = AppData.GetPetInfo (PetName);

                // The row's values replace any stored data for that pet.
                AppData.SetPetInfo (PetName, data);
            }
        }
    }

    /// <summary>
    /// Splits Params on commas, then each pair on '/', and passes the name and the parsed date to
    /// CustomADDateUser.Instance.Set.
    /// </summary>
    public void StringToUserADDate (string _str)
    {
        if (_str.Equals ("{}") || _str.IndexOf ("error") > -1)
            return;
        else {
            Dictionary <string, object>[] dicJson = JsonReader.Deserialize <Dictionary<string, object>[]> (_str);
            Dictionary <string, object> hit = dicJson [0];
            if (null != hit) {
                if (hit.ContainsKey ("Params")) {
                    string Params = Convert.ToString (hit ["Params"]);
                    if (!string.IsNullOrEmpty (Params)) {
                        if (Params.Length > 0) {
                            List <string> liParams = new List<string> (Params.Split (new char[]{','}));

                            for (int i = 0; i < liParams.Count; i++) {
                                string Param = liParams [i];
                                string[] splits = Param.Split (new char[]{'/'});
                                string key = splits [0];
                                // Each pair needs a slash and a date DateTime.Parse can read, or
                                // this throws.
                                DateTime value = DateTime.Parse (splits [1]);

                                CustomADDateUser.Instance.Set (key, value);
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Writes "failed" to the Unity log. It can be passed wherever a failure callback with no
    /// arguments is wanted.
    /// </summary>
    public void OnDefaultFailedAction ()
    {
        Debug.Log ("failed");
    }

    /// <summary>
    /// Serializes the arguments to JSON and sends them as a UTF-8 body with an apikey header and a
    /// JSON content type. It then waits in WaitForRequest, calls _onSuccess with the reply text or
    /// _onFailed on a transfer error, and resets the caution flag.
    /// </summary>
    public void Post (string _url, Dictionary<string, object> _args, Action<string> _onSuccess = null, Action _onFailed = null)
    {
        WWW _req = null;
        if (_args != null) {
            string param = JsonWriter.Serialize (_args);
            // An empty serialization returns without starting a request, so neither callback runs.
            if (String.IsNullOrEmpty (param))
                return;
            Dictionary<string, string> headers = new Dictionary<string, string> ();
            headers.Add ("apikey", "YOUR_API_KEY");
            headers.Add ("Content-Type", "application/json; charset=utf-8");
            byte[] bytes = Encoding.UTF8.GetBytes (param);
            // Giving WWW a body makes it send a POST to _url with the headers above.
            _req = new WWW (_url, bytes, headers);
        }

        // The lambda runs inside the coroutine once the request has finished.
        StartCoroutine (WaitForRequest (_req, (_str) => {
            // Null means the transfer reported an error. A successful empty body arrives as "" and
            // goes to _onSuccess.
            if (_str == null) {
                if (_onFailed != null)
                    _onFailed ();
            } else {
                if (_onSuccess != null)
                    _onSuccess (_req.text);
            }
            // Reset after every reply, success or failure, so suppressing the popup lasts only
            // until the next reply.
            bUsingCautionPopup = true;
        }));
    }

    /// <summary>
    /// Polls each frame for up to ten seconds of Time.deltaTime. Once two seconds have passed with
    /// the request still pending, it shows CautionPopup, and it hides the popup when the request
    /// finishes or errors or the ten seconds run out. It never cancels the request.
    /// </summary>
    private IEnumerator ProcCheckTimeOut (bool _useCaution, WWW _req)
    {
        float timer = 0f, mtimer = 10f;
        while (timer < mtimer) {
            yield return null;
            
            timer += Time.deltaTime;
            
            // Checked before the popup test, so a request that finishes in the same frame never
            // shows the popup.
            if (_req.isDone || _req.error != null)
                break;
            
            if (2f <= timer && _useCaution && CautionPopup != null)
                CautionPopup.SetActive (true);
        }
        
        // Hidden unconditionally at the end. A popup shown after two seconds therefore disappears
        // at ten seconds even if the request is still running.
        if (_useCaution && CautionPopup != null)
            CautionPopup.SetActive (false);
    }
    
    private IEnumerator WaitForRequest (WWW _www, Action<string> _delproc)
    {
        // The flag is captured now because Post resets it to true when any reply arrives, possibly
        // while this request is still pending.
        bool bUsed = bUsingCautionPopup;
        if (bUsed)
            StartCoroutine (ProcCheckTimeOut (bUsed, _www));
        
        // Yielding a WWW suspends this coroutine until the transfer completes or fails.
        yield return _www;
        
        // A result only counts as a success when the transfer is done with no error, and then the
        // reply text is passed on.
        if (_www.isDone && _www.error == null) {
            if (_delproc != null)
                _delproc (_www.text);
        }
        else if (!_www.isDone || _www.error != null) {
            // A null argument tells Post's lambda to take the failure path.
            if (_delproc != null)
                _delproc (null);
        }
    }

    /// <summary>
    /// Adds or replaces one ItemData per row in ItemData.dicItemDB, keyed by product ID. The loop
    /// runs before the only yield, so the whole table is filled inside the StartCoroutine call.
    /// </summary>
    IEnumerator InsertItemInLocalDB (Dictionary <string, object>[] json)
    {
        for (int i = 0; i < json.Length; i++) {
            Dictionary <string, object> hit = json [i];
            
            ItemData item = new ItemData
            {
                eType = (ItemData.ItemType)(Convert.ToInt32 (hit ["ProductType"])),
                nProductID = (ObscuredInt)(Convert.ToInt32 (hit ["ProductID"])),
                nPrice = (ObscuredInt)(Convert.ToInt32 (hit ["ProductPrice"])),
                nLevel = (ObscuredInt)(Convert.ToInt32 (hit ["ProductLevel"])),
                fAttack = (ObscuredFloat)(float)(Convert.ToDouble (hit ["AttackPoint"])),
                fMaxHP = (ObscuredFloat)(float)(Convert.ToDouble (hit ["MaxHPPoint"])),
                fCritical = (ObscuredFloat)(float)(Convert.ToDouble (hit ["Critical"])),
                strName = (ObscuredString)Convert.ToString (hit ["ProductName"])
            };
            
            // An existing entry for the same product ID is replaced, so the last row for an ID
            // wins.
            if (!ItemData.dicItemDB.ContainsKey (item.nProductID))
                ItemData.dicItemDB.Add (item.nProductID, item);
            else
                ItemData.dicItemDB [item.nProductID] = item;
        }
        
        // Single yield after all the work, which ends the coroutine on the next frame.
        yield return null;
    }
}
