/*
 * Shared base for monster projectiles: the attacking monster, the pool it returns to, and a
 * disposal hook each subclass defines.
 */
using UnityEngine;

public abstract class MonsterBulletBaseCtrl : MonoBehaviour {

    public GameObject Owner;
    public ObjectPool Pool;

    public abstract void ActionBeforeDispose();
}
