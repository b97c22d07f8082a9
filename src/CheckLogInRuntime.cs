/*
 * Copies the log lines held by the scene object named "Reporter" into a child Text, rebuilding the
 * text every frame while the list has entries.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CheckLogInRuntime : MonoBehaviour
{
    private GameObject report = null;
    private Text txt = null;

    void Start()
    {
        report = GameObject.Find("Reporter");
        txt = gameObject.GetComponentInChildren<Text>();
    }

    void Update()
    {
        // A missing Reporter or an empty log list leaves the previous text in place.
        if(report && 0 < report.GetComponent<Reporter>().liLogs.Count)
        {
            txt.text = string.Empty;

            List<string> li_lob = report.GetComponent<Reporter>().liLogs;

            for(int i = 0; i < li_lob.Count; i++)
            {
                txt.text += li_lob[i];
            }
        }
    }
}
