/*
 * Raises five ice shards around the player and then launches them in the fire direction. Fire aims
 * the player and, on first use, builds the shard pool and a pool of magic circles taken from the
 * player's second circle. It then rolls a delay per slot and starts SubProc and CheckDisposePoint.
 * SubProc goes through the slots in shuffled order: it shows a circle and places a shard at a
 * random spot near the player, then repeats the same order and delays to launch each shard.
 * CheckDisposePoint disposes the skill once every shard is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IceStrike : SkillBaseCtrl
{
    /// <summary>
    /// The normalized fire direction, fixed in Fire, so for any non-zero aim the launch speed is 20
    /// whatever the length of vSkillFireDir.
    /// </summary>
    private Vector2         dir;
    private float[]         timer = new float[5];
    private ObjectPool      circles = new ObjectPool();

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
            ChildPool.Init(5, Resources.Load<GameObject>("Prefabs/Skills/Water/Ice"), null);
            circles.Init(5, ctrl.MagicCircles[1], gameObject);
        }
        
        for (int i = 0; i < ChildPool.Count; ++i)
        {
            timer[i] = Random.Range(0.01F, 0.05F);
        }
        dir = vSkillFireDir.normalized;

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
        AppData.RandomShuffle.ShuffleList<int>(ref liidx);
        
        while (idx < timer.Length)
        {
            int     useidx = liidx[idx];
            yield return new WaitForSeconds(timer[useidx]);

            GameObject      cir = circles.Alloc(useidx);
            if (cir)
            {
                // The heading of the fire direction in 0-360 degrees, with the unsigned
                // Vector2.Angle mirrored when y is negative.
                float       deg = vSkillFireDir.y < 0 ? 360F - Vector2.Angle(Vector2.right, vSkillFireDir) : Vector2.Angle(Vector2.right, vSkillFireDir);
                float       cos = Mathf.Cos(deg * Mathf.Deg2Rad);
                float       sin = Mathf.Sin(deg * Mathf.Deg2Rad);

                // A random offset in the skill's own frame, -1 to 0.8 along the aim and -2.26 to
                // 2.26 across it, which is then rotated into world space; with aim (0,1) the
                // heading is 90, and local (0.5, 1) becomes (-1, 0.5).
                Vector2     wh = new Vector2(Random.Range(-1F, 0.8f), Random.Range(-2.26f, 2.26f));
                wh = new Vector2(cos * wh.x - sin * wh.y, sin * wh.x + cos * wh.y);
                Vector2     pos = Player.transform.position;
                Vector3     p = new Vector3(pos.x + wh.x, pos.y + wh.y, 0);
                Quaternion        r = transform.rotation;
                
                cir.transform.localScale = new Vector3(0.5F, 0.5F, 1F);
                cir.transform.position = p;
                cir.transform.rotation = r;
                cir.GetComponent<MagicCircle>().Fire();

                yield return new WaitForSeconds(0.1F);
                GameObject  go = ChildPool.Alloc(useidx);
                go.GetComponent<IceStrikeChild>().SetParentInfo(Player, ChildPool, this, Ctrl);
                go.GetComponent<IceStrikeChild>().CheckDisposeDistance(20F);
                go.transform.position = p;
                go.transform.rotation = r;
                go.GetComponent<CustomSoundSource>().Init();
                go.GetComponent<CustomSoundSource>().StartCheckSFXVolum();
                go.GetComponent<CustomSoundSource>().Play(0);
            }

            ++idx;
        }
        
        yield return new WaitForSeconds(0.1F);

        idx = 0;
        // The second pass reuses liidx and the timer values, so the shards launch in the same
        // order and rhythm in which they appeared.
        while (idx < timer.Length)
        {
            int     useidx = liidx[idx];
            yield return new WaitForSeconds(timer[useidx]);

            GameObject  go = ChildPool.Get(useidx);
            if (go)
            {
                go.GetComponent<CustomSoundSource>().Play(1);
                go.GetComponent<LinearMovable>().velocity = dir * 20F;
            }

            ++idx;
        }
        
        // The circles are freed only after every shard has launched.
        circles.AllFree();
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
