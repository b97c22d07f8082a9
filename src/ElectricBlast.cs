/*
 * Fires a straight electric beam from the player's third magic circle along the aimed direction.
 * Fire switches the beam's collider off and starts three coroutines. Anim drives the circle and
 * beam animation and switches the collider on. Check keeps the beam on the circle and trims its
 * length at the first wall or stone. CheckDisposePoint switches the collider off and disposes
 * after one second, and OnTriggerEnter2D deals damage while the collider is on.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ElectricBlast : SkillBaseCtrl
{
    public override void Fire()
    {
        // The collider stays off until Anim's timing enables it, so nothing is hit during the
        // wind-up.
        base.gameObject.GetComponent<BoxCollider2D>().enabled = false;
        base.StartCoroutine(this.Anim());
        PlayerCtrl.PlayerInfo info = this.Player.GetComponent<PlayerCtrl>().info;
        info.nMP -= this.nCost;
        this.Player.GetComponent<PlayerCtrl>().info.bAtt = false;
        base.StartCoroutine(this.Check());
        base.StartCoroutine(this.CheckDisposePoint());
    }

    private IEnumerator NoneChange()
    {
        GameObject spark = base.transform.Find("spark").gameObject;
        for (;;)
        {
            // Pins the spark to the camera each frame at a fixed 24 x 14 scale, so it covers the
            // view for as long as this coroutine runs.
            Vector2 pos = Camera.main.transform.position;
            spark.transform.position = pos;
            spark.transform.rotation = Camera.main.transform.rotation;
            spark.transform.localScale = new Vector3(24f, 14f, 1f);
            yield return null;
        }
    }

    private IEnumerator Spark()
    {
        GameObject spark = base.transform.Find("spark").gameObject;
        SpriteRenderer spr = spark.GetComponent<SpriteRenderer>();
        yield return new WaitForSeconds(0.525f);
        float timer = 0f;
        float mtimer = 0.1f;
        // deg runs from 0 to 180 over 0.1 s, so alpha = |sin(deg)| reaches 1 at 0.05 s and falls
        // back to 0, giving a single flash.
        float speed = 180f / mtimer;
        float deg = 0f;
        spr.color = new Color(1f, 1f, 1f, 0f);
        while (timer < mtimer)
        {
            spr.color = new Color(1f, 1f, 1f, Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad)));
            yield return null;
            timer += Time.deltaTime;
            deg += Time.deltaTime * speed;
        }
        spr.color = new Color(1f, 1f, 1f, 0f);
        yield break;
    }

    private IEnumerator Anim()
    {
        PlayerCtrl ctrl = this.Player.GetComponent<PlayerCtrl>();
        this.vSkillFireDir = ctrl.info.vMoveDir;
        this.vSkillFireDir = ctrl.GetSkillDir(this.vSkillFireDir);
        ctrl.info.vDir = this.vSkillFireDir;
        ctrl.CalcRotationFromVector(this.vSkillFireDir);
        ctrl.MagicCircles[2].SetActive(true);
        // Circle index 2 is enlarged to 1.5 and given longer timers for the cast. These values are
        // set back to 1, 0.5 and 0 at the end of Anim.
        ctrl.MagicCircles[2].transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().fMaxTimer_2 = 1f;
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().fStopTime = 0.15f;
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().Fire();
        base.transform.position = ctrl.MagicCircles[2].transform.position;
        base.transform.rotation = base.GetSkillRotation();
        base.transform.Find("spr").gameObject.GetComponent<Animator>().StopPlayback();
        yield return new WaitForSeconds(0.1f);
        base.transform.Find("spr").gameObject.GetComponent<Animator>().Play("ElectBlast");
        yield return new WaitForSeconds(0.21f);
        SoundManager.Instance.Play("sfx_skill_electric_blast_01");
        // The collider turns on 0.31 s after Fire and stays on until CheckDisposePoint turns it
        // off at 1 s.
        base.gameObject.GetComponent<BoxCollider2D>().enabled = true;
        yield return new WaitForSeconds(0.79f);
        ctrl.MagicCircles[2].transform.localScale = new Vector3(1f, 1f, 1f);
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().fMaxTimer_2 = 0.5f;
        ctrl.MagicCircles[2].GetComponent<MagicCircle>().fStopTime = 0f;
        ctrl.MagicCircles[2].SetActive(false);
        yield break;
    }

    private IEnumerator Check()
    {
        PlayerCtrl ctrl = this.Player.GetComponent<PlayerCtrl>();
        for (;;)
        {
            base.transform.position = ctrl.MagicCircles[2].transform.position;
            ctrl.info.vDir = this.vSkillFireDir;
            yield return null;
            // The ray is cast after the yield so positions are current. The length changes only
            // when a Wall or Stone lies within 100 units.
            RaycastHit2D[] hits = Physics2D.RaycastAll(base.transform.position, this.vSkillFireDir, 100f);
            List<RaycastHit2D> hitlist = new List<RaycastHit2D>(hits);
            RaycastHit2D hit = hitlist.Find((RaycastHit2D obj) => obj.collider.gameObject.CompareTag("Wall") || obj.collider.gameObject.CompareTag("Stone"));
            if (hit)
            {
                // An x scale of 1 covers 6 units, so a wall 12 units away gives a scale of 2.
                float scaleX = hit.distance / 6f;
                base.transform.localScale = new Vector3(scaleX, 1f, 1f);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            float damage = AppData.GetPlayerSkillDm(this.Player, this);
            bool critical = AppData.IsPlayerCriticalAttack(collision.GetComponent<HitPoint>().Owner, this.Player);
            if (critical)
            {
                damage *= 1.5f;
            }
            collision.GetComponent<HitPoint>().ProcessHit(this.Player, damage, null, critical);
            collision.GetComponent<HitPoint>().ProcessStatusAilments(this.Player, this.eStatusAilmentsType, this.nStep);
            return;
        }
        // Stones get CheckStateAndAction instead of damage.
        if (collision.CompareTag("Stone"))
        {
            StoneBaseCtrl stone = collision.gameObject.GetComponent<StoneBaseCtrl>();
            stone.CheckStateAndAction();
        }
    }

    public override IEnumerator CheckDisposePoint()
    {
        PlayerCtrl ctrl = this.Player.GetComponent<PlayerCtrl>();
        yield return new WaitForSeconds(1f);
        base.gameObject.GetComponent<BoxCollider2D>().enabled = false;
        this.SkillDispose();
        yield break;
    }
}
