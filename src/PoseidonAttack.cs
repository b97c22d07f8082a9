using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

// 3연발 공격
public class PoseidonAttack : SkillBaseCtrl
{
    /// <summary>
    /// Template for the three bullets. The pool is built from it only on the first Fire that finds
    /// ChildPool null.
    /// </summary>
    public GameObject oriUsed;

    public override void Fire()
    {
        // 3발의 총구 오프셋
        Vector2[] offsets = new Vector2[]
        {
            new Vector2(0.05f, 0.15f),
            new Vector2(0.05f, 0.0f),
            new Vector2(0.05f, -0.15f)
        };

        PlayerCtrl player = Player.GetComponent<PlayerCtrl>();

        // 가능하다면 내 스킬 방향으로 한다.
        vSkillFireDir = player.info.vMoveDir;
        // 이 방향으로 못나갈 시 유효한 방향으로
        vSkillFireDir = player.GetSkillDir_2(vSkillFireDir);
        // A zero direction cancels the cast before any bullet is placed and before MP is taken.
        if (vSkillFireDir == Vector2.zero)
        {
            Release();

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        // 방향에 대한 내 캐릭터 회전 계산.
        player.info.vDir = vSkillFireDir;
        player.CalcRotationFromVector(player.info.vDir);
        // 총구 위치로 계산.
        transform.position = Player.transform.position;

        // 해당 방향으로 바라보도록 회전값 추가.
        transform.rotation = GetSkillRotation();

        // 해당 방향으로 최대한 나갈 수 있는 최대 거리를 구함.
        float rng = player.GetMaxAttackDistance(vSkillFireDir);

        // 최대거리가 50센치 이하(장애물 충돌가능함)라면 캔슬처리
        if (rng <= 0.5f)
        {
            Release();

            Player.GetComponent<PlayerCtrl>().bUseSkill = false;
            SkillDispose();
            return;
        }

        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(3, oriUsed);
        }

        // Vector2.Angle is unsigned, so downward directions become 360 minus it. For example,
        // (1,-1) gives 45, which becomes 315.
        float rad = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);
        rad = rad * Mathf.Deg2Rad;
        float Cos = Mathf.Cos(rad);
        float Sin = Mathf.Sin(rad);

        // Rotations about z fan the shots 30 degrees to either side. The offsets sit only 0.15
        // apart, so all three start close together.
        Quaternion[] fireDirs = new Quaternion[]
        {
            Quaternion.Euler(new Vector3(0, 0, 30)),
            Quaternion.Euler(new Vector3(0, 0, 0)),
            Quaternion.Euler(new Vector3(0, 0, -30))
        };

        // The pool size must stay at three or fewer, since offsets and fireDirs each hold three
        // entries.
        for (int i = 0; i < ChildPool.Count; i++)
        {
            GameObject child = ChildPool.Alloc();
            if (child)
            {
                // Facing (1,0), the first bullet flies along (0.866, 0.5) and starts at (0.05,
                // 0.15).
                Vector2 fireDir = fireDirs[i] * vSkillFireDir;

                // 인덱스에 따른 이펙트 총구 오프셋으로 회전시킴.
                float newX = Cos * offsets[i].x - Sin * offsets[i].y;
                float newY = Sin * offsets[i].x + Cos * offsets[i].y;

                // The bullets carry TripleAttackChild, so oriUsed must have that component.
                child.GetComponent<TripleAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);

                // 총구 위치에서 그림.
                child.transform.position = transform.position + new Vector3(newX, newY, 0);

                // 자식의 회전값은 부모의 회전값과 같음. 
                child.transform.rotation = fireDirs[i] * transform.rotation;

                // 탄환도 회전
                // 속도 지정
                child.GetComponent<LinearMovable>().velocity = fireDir * 16.5f;

                // 자식 발사체의 최대 점멸 거리 설정.
                child.GetComponent<TripleAttackChild>().CheckDisposeDistance(rng);
            }
        }

        // 5. MP 사용 이후 계산.
        PlayerCtrl.PlayerInfo p = Player.GetComponent<PlayerCtrl>().info;

        // 5.2. MP 사용
        p.nMP -= nCost;

        // Polls each frame, so bUseSkill stays set until every bullet is done.
        StartCoroutine(CheckDisposePoint());
    }

    // 파괴 시 처리
    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            if (IsAllChildDone())
            {
                Release();
                Player.GetComponent<PlayerCtrl>().bUseSkill = false;
                SkillDispose();
                break;
            }

            yield return null;
        }
    }
}
