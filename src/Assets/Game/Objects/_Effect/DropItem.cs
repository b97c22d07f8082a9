/*
 * Lobby drop item that hops up and back down, then grants ruby, revolution stone or gold by its
 * sprite index and frees itself to the drops pool of the RobyScene object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropItem : MonoBehaviour {
    public Sprite[] sprs;
    int nWhat = 0;
    
    Vector2 vStart;
    Vector2 vMid;
    Vector2 vEnd;
    GameObject Player = null;
    GameObject roby = null;
    
    Coroutine procCur = null;

    public int What {
        get {
            return nWhat;
        }
        // Setting the index also swaps the sprite, so it must be within sprs.
        set {
            nWhat = value;
            GetComponent<SpriteRenderer>().sprite = sprs[nWhat];
        }
    }

    void Start() {
        Player = AppData.FindPlayer();
        roby = GameObject.Find("RobyScene");
    }

    void Update() {
        if (Player == null) {
            Player = AppData.FindPlayer();
        }
    }
    
    public void GetItem(int _what = -1) {
        Player = AppData.FindPlayer();
        roby = GameObject.Find("RobyScene");
        // A random type is picked first; a caller-given _what replaces it below, before the
        // coroutine reaches the reward switch.
        What = Random.Range(0, sprs.Length);
        
        vStart = transform.position;
        vMid = vStart + Vector2.up * 2.5f;
        // Start and end are the same point, so the item rises toward the control point 2.5 units
        // above and comes back.
        vEnd = transform.position;

        if (procCur != null) {
            StopCoroutine(procCur);
            procCur = null;
        }
        if (procCur == null) {
            procCur = StartCoroutine(ProcMoveAnim());
        }
        if (_what != -1) {
            What = _what;
        }
        transform.localScale = Vector3.one * 0.5f;
    }

    IEnumerator ProcMoveAnim() {
        float timer = 0.0f;
        float mtimer = 0.5f;
        while (timer < mtimer) {
            float ratio = timer / mtimer;
            transform.position = AppData.Bazier_3(ratio, vStart, vMid, vEnd);
            timer += Time.deltaTime;
            yield return null;
        }
        switch (What) {
            case 0 :
                AppData.nRuby += Random.Range(1, 2);
                break;
            case 1 : 
                AppData.nRevolutionStone += Random.Range(1, 2);
                break;
            case 2 : int _gold = 1;
                if (AppData.IsDoubleGold()) {
                    _gold += _gold;
                }
                AppData.nCoin += _gold;
                // The coinfromlobby entry is updated only when archive parameters have been
                // loaded.
                if (ArchiveDatas.dicArchiveParams.Count > 0) {
                    ArchiveDatas.dicArchiveParams["coinfromlobby"] += _gold;
                }
                break;
        }
        procCur = null;
        // Needs the RobyScene object found in GetItem; procCur is cleared first so the next
        // GetItem starts fresh.
        roby.GetComponent<RobySceneCtrl>().drops.Free(gameObject);
    }
}
