/*
 * A slow water orb that bursts into a ring of smaller drops when it strikes an enemy. Fire aims
 * the player, builds the eight-slot drop pool on first use, sends the orb off at 10 times the fire
 * direction and restores its sprite. A hit point's callback starts Anim, which swells and fades
 * the sprite and then spawns the ring. A wall frees every drop and disposes the skill, while
 * CheckDisposePoint disposes it once all the drops are done.
 */
using UnityEngine;
using System.Collections;

public class WaterBoom : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl        ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(8, Resources.Load<GameObject>("Prefabs/Skills/Water/WaterBoomChild"), null);
        }

        GetComponent<LinearMovable>().velocity = vSkillFireDir * 10F;
        
        PlayerCtrl.PlayerInfo    info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        
        GameObject      NormalSpr = transform.Find("spr").gameObject;
        SpriteRenderer  sprRen = NormalSpr.GetComponent<SpriteRenderer>();
        // Anim leaves this sprite faded and inactive, so each Fire re-enables it and makes it
        // opaque.
        NormalSpr.SetActive(true);
        sprRen.color = Color.white;
        
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Anim()
    {
        float           timer = 0F;
        float           mtimer = 0.15F;
        GameObject      me = transform.Find("spr").gameObject;
        SpriteRenderer  spr = me.GetComponent<SpriteRenderer>();
        Color           sc = Color.white;
        Color           ec = new Color(1F, 1F, 1F, 0F);

        Vector3        ss = Vector3.one;
        Vector3        es = new Vector3(1.5F, 1.5F, 1F);
        while (timer < mtimer)
        {
            yield return null;
            timer += Time.deltaTime;

            // Over 0.15 s the sprite grows from scale 1 to 1.5 and fades to transparent.
            me.transform.localScale = Vector3.Lerp(ss, es, timer / mtimer);
            spr.color = Color.Lerp(sc, ec, timer / mtimer);
        }
        me.SetActive(false);
        
        // The drops are spaced evenly around the full circle: with eight slots each is 45 degrees
        // apart, starting at the fire direction, and each moves at 6.5 times that direction's
        // length.
        float       slice = 360F / ChildPool.Count;
        for (int i = 0; i < ChildPool.Count; ++i)
        {
            GameObject      go = ChildPool.Alloc();
            if (go)
            {
                go.GetComponent<WaterBoomChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                go.transform.position = transform.position;
                go.GetComponent<LinearMovable>().velocity = (Vector2)(Quaternion.Euler(0F, 0F, slice * i) * vSkillFireDir) * 6.5F;
            }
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
            // The hit callback starts the burst instead of disposing the orb.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, ()=> { StartCoroutine(Anim()); }, cri);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Wall"))
        {
            // Freeing the pool first removes any drops that are already out before the skill is
            // disposed.
            ChildPool.AllFree();
            SkillDispose();
        }
        else if(collision.CompareTag("Stone"))
        {
            StoneBaseCtrl ctrl = collision.gameObject.GetComponent<StoneBaseCtrl>();
            if ( ctrl.CheckBulletDispose())
            {
                SkillDispose();
            }
            ctrl.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            if (IsAllChildDone())
            {
                ChildPool.AllFree();
                SkillDispose();
                break;
            }

            yield return null;
        }
    }
}
