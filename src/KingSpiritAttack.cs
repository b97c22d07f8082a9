using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

// 5연발 공격
public class KingSpiritAttack : SkillBaseCtrl
{
    /// <summary>
    /// Five bullets, each from its own one-slot pool and prefab, fanned between +30 and -30
    /// degrees.
    /// </summary>
    public GameObject oriCenter;
    public GameObject oriWing_L1;
    public GameObject oriWing_R1;
    public GameObject oriWing_L2;
    public GameObject oriWing_R2;

    /// <summary>
    /// These pools exist from construction, so Release can free them before the first Fire. Init
    /// only happens inside Fire.
    /// </summary>
    public ObjectPool pool_l1 = new ObjectPool();
    public ObjectPool pool_r1 = new ObjectPool();
    public ObjectPool pool_l2 = new ObjectPool();
    public ObjectPool pool_r2 = new ObjectPool();

    /// <summary>
    /// The five bullets are set up one by one in fan order, L2, L1, center, R1, R2, each using its
    /// own index into offsets and middleFireDirs.
    /// </summary>
    public override void Fire()
    {
        // 5발의 총구 오프셋
        Vector2[] offsets = new Vector2[]
        {
            new Vector2(0.04f, 0.5f),
            new Vector2(0.05f, 0.25f),
            new Vector2(0.05f, 0.0f),
            new Vector2(0.05f, -0.25f),
            new Vector2(0.04f, -0.5f)
        };

        PlayerCtrl player = Player.GetComponent<PlayerCtrl>();

        // 가능하다면 내 스킬 방향으로 한다.
        vSkillFireDir = player.info.vMoveDir;
        // 이 방향으로 못나갈 시 유효한 방향으로
        vSkillFireDir = player.GetSkillDir_2(vSkillFireDir);
        // A zero direction cancels before any bullet is placed. MP is untouched.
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

        // ChildPool being null is the only setup check, so all five pools are initialised
        // together, one bullet each.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(1, oriCenter);
            pool_l1.Init(1, oriWing_L1);
            pool_r1.Init(1, oriWing_R1);
            pool_l2.Init(1, oriWing_L2);
            pool_r2.Init(1, oriWing_R2);
        }

        // Vector2.Angle is unsigned, so downward directions become 360 minus it. For example,
        // (0,-1) gives 270.
        float rad = vSkillFireDir.y < 0 ? 360 - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);
        rad = rad * Mathf.Deg2Rad;
        float Cos = Mathf.Cos(rad);
        float Sin = Mathf.Sin(rad);

        // Index order is L2, L1, center, R1, R2. Angles are counterclockwise about z.
        Quaternion[] middleFireDirs = new Quaternion[]
        {
            Quaternion.Euler(new Vector3(0, 0, 30)),
            Quaternion.Euler(new Vector3(0, 0, 15)),
            Quaternion.Euler(new Vector3(0, 0, 0)),
            Quaternion.Euler(new Vector3(0, 0, -15)),
            Quaternion.Euler(new Vector3(0, 0, -30))
        };

        // All five are taken before any is set up. A falsy result skips only that bullet, and the
        // others still fire.
        GameObject tempCenter = ChildPool.Alloc();
        GameObject tempL1 = pool_l1.Alloc();
        GameObject tempR1 = pool_r1.Alloc();
        GameObject tempL2 = pool_l2.Alloc();
        GameObject tempR2 = pool_r2.Alloc();

        // The outer offsets use x 0.04 against 0.05 for the inner three, so the wing tips start
        // slightly further back. Facing (1,0), L2 starts at (0.04, 0.5) and flies along (0.866,
        // 0.5).
        if (tempL2)
        {
            Vector2 fireDir = middleFireDirs[0] * vSkillFireDir;

            // 인덱스에 따른 이펙트 총구 오프셋으로 회전시킴.
            float newX = Cos * offsets[0].x - Sin * offsets[0].y;
            float newY = Sin * offsets[0].x + Cos * offsets[0].y;

            // Each child is handed the pool it was taken from.
            tempL2.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, pool_l2, this, Ctrl);

            // 총구 위치에서 그림.
            tempL2.transform.position = transform.position + new Vector3(newX, newY, 0);

            // 자식의 회전값은 부모의 회전값과 같음. 
            tempL2.transform.rotation = middleFireDirs[0] * transform.rotation;

            // 탄환도 회전
            // 속도 지정
            tempL2.GetComponent<LinearMovable>().velocity = fireDir * 16.5f;

            // 자식 발사체의 최대 점멸 거리 설정.
            tempL2.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(rng);
        }

        if (tempL1)
        {
            Vector2 fireDir = middleFireDirs[1] * vSkillFireDir;

            // 인덱스에 따른 이펙트 총구 오프셋으로 회전시킴.
            float newX = Cos * offsets[1].x - Sin * offsets[1].y;
            float newY = Sin * offsets[1].x + Cos * offsets[1].y;

            tempL1.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, pool_l1, this, Ctrl);

            // 총구 위치에서 그림.
            tempL1.transform.position = transform.position + new Vector3(newX, newY, 0);

            // 자식의 회전값은 부모의 회전값과 같음. 
            tempL1.transform.rotation = middleFireDirs[1] * transform.rotation;

            // 탄환도 회전
            // 속도 지정
            tempL1.GetComponent<LinearMovable>().velocity = fireDir * 16.5f;

            // 자식 발사체의 최대 점멸 거리 설정.
            tempL1.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(rng);
        }

        // The center bullet uses a 0-degree spread and the zero sideways offset, so it flies
        // straight along vSkillFireDir.
        if (tempCenter)
        {
            Vector2 fireDir = middleFireDirs[2] * vSkillFireDir;

            // 인덱스에 따른 이펙트 총구 오프셋으로 회전시킴.
            float newX = Cos * offsets[2].x - Sin * offsets[2].y;
            float newY = Sin * offsets[2].x + Cos * offsets[2].y;

            tempCenter.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, ChildPool, this, Ctrl);

            // 총구 위치에서 그림.
            tempCenter.transform.position = transform.position + new Vector3(newX, newY, 0);

            // 자식의 회전값은 부모의 회전값과 같음. 
            tempCenter.transform.rotation = middleFireDirs[2] * transform.rotation;

            // 탄환도 회전
            // 속도 지정
            tempCenter.GetComponent<LinearMovable>().velocity = fireDir * 16.5f;

            // 자식 발사체의 최대 점멸 거리 설정.
            tempCenter.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(rng);
        }

        if (tempR1)
        {
            Vector2 fireDir = middleFireDirs[3] * vSkillFireDir;

            // 인덱스에 따른 이펙트 총구 오프셋으로 회전시킴.
            float newX = Cos * offsets[3].x - Sin * offsets[3].y;
            float newY = Sin * offsets[3].x + Cos * offsets[3].y;

            tempR1.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, pool_r1, this, Ctrl);

            // 총구 위치에서 그림.
            tempR1.transform.position = transform.position + new Vector3(newX, newY, 0);

            // 자식의 회전값은 부모의 회전값과 같음. 
            tempR1.transform.rotation = middleFireDirs[3] * transform.rotation;

            // 탄환도 회전
            // 속도 지정
            tempR1.GetComponent<LinearMovable>().velocity = fireDir * 16.5f;

            // 자식 발사체의 최대 점멸 거리 설정.
            tempR1.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(rng);
        }

        if (tempR2)
        {
            Vector2 fireDir = middleFireDirs[4] * vSkillFireDir;

            // 인덱스에 따른 이펙트 총구 오프셋으로 회전시킴.
            float newX = Cos * offsets[4].x - Sin * offsets[4].y;
            float newY = Sin * offsets[4].x + Cos * offsets[4].y;

            tempR2.GetComponent<KingSpiritAttackChild>().SetParentInfo(Player, pool_r2, this, Ctrl);

            // 총구 위치에서 그림.
            tempR2.transform.position = transform.position + new Vector3(newX, newY, 0);

            // 자식의 회전값은 부모의 회전값과 같음. 
            tempR2.transform.rotation = middleFireDirs[4] * transform.rotation;

            // 탄환도 회전
            // 속도 지정
            tempR2.GetComponent<LinearMovable>().velocity = fireDir * 16.5f;

            // 자식 발사체의 최대 점멸 거리 설정.
            tempR2.GetComponent<KingSpiritAttackChild>().CheckDisposeDistance(rng);
        }

        // 5. MP 사용 이후 계산.
        PlayerCtrl.PlayerInfo p = Player.GetComponent<PlayerCtrl>().info;

        // 5.2. MP 사용
        p.nMP -= nCost;

        // Polls each frame. bUseSkill stays set until every bullet is done.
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

    /// <summary>
    /// Runs base.Release first, then frees the four wing pools, which are fields of this class
    /// only.
    /// </summary>
    public override void Release()
    {
        base.Release();

        // The pools are public fields and can be reassigned, so each one is checked for null.
        if (pool_l1 != null) 
            pool_l1.AllFree();

        if (pool_r1 != null) 
            pool_r1.AllFree();

        if (pool_l2 != null) 
            pool_l2.AllFree();

        if (pool_r2 != null) 
            pool_r2.AllFree();
    }
}
