/*
 * A breakable stage object. Each CheckStateAndAction call takes one HP. At zero or below, if
 * IsBrokenable allows, it runs ActionAfterBroken and returns the object to Pool.
 */
using UnityEngine;

public class StoneBaseCtrl : MonoBehaviour
{
    public ObjectPool Pool;
    public string strUUID = string.Empty;
    public int nSpr;
    public int nHP = 1;

    public void Init(int _hp)
    {
        nHP = _hp;
    }

    public virtual bool IsBrokenable()
    {
        return true;
    }

    public virtual bool CheckBulletDispose()
    {
        return true;
    }

    public virtual void ActionAfterBroken()
    {
    }

    public void CheckStateAndAction()
    {
        nHP--;
        if (nHP <= 0 && IsBrokenable())
        {
            ActionAfterBroken();
            Pool.Free(gameObject);
        }
    }
}
