/*
 * Creates an expanding frost area around the player. Fire aims the player, places the skill on
 * them and starts CircleScale and Anim. CircleScale grows the trigger collider. Anim fades the
 * ring sprites in one by one and back out, and it starts ParAnim. ParAnim plays the particles and
 * disposes the skill about 2.2 seconds after Fire (0.5 + 0.2 + 1.5). OnTriggerEnter2D damages
 * whatever the growing collider reaches without ending the skill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class FrostField : SkillBaseCtrl
{
    /// <summary>
    /// Ring sprites that Anim fades; each entry is read through its SpriteRenderer.
    /// </summary>
    public List<GameObject> liCircles = new List<GameObject>();

    public override void Fire()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        
        PlayerCtrl.PlayerInfo    info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;        
        StartCoroutine(CircleScale());
        StartCoroutine(Anim());
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator CircleScale()
    {
        float       timer = 0F;
        float       mtimer = 0.35F;
        CircleCollider2D    colCir = GetComponent<CircleCollider2D>();
        // The radius stays at 0.1 through the 0.5 s wind-up, then grows linearly to 5 over 0.35 s;
        // halfway, at 0.175 s, it is 0.1 + 4.9 * 0.5 = 2.55.
        colCir.radius = 0.1F;
        yield return new WaitForSeconds(0.5F);
        float       fMaxR = 5F;
        
        while (timer < mtimer)
        {
            colCir.radius = Mathf.Lerp(0.1F, fMaxR, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        // The loop exits before its last step reaches 1, so the full radius is set here
        // explicitly.
        colCir.radius = fMaxR;
    }
    IEnumerator ParAnim()
    {
        GameObject      Par = transform.Find("par").gameObject;
        yield return new WaitForSeconds(0.2F);
        
        Par.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(1.5F);
        
        SkillDispose();
    }
    IEnumerator Anim()
    {
        PlayerCtrl              ctrl = Player.GetComponent<PlayerCtrl>();
        Color                   colStart = new Color(1F, 1F, 1F, 0F);
        Color                   colEnd = new Color(1F, 1F, 1F, 1F);
        
        for (int i = 0; i < liCircles.Count; ++i)
        {
            liCircles[i].GetComponent<SpriteRenderer>().color = colStart;
        }
        
        yield return new WaitForSeconds(0.5F);
        SoundManager.Instance.Play("sfx_skill_water_frost_field_01");
        StartCoroutine(ParAnim());
        // Each ring fades in over 0.05 s before the next one starts, so the rings appear in list
        // order.
        for (int i = 0; i < liCircles.Count; ++i)
        {
            float       timer = 0F;
            float       mtimer = 0.05F;
            while (timer < mtimer)
            {
                liCircles[i].GetComponent<SpriteRenderer>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
                yield return null;
                timer += Time.deltaTime;
            }
        }

        float       all_timer = 0F;
        float       all_mtimer = 0.5F;

        while (all_timer < all_mtimer)
        {
            for (int i = 0; i < liCircles.Count; ++i)
            {
                liCircles[i].GetComponent<SpriteRenderer>().color = Color.Lerp(colEnd, colStart, all_timer / all_mtimer);
            }
            yield return null;
            all_timer += Time.deltaTime;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float    dm = AppData.GetPlayerSkillDm(Player, this);
            bool     cri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (cri)
            {
                dm *= 1.5F;
            }
            // The null callback means a hit does not dispose the field, and walls are not handled
            // here, so the area lasts its whole animation.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, null, cri);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl ctrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            ctrl.CheckStateAndAction();
        }
    }

    /// <summary>
    /// This returns after one frame; the disposal comes from ParAnim instead.
    /// </summary>
    public override IEnumerator CheckDisposePoint()
    {
        yield return null;
    }
}
