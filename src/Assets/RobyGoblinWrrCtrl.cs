/*
 * A 3-HP goblin for the Roby scene that wanders with a random-heading pattern. Start calls Init.
 * Init caches the RobyScene object and the player, picks gold or normal sprites by nState, runs
 * base.Init, and starts StateMachine and CheckRWrrState. It also shows the MonsterUI talk if that
 * is hidden. On death, CheckRWrrState clears the player's AutoPlayerInRoby target, calls dropanim
 * and asks RobySceneCtrl to revive this goblin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using JsonFx.Json;

public class RobyGoblinWrrCtrl : MonsterBase
{

    /// <summary>
    /// Index 0 is the body, 1 the head and 2 both hands, so each array needs at least three
    /// sprites.
    /// </summary>
    public Sprite[] sprGoldMode;
    public Sprite[] sprNormalMode;

    /// <summary>
    /// A value of 1 selects the gold sprites; any other value selects the normal ones.
    /// </summary>
    public int nState;

    GameObject Player;
    GameObject roby;

    public System.Action dropanim;

    public GameObject mal;

    void Start()
    {
        Init();
    }

    public override void Init()
    {
        roby = GameObject.Find("RobyScene");
        Player = AppData.FindPlayer();

        info.fDefaultModeSpeed = 1.0f;

        info.fHP = info.fMaxHP = 3.0f;

        if (nState == 1)
        {
            transform.Find("Body").GetComponent<SpriteRenderer>().sprite = sprGoldMode[0];
            transform.Find("Head").GetComponent<SpriteRenderer>().sprite = sprGoldMode[1];
            transform.Find("hand_l").GetComponent<SpriteRenderer>().sprite = sprGoldMode[2];
            transform.Find("hand_r").GetComponent<SpriteRenderer>().sprite = sprGoldMode[2];

        }

        else
        {
            transform.Find("Body").GetComponent<SpriteRenderer>().sprite = sprNormalMode[0];
            transform.Find("Head").GetComponent<SpriteRenderer>().sprite = sprNormalMode[1];
            transform.Find("hand_l").GetComponent<SpriteRenderer>().sprite = sprNormalMode[2];
            transform.Find("hand_r").GetComponent<SpriteRenderer>().sprite = sprNormalMode[2];

        }

        base.Init();

        Coroutine state = StartCoroutine(StateMachine());
        Coroutine check = StartCoroutine(CheckRWrrState());

        liUsedCoroutines.Add(state);
        liUsedCoroutines.Add(check);



        // If no talk object was assigned, mal falls back to the MonsterUI child. mal must be
        // non-null for the activeSelf check below.
        if (mal == null)
        {
            if (transform.Find("MonsterUI") != null)
            {
                mal = transform.Find("MonsterUI").gameObject;
            }
        }



        // StartMal runs only when the talk object is inactive, so a repeated Init does not restart
        // a talk that is already showing.
        if (!mal.activeSelf)
        {
            mal.SetActive(true);
            mal.GetComponent<MonsterTolk>().StartMal();
        }



    }

    public override void CancelAllState()
    {
        CancelCurrentState();

        foreach (Coroutine coroutine in liUsedCoroutines)
        {
            StopCoroutine(coroutine);
        }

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

        while (true)
        {
            if (Player == null)
            {
                Player = AppData.FindPlayer();
            }

            if ((float)info.fHP <= 0.0f)
            {
                Death();
                // The player must carry AutoPlayerInRoby. Clearing its Target stops it aiming at
                // this dead goblin.
                Player.GetComponent<AutoPlayerInRoby>().Target = null;

                if (dropanim != null)
                {
                    dropanim();
                }

                // Revival is left to RobySceneCtrl, which receives this object.
                roby.GetComponent<RobySceneCtrl>().RobyGBLRevive(this.gameObject);

            }

            yield return null;
        }
    }

    IEnumerator WaRiGaRi(float _during)
    {
        var timer = 0.0f;

        // Rotating Vector2.right by a random angle gives a unit heading, which is held for the
        // whole pattern.
        info.vDir = Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f)) * Vector2.right;

        info.vDir.Normalize();

        info.nState = 1;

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

            // Time is added before the yield, so the frame just moved counts toward the 2.5-second
            // pattern length.
            timer += Time.deltaTime;

            yield return null;
        }

        procCurrPattern = null;
    }
}
