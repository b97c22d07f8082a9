/*
 * Throws a spinning blade from the player in the direction GetSkillDir returns, spends MP, and
 * lets it fly until it is 10 units from the player or a stone ends it. Hits deal damage without a
 * callback, and this class never sets the player's bUseSkill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

// 월성검
public class MoonBlade : SkillBaseCtrl
{
    public override void Fire()
    {
        PlayerCtrl player = Player.GetComponent<PlayerCtrl>();

        // 방향.
        vSkillFireDir = player.GetSkillDir(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        // 속도 지정
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 15f;

        // 5. MP 사용
        PlayerCtrl.PlayerInfo p = Player.GetComponent<PlayerCtrl>().info;
        p.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }

    void Update()
    {
        // 1800 degrees per second is five full turns each second.
        transform.Rotate(0, 0, Time.deltaTime * 1800);    // 원심 회전시킨다.
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);

            bool cri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (cri)
                dm *= 1.5f;

            // No callback is passed, unlike the other skills, so a hit does not trigger disposal
            // from here.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, null, cri);
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // 싱글에서만 적용됨.
            if (stone.CheckBulletDispose()) // 파괴
                SkillDispose();

            // 충돌 이벤트취함.
            stone.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // Measured from the player's current position, so the 10-unit limit moves with the
            // player.
            if (Vector2.Distance(Player.transform.position, transform.position) >= 10)
            {
                SkillDispose();
                break;
            }

            yield return null;
        }
    }
}
