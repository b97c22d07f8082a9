/*
 * An unbreakable stone given a large Init value on each enable; it keeps the base
 * CheckBulletDispose.
 */
using UnityEngine;

public class GoldWallCtrl : StoneBaseCtrl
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
