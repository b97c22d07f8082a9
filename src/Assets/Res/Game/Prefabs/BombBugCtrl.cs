/*
 * Drives a suicide bug that homes along info.vDir until it touches a Player-tagged collider, then
 * counts down and bursts into a ring of 36 pooled bullets before setting its HP to zero.
 * OnTriggerEnter2D starts BombProc. BombProc sets bBombMode, which TargetHomming checks to stop
 * moving, and also stops procCurrPattern. CheckBombBugState only yields, so the trigger and the
 * timed BombProc sequence drive the behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class BombBugCtrl : MonsterBase
{
	public override void Init() 
    {
        info.fDefaultModeSpeed = 1.0f;
        info.fHP = info.fMaxHP = 10;

        // The pool of 6*6 = 36 matches the 6*6 bullets of the burst. It is filled through a
        // coroutine rather than in one call.
        StartCoroutine(Bullets.InitAsync(6 * 6, 6 * 6, MyOriBullets[0]));
        base.Init();
        ComeAnim(StateMachine, CheckBombBugState);
	}

    public override void ActionBeforeDie()
    {
    }

    public override void CancelAllState()
    {
        this.CancelCurrentState();
        foreach (var p in liUsedCoroutines)
        {
            StopCoroutine(p);
        }
        liUsedCoroutines.Clear();
    }

    protected override void MakeMonstersSequence()
    {
        var aList = new List<KeyValuePair<MonsterBase.MonsterPattern, ObscuredFloat>>();

        aList.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(TargetHomming, 5f));
        info.liSeq.Add(aList);
    }

    protected override void ApplyData()
    {
    }

    private IEnumerator CheckBombBugState()
    {
        while (true)
        {
            yield return null;
        }
    }

    IEnumerator TargetHomming(float _during)
    {
        var timer = 0f;
        info.nState = eState.ACTIVE;
        while (timer < _during)
        {
            if (!bBombMode)
                this.gameObject.transform.position += (Vector3)info.vDir * info.fRunSpeed * Time.deltaTime;
            timer += Time.deltaTime;
            yield return null;
        }
        procCurrPattern = null;
    }

    private bool bBombMode = false;
    private Coroutine procBomb;
    public Sprite[] sprBoom;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var hp = collision.gameObject;
        // The bomb needs a living Enemy-tagged bug, a Player-tagged collider and no bomb already
        // started.
        if (info.nState != eState.DEAD &&
            hp.CompareTag("Player") &&
            this.gameObject.CompareTag("Enemy") &&
            procBomb == null
            )
        {
            // procBomb is assigned here and never reset, so later touches never start a second
            // countdown.
            procBomb = StartCoroutine(BombProc());
        }
    }

    IEnumerator BombProc()
    {
        bBombMode = true;
        this.GetComponent<Animator>().SetBool("att1", true);
        yield return new WaitForSeconds(0.3f);
        if (procCurrPattern != null)
            StopCoroutine(procCurrPattern);
        float timer =0f;
        float mtimer = 2f;
        
        float mul = 1f;
        float rad = 0;
        float check = 0;
        while (timer < 2f)
        {       
            // num is 0 during the first second and 1 during the second, so mul is 1 and then 2.
            // rad grows by 360 per second, and mul doubles how fast the sine runs in the second
            // half. For example, at 0.25 s rad is about 90, sin is 1, and out_val is 1.
            var num = (int)timer;
            mul = Mathf.Pow(2, num);
            rad += Time.deltaTime * 360f;
            var out_val = Mathf.RoundToInt(Mathf.Sin(mul * rad * Mathf.Deg2Rad)) * (int)mul;

            // The rounded sine is -1, 0 or 1, multiplied by mul. Only its peaks swap the Body
            // sprite: sprBoom[0] at the top and sprBoom[1] at the bottom. Near zero the sprite is
            // left as it was, so sprBoom needs at least two entries.
            if (out_val == (int)(mul))
            {
                this.gameObject.transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite = sprBoom[0];
            }
            else if (out_val == -(int)(mul))
            {
                this.gameObject.transform.Find("Body").gameObject.GetComponent<SpriteRenderer>().sprite = sprBoom[1];
            }

            yield return null;

            timer += Time.deltaTime;
            check += Time.deltaTime;

            // check counts to 0.5 s and then resets, so the countdown sound plays about four times
            // over the 2 s.
            if(check >= 0.5f)
            {
                SoundManager.Instance.Play("sfx_mon_suicide_count_01");
                check = 0f;
            }
        }

        // The loop only exits once timer reaches 2, which equals mtimer, so ATTACK is always set
        // here.
        if (timer >= mtimer)
        {
            info.nState = eState.ATTACK;
        }

        // Every pooled bullet is reclaimed so that all 36 can be allocated for the burst.
        Bullets.AllFree();
       

        float slice = 10;
        int n = 6;
        var radius = 0.1f;
        var pos = (Vector2)this.gameObject.transform.position;

        SoundManager.Instance.Play("sfx_mon_die_01");
        // The bullets are spaced 10 degrees apart, covering 0 to 350. Each starts 0.1 units from
        // the centre, rotated to its angle and moving outward at 5.04.
        for (int a = 0; a < n*n; a++)
        {
            var aBullet = Bullets.Alloc();
            var deg = (slice) * (float)a;

            if (aBullet)
            {
                var x = radius * Mathf.Cos(deg * Mathf.Deg2Rad) + pos.x;
                var y = radius * Mathf.Sin(deg * Mathf.Deg2Rad) + pos.y;
                aBullet.GetComponent<BulletCtrl>().Pool = Bullets;
                aBullet.GetComponent<BulletCtrl>().Owner = gameObject;
                aBullet.transform.position = new Vector3(x, y, 0);
                aBullet.transform.rotation = Quaternion.Euler(0, 0, deg);
                aBullet.GetComponent<LinearMovable>().velocity = ((Quaternion.Euler(0, 0, deg) * Vector3.right).normalized * 5.04f); // ->>1.68m/s이므로 3배로. 
            }
        }
        // HP is zeroed only after the whole burst has been placed.
        info.fHP = 0f;
    }
}
