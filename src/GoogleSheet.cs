/*
 * Downloads a Google Visualization query response for a configured sheet and turns it into a
 * lookup from row key to per-language strings. GetAllDataFromSheet starts the Get coroutine, which
 * passes the decoded body, or an empty string on error, to TranslationData. TranslationData strips
 * the response wrapper, parses the JSON, fills dicData and then fires After_create_data. GetText
 * reads from dicData, so it returns empty text until a parse has succeeded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using JsonFx.Json;

public class GoogleSheet : MonoBehaviour
{
    public enum LanguageType_In_Sheet
    {
        Lang_Kor,
        Lang_Eng,
        /// <summary>
        /// Its value, 2, equals the number of language entries listed before it.
        /// </summary>
        LanguageType_In_Sheet_End
    }

    public static GoogleSheet Instance = null;

    /// <summary>
    /// Invoked after every TranslationData call, including one that received empty data and parsed
    /// nothing.
    /// </summary>
    public Action After_create_data;

    public string strSheetURL = string.Empty;
    public string strSheetKey = string.Empty;
    string strSheetData = string.Empty;

    Dictionary<string, List<string>> dicData = null;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void GetAllDataFromSheet()
    {
        StartCoroutine(Get(TranslationData));
        
    }

    public void TranslationData(string _data)
    {
        if (!string.IsNullOrEmpty(_data))
        {
            strSheetData = _data;

            
            string strHead = "/*O_o*/\ngoogle.visualization.Query.setResponse(";
            string strTail = @");";

            // If the head text is absent, IndexOf returns -1 and Remove throws.
            int row = strSheetData.IndexOf(strHead);
            strSheetData = strSheetData.Remove(row, strHead.Length);
            

            int lastrow = strSheetData.LastIndexOf(strTail);
            strSheetData = strSheetData.Remove(lastrow, strTail.Length);
            

            var data = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(strSheetData);

            var newdata = data["table"] as Dictionary<string, object>;
            var newdata2 = newdata["rows"] as Dictionary<string, object>[];

            dicData = new Dictionary<string, List<string>>();
            // Starts at 1, so the first returned row is skipped. The first value of each row
            // dictionary is taken as its cell array.
            for (int i = 1; i < newdata2.Length; ++i)
            {
                var newdata3 = newdata2[i];

                var values = new List<object>(newdata3.Values);

                var cells = values[0] as Dictionary<string, object>[];

                // Column 0 is the key and the remaining columns become the language list in column
                // order. A repeated key makes Add throw.
                var key = Convert.ToString(cells[0]["v"]);
                var langs = new List<string>();
                for (int n = 1; n < cells.Length; ++n)
                {
                    string lang = Convert.ToString(cells[n]["v"]);
                    langs.Add(lang);
                }
                dicData.Add(key, langs);
            }
        }

        if (After_create_data != null)
            After_create_data();
    }

    IEnumerator Get(System.Action<string> _after)
    {
        // The URL is a plain concatenation of strSheetURL and strSheetKey.
        string strForm = string.Format("{0}{1}", strSheetURL, strSheetKey);

        WWW www = new WWW(strForm);
        yield return www;
        if (_after != null)
            if (www.isDone && www.error == null)
            {
                string received = System.Text.Encoding.UTF8.GetString(www.bytes);
                _after(received);
                
            }
            else
            {
                _after(string.Empty);
                
            }
    }

    public string GetText(string _key, LanguageType_In_Sheet _type)
    {
        if (dicData == null) return string.Empty;

        // The enum ordinal indexes the list, so Lang_Kor reads sheet column 1 and Lang_Eng column
        // 2. An unknown key throws.
        return dicData[_key][(int)_type];
    }

}
