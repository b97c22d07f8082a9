/*
 * Burst effect made of child bullets. Start builds a local pool from the bullets array and records
 * each bullet's starting local position. Init puts them all back there as static bodies and starts
 * two coroutines: one drifts the effect along the owner's facing and pools it after 4.5 seconds,
 * the other launches the bullets outward after 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OgreEffectCtrl : MonsterBulletBaseCtrl {

    public GameObject[] bullets;
    public ObjectPool Bullets = new ObjectPool();
    /// <summary>
    /// Holds at most 29 bullets; Start fills one slot per pooled bullet and Init restores positions
    /// from it.
    /// </summary>
    Vector3[] vOriPos = new Vector3[29];

    public override void ActionBeforeDispose() {
        Pool.Free(gameObject);
    }

    void Start() {
        Bullets.Init(bullets);


        for (int i = 0; i < Bullets.Count; i++) {
            GameObject obj = Bullets.Alloc(i);

            if (obj) {
                obj.SetActive(true);
                vOriPos[i] = obj.transform.localPosition;
                // Depth is dropped so restored bullets sit on the effect's plane.
                vOriPos[i].z = 0;

                obj.GetComponent<BulletCtrl>().Pool = Bullets;
                obj.GetComponent<BulletCtrl>().Owner = Owner;
            }
        }
    }

    public void Init() {
        Bullets.AllFree();

        for (int i = 0; i < Bullets.Count; i++) {
            GameObject obj = Bullets.Alloc(i);

            if (obj) {
                obj.SetActive(true);
                obj.transform.localPosition = vOriPos[i];
                // Static bodies hold the formation in place until ForceProc switches them to
                // Dynamic.
                obj.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            }

            else {
                // When Alloc yields nothing for this index, Get still fetches the object so every
                // slot is reset.
                obj = Bullets.Get(i);

                obj.SetActive(true);
                obj.transform.localPosition = vOriPos[i];
                obj.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            }
        }

        StartCoroutine(ForceProc());
        StartCoroutine(DisposeTimer());
    }

    IEnumerator ForceProc() {
        yield return new WaitForSeconds(1.5f);
        // Spreads angles evenly: with 8 bullets slice is 45, so bullet 3 is pushed at 135 degrees
        // with force 200.
        float slice = 360f / bullets.Length;

        for (int i = 0; i < bullets.Length; i++) {
            float deg = slice * i;
            bullets[i].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            bullets[i].GetComponent<Rigidbody2D>().AddForceAtPosition(((Quaternion.Euler(0, 0, deg) * Vector2.right).normalized) * 200, Vector2.zero);
        }
    }

    IEnumerator DisposeTimer() {
        float timer = 0, mtimer = 1.5f;
        Vector2 dir = Owner.GetComponent<MonsterBase>().info.vDir;

        while (timer < mtimer) {
            yield return null;
            timer += Time.deltaTime;
            // Moves 5.04 units per second for 1.5 seconds, about 7.56 units in all, then waits 3
            // seconds before pooling.
            Vector3 dt = dir * 5.04f * Time.deltaTime;
            transform.position += dt;
        }

        yield return new WaitForSeconds(3);
        ActionBeforeDispose();
    }


}
