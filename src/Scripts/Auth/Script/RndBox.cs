/*
 * Animates unlocking a box. On Start and on every enable, it finds its spr, spr (1) and gage
 * children, empties the gauge and shows only the first sprite. UnLockBox resets State to 0 and
 * runs ProcUnLock. ProcUnLock fills the gauge over one second and sets State to 1. It then fades
 * spr (1) in over half a second, fades both sprites out over one second, and hides spr (1).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class RndBox : MonoBehaviour
{

    public Sprite[] sprs;
    public Action dropanim;

    /// <summary>
    /// 0 until the gauge has filled, 1 after that.
    /// </summary>
    int nState;
    public int State
    {
        get
        {
            return nState;
        }
        set
        {
            nState = value;
        }
    }

    //0 : 상자 초기상태
    //1 : 상자 열림 진행중



    GameObject spr1;
    GameObject spr2;
    GameObject gage;

    GameObject roby;

    Coroutine procCur;

    void Start()
    {
        State = 0;

        spr1 = transform.Find("spr").gameObject;
        spr2 = transform.Find("spr (1)").gameObject;
        gage = transform.Find("gage").gameObject;
        roby = GameObject.Find("RobyScene");

        gage.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        spr1.SetActive(true);
        spr2.SetActive(false);

        spr1.GetComponent<SpriteRenderer>().color = Color.white;

    }

    /// <summary>
    /// Repeats Start's setup, so a box enabled again shows its starting look.
    /// </summary>
    void OnEnable()
    {
        State = 0;
        spr1 = transform.Find("spr").gameObject;
        spr2 = transform.Find("spr (1)").gameObject;
        gage = transform.Find("gage").gameObject;
        roby = GameObject.Find("RobyScene");

        gage = transform.Find("gage").gameObject;
        transform.Find("gage").localScale = new Vector3(0.0f, 1.0f, 1.0f);
        spr1.SetActive(true);
        spr2.SetActive(false);

        spr1.GetComponent<SpriteRenderer>().color = Color.white;
    }


    public void UnLockBox()
    {
        State = 0;

        gage.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        procCur = StartCoroutine(ProcUnLock());
    }

    IEnumerator ProcUnLock()
    {
        float timer = 0.0f;
        float mtimer = 1.0f;
        float ratio = 0.0f;
        WaitForSeconds wait = new WaitForSeconds(mtimer * 1.25f);
        // The gauge's x-scale follows elapsed time over one second, so after 0.5 s it is 0.5. The
        // timer grows before the yield, so the last value set is below 1.
        while (timer < mtimer)
        {
            ratio = timer / mtimer;
            gage.transform.localScale = new Vector3(ratio, 1.0f, 1.0f);

            timer += Time.deltaTime;
            yield return null;
        }
        State = 1;
        spr2.SetActive(true);

        timer = 0.0f;
        mtimer = 0.5f;
        Color colStart = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        Color colEnd = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        // Lerps from transparent to opaque, so spr (1) appears over spr1.
        while (timer < mtimer)
        {

            spr2.GetComponent<SpriteRenderer>().color = Color.Lerp(colEnd, colStart, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }

        // Both sprites fade out together over one second.
        timer = 0.0f;
        mtimer = 1.0f;
        while (timer < mtimer)
        {
            spr1.GetComponent<SpriteRenderer>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
            spr2.GetComponent<SpriteRenderer>().color = Color.Lerp(colStart, colEnd, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        spr2.SetActive(false);
    }

}
