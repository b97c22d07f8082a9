/*
 * Plays a death sequence at a given point and hands control back through two callbacks. Init
 * places the object and, for a boss, fills a pool of explosion objects; Fire stops camera waves
 * and starts Anim. Anim may first wait on the current boss cinematic, then flashes a white image
 * at half time scale, pans the camera, and plays each pooled explosion in turn at a random offset.
 * It ends with a final explosion whose state length is split around the _popup call. Start creates
 * the two final-explosion objects that Anim and LastExp index, so both rely on Start having run.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LastManAnimation_Normal : MonoBehaviour
{
    public Image imgWhite;
    public GameObject oriExplosion;
    public GameObject oriLastExplosion;

    /// <summary>
    /// Filled only by Init with _boss true; when it is empty, Anim's explosion loop runs zero times
    /// and goes straight to the final explosion.
    /// </summary>
    private List<GameObject> liExplosions = new List<GameObject>();
    private List<GameObject> LastExplosions = new List<GameObject>();
    private bool bBoss = false, bOnce = true;
    /// <summary>
    /// Scatter extents around the center used by Anim; stays at 1.25 on each side unless Init
    /// replaces it.
    /// </summary>
    private Vector2 vRange = new Vector2(1.25f, 1.25f);

    void Start()
    {
        // bOnce is set true only here, and ProcLaseExp clears it, so LastExp plays at most once
        // per object lifetime.
        bOnce = true;
        // Exactly two objects, so LastExp accepts only _idx 0 or 1, and Anim always uses index 0.
        for(int i = 0; i < 2; ++i)
        {
            var exp = Instantiate<GameObject>(oriLastExplosion, this.gameObject.transform);
            exp.SetActive(false);
            LastExplosions.Add(exp);
        }
    }

    public void Init(Vector2 _where, Vector2 _range, int _maxcount = 10, bool _boss = false)
    {
        this.transform.position = _where;
        bBoss = _boss;
        vRange = _range;
        switch(_boss)
        {
            case true:
                // The pool is built only on the first boss Init, so later calls with a different
                // _maxcount keep the original count.
                if (liExplosions.Count == 0)
                {
                    for (int i = 0; i < _maxcount; ++i)
                    {
                        var exp = Instantiate<GameObject>(oriExplosion, this.gameObject.transform);
                        exp.SetActive(false);
                        liExplosions.Add(exp);
                    }
                }
                break;
            case false:
                break;
        }
    }

    public void Fire(System.Action _after, System.Action _popup)
    {
        Camera.main.GetComponent<CamCtrl>().StopAllWave();
        StartCoroutine(Anim(_after, _popup));
    }

    public void LastExp(int _idx, Vector2 _pos)
    {
        if (bOnce)
            StartCoroutine(ProcLaseExp(_idx, _pos));
    }

    private IEnumerator ProcLaseExp(int _idx, Vector2 _pos)
    {
        bOnce = false;
        LastExplosions[_idx].SetActive(true);
        LastExplosions[_idx].transform.position = _pos;
        // Waits for the length of whatever state the Animator on layer 0 reports right after
        // activation.
        float last_dur = LastExplosions[_idx].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(last_dur);
        LastExplosions[_idx].SetActive(false);
    }

    private IEnumerator Walk(Vector2 center)
    {
        CamCtrl cam = Camera.main.GetComponent<CamCtrl>();
        cam.MoveTo(center, 1.0f, true);
        yield return new WaitForSeconds(1.0f);
        cam.Stop(center, 60.0f);
    }

    private IEnumerator Anim(System.Action _after, System.Action _popup)
    {
        // ActionAfterBattle runs on the current cinematic; if it sets bStopAction_After, the
        // sequence blocks until AppData.bBossActionAfterBattle turns true.
        if (AppData.bBossAction)
        {
            GameObject main = GameObject.Find("MainScene");
            BossCinematic k = main.GetComponent<MainSceneCtrl>().builder.GetComponent<StageBuilder>().CurrentCinematic;
            if (k != null)
            {
                k.ActionAfterBattle();
                if(k.bStopAction_After)
                    yield return new WaitUntil(() => { return AppData.bBossActionAfterBattle; });
            }
        }
        if (!AppData.bCancelBoomAction)
        {
            CamCtrl cam = Camera.main.GetComponent<CamCtrl>();
            Vector2 center = gameObject.transform.position;
            float timer = 0.0f;
            float mtimer = 0.25f;
            Color start = new Color(1, 1, 1, 0);
            Color end = new Color(1, 1, 1, 1);
            imgWhite.gameObject.SetActive(true);
            // Time.deltaTime is scaled, so at 0.5 the 0.25 fade-in takes about 0.5 real seconds
            // and the 0.5 fade-out about 1 real second; the scale is restored to 1 after the
            // flash.
            Time.timeScale = 0.5f;
            #region 흰색 점광
            while (timer < mtimer)
            {
                // Alpha rises from 0 to 1, and the next loop brings it back to 0.
                imgWhite.color = Color.Lerp(start, end, timer / mtimer);
                yield return null;
                timer += Time.deltaTime;
            }
            timer = 0.0f;
            mtimer = 0.5f;
            while (timer < mtimer)
            {
                imgWhite.color = Color.Lerp(end, start, timer / mtimer);
                yield return null;
                timer += Time.deltaTime;
            }
            imgWhite.gameObject.SetActive(false);
            Time.timeScale = 1.0f;
            #endregion
            // Walk runs alongside the explosions: the camera moves to the center over 1 second,
            // then Stop(center, 60) is called.
            StartCoroutine(Walk(center));
            #region 폭발
            for (int i = 0; i < liExplosions.Count; ++i)
            {
                GameObject exp = liExplosions[i];
                Vector2 ls = Vector2.one * 0.5f;
                exp.SetActive(true);
                // Each axis offset is drawn from [-vRange.x, vRange.y]; with the default 1.25
                // values, each explosion lands within 1.25 units of the center on both axes.
                exp.transform.position = new Vector3(Random.Range(-vRange.x, vRange.y) + center.x,
                                                            Random.Range(-vRange.x, vRange.y) + center.y, 0);
                exp.transform.localScale = new Vector3(ls.x, ls.y, 1.0f);
                exp.GetComponent<Animator>().Play("AfterDieExplosion");
                cam.Wave(Vector2.left, 0.05f, 0.1f);
                SoundManager.Instance.Play("sfx_mon_die_01");

                // Explosions play one after another, so the total time is about the pool count
                // times the clip length.
                yield return new WaitForSeconds(exp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
                exp.SetActive(false);
            }
            #endregion
            #region 최종 폭발
            LastExplosions[0].SetActive(true);
            LastExplosions[0].transform.position = this.gameObject.transform.position;
            cam.Wave(Vector2.left, 0.25f, 0.1f);
            // _after fires as the final explosion appears and _popup halfway through it; for
            // example, a 1.2 s state calls _popup at 0.6 s and hides the object at 1.2 s.
            if (_after != null)
                _after();
            float last_dur = LastExplosions[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
            float div = last_dur / 2;
            SoundManager.Instance.Play("sfx_boss_die_02");
            yield return new WaitForSeconds(div);
            if (_popup != null)
                _popup();
            yield return new WaitForSeconds(div);
            #endregion
        }
        else
        {
            // The skip path shows no flash or explosions but keeps the same split timing, read
            // from LastExplosions[0]'s animator.
            if (_after != null)
                _after();
            float last_dur = LastExplosions[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
            float div = last_dur / 2;
            yield return new WaitForSeconds(div);
            if (_popup != null)
                _popup();
            yield return new WaitForSeconds(div);
        }
        // Both branches end here, so the final explosion is hidden whichever path ran.
        LastExplosions[0].SetActive(false);
    }
}
