/*
 * Calls down repeated strikes around the cast point. Fire places the skill at the player, hides
 * the strike child and starts two coroutines. Calling moves the child to a random spot and sparks
 * it every 0.3 seconds. CheckDisposePoint sets the player's bMove to false and disposes the skill
 * after 3 seconds, which allows about ten strikes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThunderCalling : SkillBaseCtrl
{    
    public override void Fire()
    {
        PlayerCtrl target = Player.GetComponent<PlayerCtrl>();

        vSkillFireDir = target.info.vMoveDir;
        target.CalcRotationFromVector(vSkillFireDir);

        transform.position = Player.transform.position;
        transform.rotation = GetSkillRotation();

        this.transform.GetChild(0).gameObject.SetActive(false);

        var info = Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= nCost;
        Player.GetComponent<PlayerCtrl>().info.bAtt = false;

        StartCoroutine(Calling());
        StartCoroutine(CheckDisposePoint());
    }

    IEnumerator Calling()
    {
        var wait = new WaitForSeconds(0.3f);

        this.transform.GetChild(0).gameObject.SetActive(true);

        while(true)
        {
            yield return wait;

            // Offsets are drawn separately on each axis, so strikes land within a 14 by 14 square
            // centred on the cast point.
            Vector2 pos = new Vector2(this.transform.position.x + Random.Range(-7f, 7f), this.transform.position.y + Random.Range(-7f, 7f));
            this.transform.GetChild(0).position = pos;

            this.transform.GetChild(0).gameObject.GetComponent<Thunder>().Spark();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        var wait = new WaitForSeconds(3f);
        Player.GetComponent<PlayerCtrl>().info.bMove = false;

        yield return wait;

        SkillDispose();
    }
}
