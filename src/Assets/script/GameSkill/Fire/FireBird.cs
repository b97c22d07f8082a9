/*
 * Sends a bird in a straight line from the player that passes through enemies and stones. Fire
 * raycasts 200 units along the aim and sets the travel distance to the farthest Wall hit, so the
 * bird crosses any nearer walls. It moves at 10 times the aim vector while BirdColor fades it in
 * over one second. CheckDisposePoint disposes it and clears the player's bUseSkill once it has
 * covered that distance from vStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireBird : SkillBaseCtrl
{
    void Start()
    {
        
    }

    /// <summary>
    /// Cast origin, fixed for the whole flight.
    /// </summary>
    Vector3 vStart;

    float fDisposeDist;

    public override void Fire()
    {
        var ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);

        transform.rotation = GetSkillRotation();
        vStart = Player.transform.position;

        // At least one Wall collider must lie on this ray, because the first and last sorted
        // values are read unconditionally.
        var hits = new List<RaycastHit2D>(Physics2D.RaycastAll(vStart, vSkillFireDir, 200f));
        var walls = hits.FindAll(col => col.collider.CompareTag("Wall"));
        // Walls are keyed by hit distance, so the last entry is the farthest. SortedList rejects
        // two walls at the same distance.
        var sorts = new SortedList<float, RaycastHit2D>();

        for (int i = 0; i < walls.Count; i++)
        {
            sorts.Add(walls[i].distance, walls[i]);
        }

        var first = sorts.Values[0];
        var last = sorts.Values[sorts.Count - 1];

        // For example, walls at 4 and 12 units give a dispose distance of 12.
        fDisposeDist = Vector2.Distance(vStart, last.point);
        transform.position = vStart;
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 10f;

        GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);

        var info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(BirdColor());
        StartCoroutine(CheckDisposePoint());

        gameObject.GetComponent<CustomSoundSource>().Play(0);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);
            bool IsCritical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (IsCritical)
                dm *= 1.5f;
            // No dispose callback is passed here, so a hit leaves the bird flying.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, null, IsCritical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(Player, eStatusAilmentsType, nStep);
        }
        else if (collision.CompareTag("Stone"))
        {
            var stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            stone.CheckStateAndAction();
        }
    }

    IEnumerator BirdColor()
    {
        float timer = 0;
        float mtimer = 1f;

        while (timer < mtimer)
        {
            GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, timer / mtimer);
            yield return null;

            timer += Time.deltaTime;
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            if (Vector2.Distance(vStart, transform.position) >= fDisposeDist)
            {
                SkillDispose();
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                break;
            }
            yield return null;
        }
    }
}
