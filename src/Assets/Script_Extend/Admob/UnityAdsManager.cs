/*
 * Singleton that stays loaded across scenes. IsReady reports every placement as ready, and Show
 * ignores the placement name and immediately runs procAfterResult if one is assigned.
 */
using System;
using UnityEngine;

public class UnityAdsManager : MonoBehaviour
{
    public static UnityAdsManager Instance = null;

    public Action procAfterResult;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {

        DontDestroyOnLoad(this.gameObject);
    }

    public bool IsReady(string _ad)
    {
        return true;
    }

    public void Show(string _ad)
    {
        if (procAfterResult != null)
            procAfterResult();
    }
}
