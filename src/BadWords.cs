/*
 * Flags text that contains any entry of a fixed word list, matched as a lowercase substring, so
 * one static call can screen a user-entered string.
 */
using UnityEngine;
using System.Collections.Generic;

public class BadWords
{
    public static bool IsBad(string _str)
    {
        bool _ret = false;

        string _str_List = _str.ToLower();
        // The match is by substring, so "Sussex" lowercases to "sussex" and matches "sex"; a null
        // input throws at ToLower.
        _ret = (Words.FindAll(s => _str_List.IndexOf(s) > -1) ).Count > 0;

        return _ret;
    }

    public static List<string> Words = new List<string>()
    {
        "병신",
        "보지",
        "자지",
        "엠창",
        "시발",
        "씨발",
        "섹스",
        "나치",
        "좆",
        "가슴",
        "즐",
        "fuck",
        "suck",
        "dick",
        "cock",
        "pussy",
        "sex",
        "nazi",
        "ジャーク",
        "バカ",
        "おちんちん",
        "ちんちん",
        "コック",
        "プッシー",
        "セックス",
        "ファック",
        "おっぱい",
        "ナチ",
    };
}
