/*
 * Loads a comma-separated language sheet from Resources into a key-to-strings table and serves it
 * through the static GetDiscript methods. The language column is picked from the device's system
 * language. Awake stores the instance the statics read, and Start fills the table, so a lookup
 * made before Start finishes returns "can't find key".
 */
using System.Runtime.Serialization.Formatters.Binary;

using System.Collections.Generic;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class LocalizedDiscription : MonoBehaviour
{
    public enum Local_Type
    {
        Local_Kor = 0,
        Local_Eng,
        Local_Jp,

        Local_Type_End
    }
    /// <summary>
    /// Shared current language, also read by shop scripts; every Init call resets it.
    /// </summary>
    public static Local_Type eType = Local_Type.Local_Kor;

    static LocalizedDiscription Instance;

    Dictionary<string, List<string>> dicDiscript = new Dictionary<string, List<string>>();

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        Init("Datas/TGS_LittleMage_Language - LanguageSheet");

        DontDestroyOnLoad(gameObject);
    }

    void Init(string _filename, char _split = ',')
    {
        TextAsset targetFile = Resources.Load<TextAsset>(_filename);

        eType = Local_Type.Local_Kor;

        // Korean selects Local_Kor, while English, Japanese and every other language select
        // Local_Eng.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean: // 한국어
                eType = Local_Type.Local_Kor;
                break;

            case SystemLanguage.English:
                eType = Local_Type.Local_Eng;
                break;

            case SystemLanguage.Japanese:
                eType = Local_Type.Local_Eng;
                break;

            default:
                eType = Local_Type.Local_Eng;
                break;
        }

        if (targetFile != null)
        {
            var strFile = targetFile.text;
            var strLine = strFile.Split('\n');
            
            // Starts at 1 to skip the header row. In each cell, {c} stands for a comma, {dq} for a
            // double quote and a literal backslash-n for a newline. For example, the row
            // "k,a{c}b,c,d" becomes key k with the list ["a,b","c","d"].
            for (var i = 1; i < strLine.Length; i++)
            {
                var args = strLine[i].Split(_split);

                var temp = new List<string>(args);
                var key = args[0];

                for (int j = 0; j < temp.Count; j++)
                {
                    temp[j] = temp[j].Replace("{c}", ",");
                    temp[j] = temp[j].Replace("{dq}", "\"");
                    temp[j] = temp[j].Replace("\\n", "\n");
                }

                // Dropping the key column makes index 0 match Local_Kor, 1 match Local_Eng and 2
                // match Local_Jp.
                temp.RemoveAt(0);

                // On a duplicate key, the first row is kept and the later key is logged.
                if (!dicDiscript.ContainsKey(key))
                {
                    dicDiscript.Add(key, temp);
                }
                else
                {
                    // 스트링 키값 중복으로 인한 로컬라이즈 실패 반환입니다.
                    Debug.LogError(key);
                }
            }
        }
    }

    public static string GetDiscript(string _key)
    {
        return GetDiscript(_key, eType);
    }

    /// <summary>
    /// The row is indexed by the enum value, so each row needs a column for every language that may
    /// be requested.
    /// </summary>
    public static string GetDiscript(string _key, Local_Type _type)
    {
        var strReturn = string.Empty;

        if (Instance.dicDiscript.ContainsKey(_key))
        {
            List<string> temp = new List<string>();
            if (Instance.dicDiscript.TryGetValue(_key, out temp))
            {
                strReturn = temp[(int)_type];
            }
            else
            {
                // 공통 언어표 내부에 잘못된 로컬라이즈가 있습니다.
                strReturn = "can't find localized text";
            }
        }
        else
        {
            // 공통 언어표 내부에 잘못된 로컬라이즈 키값 반환입니다.
            strReturn = "can't find key";
        }

        return strReturn;
    }
}
