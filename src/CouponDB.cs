/*
 * Validates coupon codes against fixed tables of four-character IDs and keeps an integer state for
 * each ID, persisted through ObscuredPrefs. Init must run first to register every table ID with
 * state 0. Load then overwrites those states from saved preferences, and Save writes them back
 * under one key per ID. Compare checks a code's shape and whether its second group matches a table
 * ID, and GetState and SetState look up the state by that same second group.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class CouponDB
{
    //예약 쿠폰 타입 1
    private static ObscuredString[] Coupons_reservation_type1 = 
    {
        "2844",
        "4318",
        "1838",
    };

    //예약 쿠폰 타입 2
    private static ObscuredString[] Coupons_reservation_type2 = 
    {
        "3226",
        "9098",
        "1228",
    };

    //사용 쿠폰 타입 1
    private static ObscuredString[] Coupons_type1 = 
    {
        "9018",
        "2084",
        "3128",
    };

    //사용 쿠폰 타입 2
    private static ObscuredString[] Coupons_type2 = 
    {
        "2297",
        "8081",
        "7760",
    };

    //사용 쿠폰 타입 3
    private static ObscuredString[] Coupons_type3 = 
    {
        "8551",
        "8439",
        "9217",
    };

    //사용 쿠폰 타입 4
    private static ObscuredString[] Coupons_type4 = 
    {
        "4568",
        "5583",
        "2939",
    };
    
    /// <summary>
    /// Holds the state for each coupon ID; keys come only from the tables through Init, so an ID
    /// missing here is unknown.
    /// </summary>
    static Dictionary<ObscuredString, ObscuredInt> dicCouponStates = new Dictionary<ObscuredString, ObscuredInt>();

    public static void Init()
    {
        // Each table holds three IDs, so one index walks all six tables in step; an ID repeated
        // across tables is added once.
        for (int i = 0; i < Coupons_type3.Length; i++)
        {
            if (dicCouponStates.ContainsKey(Coupons_reservation_type1[i]) == false)
                dicCouponStates.Add(Coupons_reservation_type1[i], 0);
            if (dicCouponStates.ContainsKey(Coupons_reservation_type2[i]) == false)
                dicCouponStates.Add(Coupons_reservation_type2[i], 0);
            if (dicCouponStates.ContainsKey(Coupons_type1[i]) == false)
                dicCouponStates.Add(Coupons_type1[i], 0);
            if (dicCouponStates.ContainsKey(Coupons_type2[i]) == false)
                dicCouponStates.Add(Coupons_type2[i], 0);
            if (dicCouponStates.ContainsKey(Coupons_type3[i]) == false)
                dicCouponStates.Add(Coupons_type3[i], 0);
            if (dicCouponStates.ContainsKey(Coupons_type4[i]) == false)
                dicCouponStates.Add(Coupons_type4[i], 0);
        }
    }

    public static void ReSet()
    {
        // The keys are copied first because the loop writes to the dictionary and cannot do so
        // while enumerating its key collection.
        List<ObscuredString> li_key = new List<ObscuredString>(dicCouponStates.Keys);
        
        for (int i = 0; i < li_key.Count; i++)
        {
            string strKey = li_key[i].GetDecrypted();

            if (dicCouponStates.ContainsKey(strKey) == false)
            {
                dicCouponStates.Add(strKey, 0);
            }
            else
            {
                // Only the in-memory states are zeroed; saved states stay unchanged until Save
                // runs.
                dicCouponStates[strKey] = 0;
            }
        }
    }

    public static void Save()
    {
        

        foreach (var pair in dicCouponStates)
        {
            // The key takes the form "coupon_<ID>_state", e.g. "coupon_9018_state".
            ObscuredPrefs.SetInt(string.Format("coupon_{0}_state", pair.Key.GetDecrypted()), pair.Value);
        }
    }

    public static void Load()
    {
        List<ObscuredString> li_key = new List<ObscuredString>(dicCouponStates.Keys);

        for (int i = 0; i < li_key.Count; i++)
        {
            string strKey = li_key[i].GetDecrypted();
            // A missing preference reads as 0, the same as a fresh Init.
            int iValue = ObscuredPrefs.GetInt(string.Format("coupon_{0}_state", strKey), 0);

            if (dicCouponStates.ContainsKey(strKey) == false)
            {
                dicCouponStates.Add(strKey, iValue);
            }
            else
            {
                dicCouponStates[strKey] = iValue;
            }
        }
    }

    /// <summary>
    /// Returns true when the code is 19 characters split by '-' into four groups of four, the first
    /// group does not start with '0', and the second group equals _sign; e.g. "1234-9018-0000-0000"
    /// passes for "9018" while "0234-9018-0000-0000" fails.
    /// </summary>
    public static bool Compare(string _sign, string _coupon)
    {
        bool _ret = false;

        if (_coupon.Length != 19) 
            return false;

        List<string> li_str = new List<string>(_coupon.Split('-'));

        _ret = li_str.Count == 4;
        // Short-circuiting on _ret keeps the group indexing from running unless exactly four
        // groups exist.
        _ret = _ret && li_str[0].Length == 4 && li_str[1].Length == 4 && li_str[2].Length == 4 && li_str[3].Length == 4;
        _ret = _ret && li_str[0][0].Equals('0') == false;
        _ret = _ret && _sign.Equals(li_str[1]) == true;

        return _ret;
    }

    /// <summary>
    /// Tries every table ID in turn and returns true at the first one that equals the code's second
    /// group.
    /// </summary>
    public static bool Compare(string _coupon)
    {
        for (int i = 0; i < Coupons_reservation_type1.Length; i++)
        {
            bool _ret = false;

            if ((_ret = Compare(Coupons_reservation_type1[i], _coupon)) == true)
                return _ret;

            if ((_ret = Compare(Coupons_reservation_type2[i], _coupon)) == true)
                return _ret;

            if ((_ret = Compare(Coupons_type1[i], _coupon)) == true)
                return _ret;

            if ((_ret = Compare(Coupons_type2[i], _coupon)) == true)
                return _ret;

            if ((_ret = Compare(Coupons_type3[i], _coupon)) == true)
                return _ret;

            if ((_ret = Compare(Coupons_type4[i], _coupon)) == true)
                return _ret;
        }

        return false;
    }

    public static int GetState(string _coupon)
    {
        // Expects at least one '-' in the code, as after a successful Compare; the second group is
        // the ID.
        List<string> li_str = new List<string>(_coupon.Split('-'));
        string strID = li_str[1];

        if (dicCouponStates.ContainsKey(strID))
        {
            return dicCouponStates[strID];
        }

        // An unregistered ID reports state 1.
        return 1;
    }

    public static void SetState(string _coupon, int _state)
    {
        List<string> li_str = new List<string>(_coupon.Split('-'));
        string strID = li_str[1];

        // Setting an unregistered ID is ignored rather than added.
        if (dicCouponStates.ContainsKey(strID))
        {
            dicCouponStates[strID] = _state;
        }
    }
}
