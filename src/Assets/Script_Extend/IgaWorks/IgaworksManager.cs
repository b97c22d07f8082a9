/*
 * Forwards session, analytics, purchase and push calls to the Igaworks plugin through one
 * singleton that stays loaded across scenes. Awake initializes the plugin, which is before any
 * other script's Start can call through Instance. FirstTimeExperience, Retention and Buy also keep
 * per-activity counts in memory. The matching Get methods read those counts back and return -1 for
 * an activity never reported.
 */
using System.Collections.Generic;
using UnityEngine;
using IgaworksUnityAOS;

public class IgaworksManager : MonoBehaviour
{
    public static IgaworksManager Instance = null;

    /// <summary>
    /// These count only calls made through this object since it was created; nothing here saves or
    /// loads them.
    /// </summary>
    private Dictionary<string, int> dicFirstFlags = new Dictionary<string, int>();
    private Dictionary<string, int> dicRetentionFlags = new Dictionary<string, int>();
    private Dictionary<string, int> dicBuyFlags = new Dictionary<string, int>();

    private void Awake()
    {
        Instance = this;
        InitPlugin();
    }

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public void InitPlugin()
    {
        IgaworksUnityPluginAOS.InitPlugin();
    }

    public void StartSession()
    {
        IgaworksUnityPluginAOS.Common.startSession();
    }

    public void EndSession()
    {
        IgaworksUnityPluginAOS.Common.endSession();
    }

    /// <summary>
    /// Reads AppData.strUserID at call time, so that value must be set before this runs.
    /// </summary>
    public void SetUserID()
    {
        IgaworksUnityPluginAOS.Common.setUserId(AppData.strUserID);
    }

    /// <summary>
    /// Records the activity once with a value of 1; later calls still reach the plugin but leave
    /// the entry unchanged.
    /// </summary>
    public void FirstTimeExperience(string _activity)
    {
        IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(_activity);

        if (!dicFirstFlags.ContainsKey(_activity))
            dicFirstFlags.Add(_activity, 1);
    }

    public int GetFirstTimeExperience(string _activity)
    {
        if (dicFirstFlags.ContainsKey(_activity))
            return dicFirstFlags[_activity];
        return -1;
    }

    public void Purchase(
        string _orderID,
        string _productID,
        string _productName,
        double _price,
        int _count,
        string _currency,
        string _category)
    {
        IgaworksUnityPluginAOS.Adbrix.purchase(_orderID, _productID, _productName, _price, _count, _currency, _category);
    }

    /// <summary>
    /// Each call adds one, so reporting "stage1" twice makes GetRetention("stage1") return 2.
    /// </summary>
    public void Retention(string _activity)
    {
        IgaworksUnityPluginAOS.Adbrix.retention(_activity);

        if (dicRetentionFlags.ContainsKey(_activity))
            dicRetentionFlags[_activity]++;
        else
            dicRetentionFlags.Add(_activity, 1);
    }

    public int GetRetention(string _activity)
    {
        if (dicRetentionFlags.ContainsKey(_activity))
            return dicRetentionFlags[_activity];
        return -1;
    }

    /// <summary>
    /// Counts the same way as Retention, in its own dictionary.
    /// </summary>
    public void Buy(string _activity)
    {
        IgaworksUnityPluginAOS.Adbrix.buy(_activity);

        if (dicBuyFlags.ContainsKey(_activity))
            dicBuyFlags[_activity]++;
        else
            dicBuyFlags.Add(_activity, 1);
    }

    public int GetBuy(string _activity)
    {
        if (dicBuyFlags.ContainsKey(_activity))
            return dicBuyFlags[_activity];
        return -1;
    }

    public void InitLiveOps()
    {
        IgaworksUnityPluginAOS.LiveOps.initialize();
    }

    public void ResumeLiveOps()
    {
        IgaworksUnityPluginAOS.LiveOps.resume();
    }

    public void PauseLiveOps()
    {
        IgaworksUnityPluginAOS.LiveOps.pause();
    }

    public void SetPushOption(bool _push)
    {
        IgaworksUnityPluginAOS.LiveOps.enableService(_push);
    }

    public void ClientPush(int _delay, string _msg, int _id, bool _always)
    {
        IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(_delay, _msg, _id, _always);
    }
}
