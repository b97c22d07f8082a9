/*
 * An unbreakable stone given a large Init value on each enable.
 */
using UnityEngine;

public class NormalWallCtrl : StoneBaseCtrl
{ 
    void OnEnable()
    {
        Init(99999999);
    }

    public override bool IsBrokenable()
    {
        return false;
    }
}
