/*
 * Tracks hidden goals, each an entry that pairs a float progress value with a completion flag and
 * a threshold test. Init seeds the fixed set of entries, gameplay code raises values through
 * AddValue or SetValue, and Reflesh runs each test to mark unfinished entries as done and return
 * how many finished. Save and Load copy the value and the flag of every entry to and from
 * ObscuredPrefs, and for login states above guest they also call the serverless manager. One
 * instance is reached through the static Instance and survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public class HiddenStatus : MonoBehaviour
{
    /// <summary>
    /// One hidden goal: its name, its progress value, whether it is done, and the test that decides
    /// completion from the value.
    /// </summary>
    public class StatusData
    {
        public ObscuredString strStatusName = string.Empty;
        /// <summary>
        /// Only Reflesh sets this to 1, and once it is 1, AddValue and SetValue stop changing
        /// fValue, so progress stays frozen at the value it reached.
        /// </summary>
        public ObscuredInt nState = 0;              // 0 : 완료하지 않음  1 : 완료함
        /// <summary>
        /// The unit depends on the entry: the stage entries hold counts, while the playtime entries
        /// compare against seconds.
        /// </summary>
        public ObscuredFloat fValue = 0f;
        /// <summary>
        /// Not saved or loaded; it is only assigned in Init, and IsClear calls it directly, so
        /// every entry must have it set.
        /// </summary>
        public System.Func<float, bool> prop;        // 히든 달성 조건
    }

    /// <summary>
    /// Keys equal each entry's strStatusName, and the decrypted key is also what builds the prefs
    /// key names in Save and Load.
    /// </summary>
    public Dictionary<ObscuredString, StatusData> dicStatus = new Dictionary<ObscuredString, StatusData>();


    public static HiddenStatus Instance = null;


	void Awake ()
    {
        // Each Awake overwrites the static reference, so the component that woke last is the one
        // Instance refers to.
        Instance = this;
    }


    void Start()
    {
        // Keeps this object, and with it the dictionary and its progress, alive when scenes
        // change.
        GameObject.DontDestroyOnLoad(gameObject);
    }


    /// <summary>
    /// 기본 세팅
    /// </summary>
    public void Init(bool _reset = false)
    {
        // Resetting also discards all progress, so the block below seeds every entry again with
        // value 0 and state 0.
        if (_reset)
            dicStatus.Clear();

        // Seeding happens only when the dictionary is empty, so a repeated Init without reset
        // leaves progress alone and Add never meets a duplicate key.
        if (dicStatus.Count == 0)
        {
            // Ten stage entries, each done at a value of 10 or more: for example, ten AddValue
            // calls of 1 on "stage3-10" take 9 to 10 and the test passes.
            dicStatus.Add("stage1-10", new StatusData() { strStatusName = "stage1-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage2-10", new StatusData() { strStatusName = "stage2-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage3-10", new StatusData() { strStatusName = "stage3-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage4-10", new StatusData() { strStatusName = "stage4-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage5-10", new StatusData() { strStatusName = "stage5-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage6-10", new StatusData() { strStatusName = "stage6-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage7-10", new StatusData() { strStatusName = "stage7-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage8-10", new StatusData() { strStatusName = "stage8-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage9-10", new StatusData() { strStatusName = "stage9-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("stage10-10", new StatusData() { strStatusName = "stage10-10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });

            dicStatus.Add("hp100clear_1", new StatusData() { strStatusName = "hp100clear_1", nState = 0, fValue = 0f, prop = (float value) => { return value >= 1f; } });
            dicStatus.Add("hp100clear_5", new StatusData() { strStatusName = "hp100clear_5", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("hp100clear_10", new StatusData() { strStatusName = "hp100clear_10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });

            // Ten boss entries, all with the same threshold of 5.
            dicStatus.Add("boss5kill_1", new StatusData() { strStatusName = "boss5kill_1", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_2", new StatusData() { strStatusName = "boss5kill_2", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_3", new StatusData() { strStatusName = "boss5kill_3", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_4", new StatusData() { strStatusName = "boss5kill_4", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_5", new StatusData() { strStatusName = "boss5kill_5", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_6", new StatusData() { strStatusName = "boss5kill_6", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_7", new StatusData() { strStatusName = "boss5kill_7", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_8", new StatusData() { strStatusName = "boss5kill_8", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_9", new StatusData() { strStatusName = "boss5kill_9", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });
            dicStatus.Add("boss5kill_10", new StatusData() { strStatusName = "boss5kill_10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 5f; } });

            dicStatus.Add("hp1clear", new StatusData() { strStatusName = "hp1clear", nState = 0, fValue = 0f, prop = (float value) => { return value >= 1f; } });

            // The test only checks that the value is at least 100.
            dicStatus.Add("stagein100sec", new StatusData() { strStatusName = "stagein100sec", nState = 0, fValue = 0f, prop = (float value) => { return value >= 100f; } });

            dicStatus.Add("noskill5-7clear", new StatusData() { strStatusName = "noskill5-7clear", nState = 0, fValue = 0f, prop = (float value) => { return value >= 1f; } });

            dicStatus.Add("nocloth9-1clear", new StatusData() { strStatusName = "nocloth9-1clear", nState = 0, fValue = 0f, prop = (float value) => { return value >= 1f; } });

            dicStatus.Add("kill_200", new StatusData() { strStatusName = "kill_200", nState = 0, fValue = 0f, prop = (float value) => { return value >= 200f; } });
            dicStatus.Add("kill_700", new StatusData() { strStatusName = "kill_700", nState = 0, fValue = 0f, prop = (float value) => { return value >= 700f; } });
            dicStatus.Add("kill_1500", new StatusData() { strStatusName = "kill_1500", nState = 0, fValue = 0f, prop = (float value) => { return value >= 1500f; } });

            dicStatus.Add("goldgblkill_10", new StatusData() { strStatusName = "goldgblkill_10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });
            dicStatus.Add("goldgblkill_20", new StatusData() { strStatusName = "goldgblkill_20", nState = 0, fValue = 0f, prop = (float value) => { return value >= 20f; } });

            dicStatus.Add("noskill_goldgbl_30", new StatusData() { strStatusName = "noskill_goldgbl_30", nState = 0, fValue = 0f, prop = (float value) => { return value >= 30f; } });

            dicStatus.Add("loongolem_damage_10000", new StatusData() { strStatusName = "loongolem_damage_10000", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10000f; } });

            dicStatus.Add("wb_enter21", new StatusData() { strStatusName = "wb_enter21", nState = 0, fValue = 0f, prop = (float value) => { return value >= 21f; } });

            dicStatus.Add("winfromupper", new StatusData() { strStatusName = "winfromupper", nState = 0, fValue = 0f, prop = (float value) => { return value >= 1f; } });

            dicStatus.Add("skillloon_123", new StatusData() { strStatusName = "skillloon_123", nState = 0, fValue = 0f, prop = (float value) => { return value >= 123f; } });

            dicStatus.Add("upgrade10", new StatusData() { strStatusName = "upgrade10", nState = 0, fValue = 0f, prop = (float value) => { return value >= 10f; } });

            // The threshold is 3 × 3600 = 10800, and the next entry uses 7 × 3600 = 25200, so
            // playtime values must be fed in seconds.
            dicStatus.Add("playtime_3hour", new StatusData() { strStatusName = "playtime_3hour", nState = 0, fValue = 0f, prop = (float value) => { return value >= 3f * (60.0f * 60.0f); } });
            dicStatus.Add("playtime_7hour", new StatusData() { strStatusName = "playtime_7hour", nState = 0, fValue = 0f, prop = (float value) => { return value >= 7f * (60.0f * 60.0f); } });
        }
    }


    /// <summary>
    /// 저장하기
    /// </summary>
    public void Save()
    {
        foreach(var data in dicStatus)
        {
            // Each entry is stored under two keys, "hidden_<name>" for the value and
            // "hidden_<name>_state" for the flag, built from the plain decrypted name.
            ObscuredPrefs.SetFloat(string.Format("hidden_{0}", data.Key.GetDecrypted()), data.Value.fValue);
            ObscuredPrefs.SetInt(string.Format("hidden_{0}_state", data.Key.GetDecrypted()), data.Value.nState);
        }

        // Compares the login enum by order, so only states declared after LOGIN_GUEST reach the
        // server call, while guests keep their progress locally only.
        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            // The flag is cleared before the upload request, which is called with both arguments
            // null.
            ServerlessManager.Instance.bUsingCautionPopup = false;
            ServerlessManager.Instance.Insert_In_Server_UserHiddenStatusState(null, null);
        }
    }


    /// <summary>
    /// 불러오기
    /// </summary>
    public void Load()
    {
        // Only the keys already in the dictionary are read below, so an empty dictionary is seeded
        // first, and Load works without a prior Init.
        if(dicStatus.Count == 0)
        {
            Init();
        }

        List<ObscuredString> listKeys = new List<ObscuredString>(dicStatus.Keys);
        for (int i = 0; i < listKeys.Count; ++i)
        {
            // Names with no saved value fall back to 0 and state 0, so a goal that was never saved
            // starts with no progress and not done.
            dicStatus[listKeys[i]].fValue = ObscuredPrefs.GetFloat(string.Format("hidden_{0}", listKeys[i].GetDecrypted()), 0f);
            dicStatus[listKeys[i]].nState = ObscuredPrefs.GetInt(string.Format("hidden_{0}_state", listKeys[i].GetDecrypted()), 0);
        }

        if (AppData.eLoginState > AppData.LOGIN_STATE.LOGIN_GUEST)
        {
            // Runs after the local read, for the same login states that Save uploads for.
            ServerlessManager.Instance.Load_From_Server_UserHiddenStatusState(null, null);
        }
    }


    /// <summary>
    /// 값 추가
    /// </summary>
    public void AddValue(string _key, float _add)
    {
        // Unknown keys are ignored. Finished entries are ignored too: with state 1, an add of 5
        // leaves the value unchanged.
        if (dicStatus.ContainsKey(_key) && dicStatus[_key].nState == 0)
            dicStatus[_key].fValue += _add;
    }
    /// <summary>
    /// Replaces the value rather than adding to it, with the same guards as AddValue.
    /// </summary>
    public void SetValue(string _key, float _value)
    {
        if (dicStatus.ContainsKey(_key) && dicStatus[_key].nState == 0)
            dicStatus[_key].fValue = _value;
    }


    /// <summary>
    /// 값 불러오기
    /// </summary>
    public float GetValue(string _key)
    {
        // Unknown keys return 0, which looks the same as an entry with no progress.
        if (dicStatus.ContainsKey(_key))
            return dicStatus[_key].fValue;

        return 0f;
    }


    /// <summary>
    /// 히든 달성 확인 - 달성 : true 
    /// </summary>
    public bool IsClear(string _key)
    {
        // Checks only the threshold and not nState, so a finished entry keeps reporting true, and
        // an unknown key reports false.
        if (dicStatus.ContainsKey(_key))
        {
            StatusData data = dicStatus[_key];
            return data.prop(data.fValue);
        }

        return false;
    }


    /// <summary>
    /// 상태 갱신
    /// </summary>
    public int Reflesh()
    {
        // Returns only the entries finished by this call: if kill_200 and kill_700 both hold 250,
        // only kill_200 flips and the result is 1, and calling again returns 0 until more progress
        // passes a threshold.
        List<ObscuredString> listKeys = new List<ObscuredString>(dicStatus.Keys);
        int nCount = 0;
        for(int i = 0; i < listKeys.Count; ++i)
        {
            ObscuredString strKey = listKeys[i];
            StatusData data = dicStatus[strKey];

            // IsClear takes a plain string, so the key is decrypted before the lookup.
            if (data.nState == 0 && IsClear(strKey.GetDecrypted()))
            {
                // The flag changes only in memory, and Save must run for it to persist.
                data.nState = 1;
                nCount++;
            }
        }

        return nCount;
    }
}
