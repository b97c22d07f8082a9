/*
 * Shows short hit animations by index. Each liHits entry is an object with an Animator: it is
 * switched on, played from its "Hit" state and switched off once that state's length has passed.
 * dicHitProcs remembers the coroutine for each index, so a new hit on an index that is still
 * animating restarts it rather than stacking a second run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MonsterHitEffects : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> liHits = new List<GameObject>();
    /// <summary>
    /// Keys stay after an animation ends and the value is set to null, which Effect treats as
    /// nothing to stop.
    /// </summary>
    private Dictionary<int, Coroutine> dicHitProcs = new Dictionary< int, Coroutine>();

    private void Start()
    {
        Init();
    }

    public void Init()
    {
        for (int i = 0; i < liHits.Count; ++i)
        {
            if (liHits[i] != null) { liHits[i].SetActive(false); }            
        }

        dicHitProcs.Clear();        
    }

    public void Effect(int _idx)
    {
        if (!dicHitProcs.ContainsKey(_idx))
        {
            Coroutine eff = StartCoroutine(EffectAnim(_idx));
            dicHitProcs.Add(_idx, eff);
        }
        else
        {
            Coroutine cor = null;
            if (dicHitProcs.TryGetValue(_idx, out cor))
            {
                if(cor != null)
                {
                    liHits[_idx].SetActive(false);
                    StopCoroutine(cor);                    
                }

                cor = StartCoroutine(EffectAnim(_idx));
                dicHitProcs[_idx] = cor;
            }
        }
    }

    IEnumerator EffectAnim(int _idx)
    {
        liHits[_idx].SetActive(true);
        liHits[_idx].GetComponent<Animator>().Play("Hit");
        yield return new WaitForSeconds(liHits[_idx].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        liHits[_idx].SetActive(false);
        dicHitProcs[_idx] = null;
    }
}
