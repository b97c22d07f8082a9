/*
 * Fires a single straight shot from just in front of the player, in the movement direction or a
 * usable fallback, at speed 16 and spends MP. The shot ends on a hit, a wall, a RobyStone, a stone
 * that destroys it, or once it has travelled the maximum range found at launch; every ending
 * clears bUseSkill first, and a failed direction ends it before MP is spent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class OnceAttack : SkillBaseCtrl
{
    /// <summary>
    /// Launch point, 0.05 units ahead of the player along the fire direction; CheckDisposePoint
    /// measures range from here.
    /// </summary>
    Vector2 vStart;    // 발사된 처음 위치. 이 값을 이용해 벽과 충돌여부 판단.

    public override void Fire()
    {
        PlayerCtrl player = Player.GetComponent<PlayerCtrl>();

        // 가능하다면 내 스킬 방향으로 한다.
        vSkillFireDir = player.info.vMoveDir;
        // 이 방향으로 못나갈 시 유효한 방향으로
        vSkillFireDir = player.GetSkillDir_2(vSkillFireDir);
        if (vSkillFireDir == Vector2.zero)
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        // 방향에 대한 내 캐릭터 회전 계산.
        player.info.vDir = vSkillFireDir;
        player.CalcRotationFromVector(player.info.vDir);
        // 총구 위치로 계산.
        vStart = (Vector2)Player.transform.position + (vSkillFireDir.normalized * 0.05f);
        transform.position = vStart;

        // 해당 방향으로 바라보도록 회전값 추가.
        transform.rotation = GetSkillRotation();

        // 속도를 지정해 이동시킨다.
        GetComponent<LinearMovable>().velocity = vSkillFireDir * 16.0f;

        // 5. MP 사용
        PlayerCtrl.PlayerInfo p = Player.GetComponent<PlayerCtrl>().info;
        p.nMP -= nCost;

        StartCoroutine(CheckDisposePoint());
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Damage uses this skill; ProcessHit gets a callback that clears bUseSkill and disposes,
        // so ending the shot is left to the hit target.
        if (collision.CompareTag("HitPoint"))
        {
            float dm = AppData.GetPlayerSkillDm(Player, this);

            bool cri = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, Player);
            if (cri)
                dm *= 1.5f;

            // 자신을 변수로 갖고 있음.
            collision.GetComponent<HitPoint>().ProcessHit(Player, dm, delegate () { Player.GetComponent<PlayerCtrl>().bUseSkill = false; SkillDispose(); }, cri);
        }
        else if (collision.CompareTag("RobyStone"))
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
        }
        else if (collision.CompareTag("Wall"))
        {
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            // 파괴처리
            SkillDispose();
        }
        else if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();

            // 싱글에서만 적용됨.
            if (stone.CheckBulletDispose()) // 파괴
                SkillDispose();

            // Cleared for any stone, including one that lets the shot pass.
            Player.GetComponent<PlayerCtrl>().bUseSkill = false;

            // 충돌 이벤트취함.
            stone.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        // Range is fixed at launch; for rng 5 the shot ends on the first frame its distance from
        // vStart reaches 5.
        float rng = Player.GetComponent<PlayerCtrl>().GetMaxAttackDistance(vSkillFireDir);
        while (true)
        {
            // 처음위치로부터 현재위치 구하기.
            if (Vector2.Distance(vStart, transform.position) >= rng)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            // Ranges of 0.5 or below end the shot on the first frame, after the distance test
            // fails at distance 0.
            if (rng <= 0.5f)
            {
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            yield return null;
        }
    }
}
