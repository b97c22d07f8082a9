/*
 * Keeps a last-seen time for each named ad or reward slot and persists the times as formatted
 * strings in ObscuredPrefs; DateTime.MinValue means never seen. Init or Apply registers names, and
 * Load only refreshes names already registered, so registration must come before Load. View stamps
 * the current game time. GetSpan and IsVaild turn the stored time into elapsed time and a
 * never-seen flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class CustomADDateUser : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the object stays across scene loads through DontDestroyOnLoad.
    /// </summary>
    public static CustomADDateUser Instance = null;
    public static string[] strADDateName =
    {
        "inter_banner",
        "reward_stage_die",
        "reward_daydg",
        "reward_normal_gacha_weapon",
        "reward_normal_gacha_cloth",
        "reward_coin",
        "reward_ruby",
        "free_weapon",
        "free_cloth",
        "ruby_daygoblin",
        "ruby_daygolem",
        "reward_openskillslot",
    };

    private Dictionary<string, DateTime> dicDate = new Dictionary<string, DateTime>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Load()
    {
        if (dicDate != null)
        {
            List<string> li_key = new List<string>(dicDate.Keys);

            for (int i = 0; i < li_key.Count; i++)
            {
                string strName = li_key[i];
                string strKey = string.Format("date_{0}", strName);
                // A name with no saved string falls back to MinValue, the same as never seen.
                string strValue = ObscuredPrefs.GetString(strKey, DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));

                if (dicDate.ContainsKey(strName))
                {
                    dicDate[strName] = DateTime.Parse(strValue);
                }
                else
                {
                    dicDate.Add(strName, DateTime.Parse(strValue));
                }
            }
        }
    }

    public void Save()
    {
        foreach (var pair in dicDate)
        {
            // Uses the same format that Load parses back; it stops at whole seconds, so sub-second
            // parts are dropped.
            ObscuredPrefs.SetString(string.Format("date_{0}", pair.Key), pair.Value.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    public void ReSet()
    {
        // Clears memory, re-registers every listed name at MinValue and writes MinValue to prefs
        // at once, while the other changes wait for Save.
        dicDate.Clear();
        Init();
        for (int i = 0; i < strADDateName.Length; i++)
        {
            ObscuredPrefs.SetString(string.Format("date_{0}", strADDateName[i]), DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    public void Init()
    {
        for (int i = 0; i < strADDateName.Length; i++)
        {
            Apply(strADDateName[i]);
        }
    }

    public void Apply(string _name)
    {
        if (dicDate.ContainsKey(_name) == false)
        {
            dicDate.Add(_name, DateTime.MinValue);
        }
    }

    public void View(string _name)
    {
        if (dicDate.ContainsKey(_name))
        {
            dicDate[_name] = GameTime.Now;
        }
        else
        {
            // An unknown name is only registered at MinValue here, so it gets a timestamp on its
            // second View.
            dicDate.Add(_name, DateTime.MinValue);
        }
    }

    public DateTime Get(string _name)
    {
        if (dicDate.ContainsKey(_name))
        {
            return dicDate[_name];
        }

        return DateTime.MinValue;
    }

    public void Set(string _name, DateTime _date)
    {
        if (dicDate.ContainsKey(_name))
        {
            dicDate[_name] = _date;
        }
        else
        {
            dicDate.Add(_name, _date);
        }
    }

    public TimeSpan GetSpan(string _name)
    {
        if (dicDate.ContainsKey(_name) == true)
        {
            if (dicDate[_name].Equals(DateTime.MinValue) == false)
            {
                // Elapsed time since the last View; zero for unknown or never-seen names.
                return GameTime.Now - dicDate[_name];
            }
        }

        return new TimeSpan(0);
    }

    public bool IsVaild(string _name)
    {
        if (dicDate.ContainsKey(_name))
        {
            // True means never seen: unknown names and MinValue entries both count.
            return dicDate[_name].Equals(DateTime.MinValue);
        }

        return true;
    }
}
