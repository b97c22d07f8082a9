/*
 * Runs one chain attack that is handed out from the owner's RedDragonCtrl.Chains pool. Init
 * readies its pieces and resets Cro, then ThrowChain shrinks a "road" marker and plays the attack
 * animations. It fans the pieces out as bullets from Cro and finally frees the whole chain back to
 * the owner's pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RedDragonChainCtrl : MonoBehaviour
{
    public GameObject Owner;
    public GameObject Cro;
    public List<GameObject> liPeaces = new List<GameObject>();
    ObjectPool Peaces = new ObjectPool();

    public void Init()
    {
        // The first call builds the pool from liPeaces; later calls only take back pieces still
        // out from the previous throw.
        if (Peaces.Count == 0)
            Peaces.Init(liPeaces.ToArray());
        else
            Peaces.AllFree();

        Cro.transform.localPosition = Vector3.zero;
        StartCoroutine(ThrowChain());
    }

    IEnumerator ThrowChain()
    {
        GameObject road = transform.Find("road").gameObject;

        float timer = 0f, mtimer = 0.25f;
        road.transform.localScale = new Vector3(3f, 2f, 1f);
        while(timer<mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            // The road's x scale falls linearly from 3 to 0 over 0.25 seconds; for example, it is
            // 1.5 at 0.125 seconds.
            road.transform.localScale = new Vector3(3f - 3f*(timer/mtimer), 2f, 1f);
        }
        road.transform.localScale = new Vector3(0f, 2f, 1f);

        yield return new WaitForSeconds(0.5f);

        GetComponent<Animator>().SetBool("att", true);
        SoundManager.Instance.Play("sfx_boss_10_chain_move_01");
        yield return new WaitForSeconds(0.6f);
        Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.075f, 0.1f);

        // The pieces are spread over 180 degrees starting at 15, so the first piece and the last
        // are 180 degrees apart. For example, 7 pieces are 30 degrees apart, at 15, 45 and so on
        // up to 195, each with up to 2.5 degrees of random jitter.
        float slice = 180f / (Peaces.Count-1);
        float sdeg = 15f;
        for (int i = 0; i < Peaces.Count; i++)
        {
            GameObject aPeace = Peaces.Alloc();
            float deg = sdeg + slice * i;
            Vector2 dir = (Quaternion.Euler(0, 0, deg + Random.Range(-2.5f, 2.5f)) * Vector3.right).normalized;

            if (aPeace)
            {
                // Pieces are detached from the chain so they keep flying after the chain object is
                // freed.
                aPeace.transform.SetParent(null);
                aPeace.transform.position = Cro.transform.position;
                aPeace.GetComponent<CircleCollider2D>().enabled = true;
                aPeace.GetComponent<BulletCtrl>().Owner = Owner;
                aPeace.GetComponent<BulletCtrl>().Pool = Peaces;
                aPeace.GetComponent<LinearMovable>().velocity = dir * 6.05f;
            }
        }
        SoundManager.Instance.Play("sfx_boss_10_chain_end_01");
        
        yield return new WaitForSeconds(1.5f);
        GetComponent<Animator>().SetBool("att2", true);
        yield return new WaitForSeconds(0.75f);
        // The owner must have a RedDragonCtrl, because the chain returns itself to that pool here.
        Owner.GetComponent<RedDragonCtrl>().Chains.Free(this.gameObject);
    }
}
