/*
 * Runs a five-second speed buff that follows the player. Fire plays a sound, starts three visual
 * coroutines plus the buff coroutine, and clears the player's bAtt flag. Bill keeps the two child
 * sprites above the object and facing the camera, while Update pins the object to the player each
 * frame. Anim fades the first sprite in, pulses the second, then hides both. CheckDisposePoint
 * scales fRunSpeed by 1 + fDamageRatio, waits five seconds, writes the saved speed back and
 * disposes the skill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Accelerate : SkillBaseCtrl
{
    public override void Fire()
    {
        SoundManager.Instance.Play("sfx_skill_wind_haste_01");
        StartCoroutine(Bill());
        StartCoroutine(Anim());
        StartCoroutine(DisposeAnim());
        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(CheckDisposePoint());
    }
    /// <summary>
    /// Loops with no exit of its own. The 1.05 offset lifts both sprites above the pivot, and
    /// copying the main camera's rotation each frame keeps them turned toward the view.
    /// </summary>
    IEnumerator Bill()
    {
        GameObject spr1 = transform.Find("spr").gameObject;
        GameObject spr2 = transform.Find("spr (1)").gameObject;
        while(true)
        {
            spr1.transform.position = transform.position + new Vector3(0, 1.05f, 0);
            spr2.transform.position = transform.position + new Vector3(0, 1.05f, 0);
            spr1.transform.rotation = Camera.main.transform.rotation;
            spr2.transform.rotation = Camera.main.transform.rotation;
            yield return null;
        }
    }
    IEnumerator Anim()
    {
        transform.position = Player.transform.position;
        transform.rotation = Player.transform.rotation;
        Color start = new Color(1,1,1,0);
        Color end = new Color(1,1,1,1);
        float timer = 0;
        float mtimer = 0.7f;

        GameObject spr1 = transform.Find("spr").gameObject;
        GameObject spr2 = transform.Find("spr (1)").gameObject;
        SpriteRenderer spr1_spr = spr1.GetComponent<SpriteRenderer>();
        SpriteRenderer spr2_spr = spr2.GetComponent<SpriteRenderer>();

        spr1_spr.color = start;
        spr2_spr.color = start;
        // Fades spr in over 0.7 s because timer/mtimer climbs from 0 toward 1; at 0.35 s, for
        // example, alpha is 0.5.
        while(timer < mtimer)
        {
            spr1_spr.color = Color.Lerp(start, end, timer/mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        timer = 0;
        mtimer = 0.5f;

        // deg grows 360 per second, so over 0.5 s it reaches about 180. That makes |sin| rise from
        // 0 to 1 and fall back, giving one full pulse of spr (1).
        float speed = 360;
        float deg = 0;
        spr2_spr.color = end;
        while(timer < mtimer)
        {
            spr2_spr.color = new Color(1,1,1,Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            yield return null;
            timer += Time.deltaTime;
            deg += Time.deltaTime * speed;
        }
        
        spr1_spr.color = start;
        spr2_spr.color = start;
    }
    IEnumerator DisposeAnim()
    {
        yield return new WaitForSeconds(3);
        float timer = 0;
        float mtimer = 2;

        ParticleSystem ps = transform.Find("par").gameObject.GetComponent<ParticleSystem>();
        ParticleSystem.MinMaxGradient sc = ps.main.startColor;
        Color col = ps.main.startColor.color;

        while(timer < mtimer)
        {
            float ratio = 1 - (timer/mtimer);
            sc = new ParticleSystem.MinMaxGradient(new Color(col.r, col.g, col.b, col.a * ratio));
            yield return null;
            timer += Time.deltaTime;
        }
    }
    void Update()
    {
        transform.position = Player.transform.position;
    }
    public override IEnumerator CheckDisposePoint()
    {
        WaitForSeconds wait = new WaitForSeconds(5);
        float oriMoveSpeed = (float)Player.GetComponent<PlayerCtrl>().info.fRunSpeed;
        float ratio = 1 + fDamageRatio;
        PlayerCtrl.PlayerInfo info = Player.GetComponent<PlayerCtrl>().info;
        info.fRunSpeed = (float)info.fRunSpeed * ratio;
        yield return wait;
        Player.GetComponent<PlayerCtrl>().info.fRunSpeed = oriMoveSpeed;
        SkillDispose();
    }
}
