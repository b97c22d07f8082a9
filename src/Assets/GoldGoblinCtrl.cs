/*
 * A 20-HP monster that wanders in random directions and flees when it touches the player. Init
 * starts StateMachine and CheckRWrrState and records both, so CancelAllState can stop them and
 * empty the list. The only pattern is WaRiGaRi for 2.5 seconds. CheckRWrrState polls every frame
 * for target and pet distances, and on death reports to DayDungeonSceneCtrl. Touching the player
 * costs them 1 HP and swaps the current pattern for a one-second RunAway.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using JsonFx.Json;

public class GoldGoblinCtrl : MonsterBase
{

    public System.Action dropanim;

    public override void Init()
    {
        // Speed and HP are set before base.Init runs, so they are already in place during it.
        info.fDefaultModeSpeed = 1.0f;

        info.fHP = info.fMaxHP = 20.0f;

        base.Init();

        Coroutine state = StartCoroutine(StateMachine());
        Coroutine check = StartCoroutine(CheckRWrrState());

        liUsedCoroutines.Add(state);
        liUsedCoroutines.Add(check);
    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (Coroutine coroutine in liUsedCoroutines)
        {
            StopCoroutine(coroutine);
        }

        // Emptying the list means a later Init records only the coroutines it starts itself.
        liUsedCoroutines.Clear();

    }

    protected override void MakeMonstersSequence()
    {
        List<KeyValuePair<MonsterPattern, ObscuredFloat>> list = new List<KeyValuePair<MonsterPattern, ObscuredFloat>>();
       
        list.Add(new KeyValuePair<MonsterPattern, ObscuredFloat>(WaRiGaRi, 2.5f));
       

        info.liSeq.Add(list);
    }

    protected override void ApplyData()
    {
    }

    IEnumerator CheckRWrrState()
    {
        // The pet may not exist yet, so the lookup is retried each frame while it is null.
        var Pet = GameObject.FindGameObjectWithTag("Pet");

        while (true)
        {
            if (Target == null)
            {
                Target = AppData.FindPlayer();
            }

            if (Pet == null)
            {
                Pet = GameObject.FindGameObjectWithTag("Pet");
            }

            // Distances are refreshed only while a target exists and the goblin is alive.
            if (Target && (float)info.fHP > 0.0f)
            {
                fDistance = Vector2.Distance(Target.transform.position, transform.position);

                if (Pet != null)
                {
                    fDistance_From_Pet = Vector2.Distance(Pet.transform.position, transform.position);
                }
            }

            if ((float)info.fHP <= 0.0f)
            {
                // On death the order is: Death, then raise the scene's kill count, request a new
                // gold goblin, free this object into Monsters, and finally increment the archive
                // counter. The goldgoblinkill key must already exist in dicArchiveParams.
                Death();
                main.GetComponent<DayDungeonSceneCtrl>().nGoldKillCount++;
                main.GetComponent<DayDungeonSceneCtrl>().RevivalGoldGBL();
                main.GetComponent<DayDungeonSceneCtrl>().Monsters.Free(this.gameObject);

                ArchiveDatas.dicArchiveParams["goldgoblinkill"]++;
            }

            yield return null;
        }
    }

    IEnumerator WaRiGaRi(float _during)
    {
        var timer = 0.0f;

        // Rotating Vector2.right by a random angle gives a unit heading. For example, 90 degrees
        // gives (0,1).
        info.vDir = Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f)) * Vector2.right;
        info.vDir.Normalize();

        info.nState = 1;

        while (timer < _during)
        {
            float deg = 0.0f;

            // Vector2.Angle only covers 0 to 180 degrees, so a downward heading is mirrored into
            // 180 to 360 to face the body along vDir.
            if (info.vDir.y > 0.0f)
            {
                deg = Vector2.Angle(Vector2.right, info.vDir);
            }
            else
            {
                deg = 360.0f - Vector2.Angle(Vector2.right, info.vDir);
            }

            transform.rotation = Quaternion.Euler(0, 0, deg);

            // The goblin moves fRunSpeed units per second along vDir.
            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);

            yield return null;
            timer += Time.deltaTime;
        }

        // Clearing procCurrPattern marks the pattern as finished.
        procCurrPattern = null;
    }

    IEnumerator RunAway(float _during)
    {
        info.nState = 1;
        // bHumming is off while fleeing and is set back on when RunAway ends.
        info.bHumming = false;
        var timer = 0.0f;

        // Reverses the current heading. For example, (0.6,0.8) becomes (-0.6,-0.8).
        info.vDir = -info.vDir.normalized;

        while (timer < _during)
        {
            float deg = 0.0f;

            if (info.vDir.y > 0.0f)
            {
                deg = Vector2.Angle(Vector2.right, info.vDir);
            }
            else
            {
                deg = 360.0f - Vector2.Angle(Vector2.right, info.vDir);
            }

            transform.rotation = Quaternion.Euler(0, 0, deg);

            transform.position += (Vector3)(info.vDir * (float)info.fRunSpeed * Time.deltaTime);

            yield return null;
            timer += Time.deltaTime;
        }

        info.bHumming = true;
        procCurrPattern = null;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.CompareTag("Player"))
        {
            GameObject player = collision.gameObject;

            PlayerCtrl.PlayerInfo playerinfo = player.GetComponent<PlayerCtrl>().info;

            playerinfo.fHP -= 1.0f;

            player.GetComponent<PlayerCtrl>().HitAnim();

            // The running pattern is stopped first, so only one movement coroutine drives the
            // transform.
            if (procCurrPattern != null)
            {
                StopCoroutine(procCurrPattern);
            }
            procCurrPattern = StartCoroutine(RunAway(1.0f));
        }
    }
}
