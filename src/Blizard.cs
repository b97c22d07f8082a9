/*
 * Casts a fan of projectiles from the player's position one at a time. Fire aims the skill and the
 * player, builds the child pool once, draws a random delay for each slot, charges the mana cost
 * and starts two coroutines. SubProc launches the children in shuffled order, while
 * CheckDisposePoint polls each frame until IsAllChildDone is true and then frees the pool and
 * disposes the skill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Blizard : SkillBaseCtrl
{
    /// <summary>
    /// Launch delay in seconds for each pool slot; its length of 15 also sets how many children
    /// SubProc launches.
    /// </summary>
    private float[]         timer = new float[15];
    
    public override void Fire()
    {
        PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
        vSkillFireDir = ctrl.info.vMoveDir;
        vSkillFireDir = ctrl.GetSkillDir(vSkillFireDir);
        ctrl.info.vDir = vSkillFireDir;
        ctrl.CalcRotationFromVector(vSkillFireDir);
        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();
        
        // The pool is created on the first cast only and reused by later casts of this skill
        // instance.
        if (ChildPool == null)
        {
            ChildPool = new ObjectPool();
            ChildPool.Init(15, Resources.Load<GameObject>("Prefabs/Skills/Water/BlizardChild"), null);
        }
        
        for (int i = 0; i < ChildPool.Count; ++i)
        {
            // Each delay falls between 0 and 0.1 seconds, so consecutive launches are at most 0.1s
            // apart.
            timer[i] = Random.Range(0F, 0.1F);
        }

        PlayerCtrl.PlayerInfo    info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        StartCoroutine(SubProc());
        StartCoroutine(CheckDisposePoint());
    }
    
    IEnumerator SubProc()
    {
        List<int>           liidx = new List<int>();
        for (int i = 0; i < timer.Length; ++i)
        {
            liidx.Add(i);
        }

        int         idx = 0;
        // Shuffling the slot order scatters the fan angles in time instead of sweeping from one
        // edge to the other.
        AppData.RandomShuffle.ShuffleList<int>(ref liidx);

        Player.GetComponent<PlayerCtrl>().info.bMove = false;
        while (idx < timer.Length)
        {
            int     useidx = liidx[idx];
            yield return new WaitForSeconds(timer[useidx]);
            
            // The slot index sets the fan angle: slot 0 turns -45 degrees and slot 14 turns -45 +
            // 84 = 39 degrees from the fire direction.
            Vector2  dir = (Vector2)(Quaternion.Euler(0F, 0F, -45F + 6F * useidx) * vSkillFireDir).normalized;
            float    deg = 0F;
            // Vector2.Angle is unsigned (0 to 180), so downward headings are mirrored into
            // 180..360; for example, (0,-1) gives 360 - 90 = 270.
            if(dir.y > 0)
            {
                deg = Vector2.Angle(dir, Vector2.right);
            }
            else
            {
                deg = 360F -Vector2.Angle(dir, Vector2.right);
            }
            
            GameObject go = ChildPool.Alloc(useidx);
            if (go)
            {
                go.GetComponent<BlizardChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                go.transform.position = transform.position;
                go.transform.rotation = Quaternion.Euler(0F, 0, deg);
                go.transform.GetComponent<LinearMovable>().velocity = dir * 20F;
                go.GetComponent<BlizardChild>().CheckDisposeDistance(20F);
            }

            ++idx;
        }
    }
    
    public override IEnumerator CheckDisposePoint()
    {
        while (true)
        {
            // This is checked every frame; the pool is freed before SkillDispose, and break ends
            // the coroutine.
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
