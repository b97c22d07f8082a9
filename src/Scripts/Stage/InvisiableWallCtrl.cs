/*
 * A stone that cannot break and never disposes projectiles, given a large Init value on each
 * enable.
 */
using UnityEngine;

public class InvisiableWallCtrl : StoneBaseCtrl
{
    void OnEnable()
    {
        Init(999999999);
    }

    public override bool IsBrokenable()
    {
        return false;
    }

    public override bool CheckBulletDispose()
    {
        return false;
    }
}
