/*
 * Fires a volley of four wing bullets. Init activates each wing, places it at a fixed vertical
 * offset from this object, aims it at the target and passes on the owner. The carrier itself has
 * no trigger handling and never disposes.
 */
using UnityEngine;

public class BigBeeBullet5Ctrl : MonsterBulletBaseCtrl
{
    public  GameObject[] wings;
    /// <summary>
    /// World-unit offsets from top to bottom. Init indexes 0 to 3, so both wings and poss need at
    /// least four entries.
    /// </summary>
    public Vector3[] poss = new Vector3[] { new Vector3(0, 1.5f, 0), new Vector3(0,0.5f, 0), new Vector3(0, -0.5f, 0), new Vector3(0, -1.5f, 0) };

    public override void ActionBeforeDispose()
    {
    }

    public void Init(GameObject _target)
    {
        for (int i = 0; i < 4; ++i)
        {
            wings[i].SetActive(true);
            wings[i].transform.position = transform.position + poss[i];

            Vector2 dir = _target.transform.position - wings[i].transform.position;
            float deg = Vector2.Angle(dir, Vector2.right);

            dir.Normalize();

            // Mirrors the 0 to 180 angle for downward aims, e.g. a target straight below gives 90,
            // then 270.
            if (dir.y < 0)
                deg = 360 - deg;

            wings[i].transform.rotation = Quaternion.Euler(0, 0, deg);
            wings[i].GetComponent<LinearMovable>().velocity = dir * 5.04f;
            wings[i].GetComponent<BigBeeBullet4Ctrl>().Owner = Owner;
        }
    }
}
