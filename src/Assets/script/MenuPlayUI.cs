/*
 * Plays the player's death sequence and keeps a speech bubble above its owner. Init starts Anim,
 * which zooms the camera and pins the diemal image over the player. After one second, Anim shows
 * the explosion child while MalAnim fades the image. Once the explosion clip ends, Anim saves app
 * data and opens the fail popup. PlayerMalUI places itself 1.5 units above Parent and faces the
 * camera each frame, and hides tolk_s when Parent is missing or inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDieAnim : MonoBehaviour
{
    public GameObject diemal;
    public GameObject font;

    GameObject Player;

    /// <summary>
    /// Anim reads Player before its first yield, so the player must be passed here before the
    /// sequence can run.
    /// </summary>
    public void Init(GameObject _player)
    {
        Player = _player;
        SoundManager.Instance.Play("sfx_character_dying_01");
        StartCoroutine(Anim());
    }
    IEnumerator Anim()
    {
        Camera cam = Camera.main;

        Vector2 center = Player.transform.position;

        StartCoroutine(ZoomAndMove(center));

        // 캔버스위 자식으로 온,오프 하면서 있는 방식
        diemal.SetActive(true);
        // The world point is converted to a screen point, then to a local point in diemal's parent
        // rect. The image sits 25 units above that point, and stays where it was if the conversion
        // fails.
        Vector2 screen_malpos = cam.WorldToScreenPoint(center);
        Vector2 inrc_malpos = Vector2.zero;
        RectTransform rcCan = diemal.transform.parent.gameObject.GetComponent<RectTransform>();
        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(rcCan, screen_malpos, cam, out inrc_malpos))
        {
           diemal.GetComponent<RectTransform>().anchoredPosition = inrc_malpos + new Vector2(0, 25.0f);
        }


        yield return new WaitForSeconds(1.0f);
        //exp start
        GameObject exp = transform.GetChild(0).gameObject;
        exp.SetActive(true);
        exp.transform.position = Player.transform.position;
        exp.GetComponent<Animator>().Play("PlayerDieAnim");
        // This clip length decides how long the sequence waits before saving and showing the fail
        // popup.
        float exp_during = exp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;

        StartCoroutine(MalAnim(1.5f));

        yield return new WaitForSeconds(exp_during);
        //exp end

        exp.SetActive(false);
        yield return new WaitForSeconds(0.1f);

        AppData.Save();//판 초기화후 다시 저장

        FailMsgPopup.instance.Show();//실패UI로
    }
    IEnumerator ZoomAndMove(Vector2 center)
    {
        Camera.main.GetComponent<CamCtrl>().ZoomIn(1.5f);
        yield return new WaitForSeconds(1.0f);
        Camera.main.GetComponent<CamCtrl>().MoveTo(center, 1.0f, true);
    }
    IEnumerator MalAnim(float _during)
    {
        float timer = 0.0f;
        Color start = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        Color end = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        while (timer < _during)
        {
            diemal.GetComponent<UnityEngine.UI.Image>().color = Color.Lerp(start, end, timer / _during);
            yield return null;
            timer += Time.deltaTime;
        }

        // Full opacity is restored before hiding, so the image is visible again the next time it
        // is shown.
        diemal.GetComponent<UnityEngine.UI.Image>().color = start;
        diemal.SetActive(false);
    }
}



public class PlayerMalUI : MonoBehaviour
{
    public GameObject Parent = null;


    void Update()
    {
        if(Parent && Parent.activeInHierarchy)
        {
            transform.Find("tolk_s").gameObject.SetActive(true);
            transform.position = Parent.transform.position + new Vector3(0.0f, 1.5f, 0.0f);
            transform.rotation = Camera.main.transform.rotation;//UI는 항상 카메라를 바라보게한다.
            
        }
        else if(Parent && Parent.activeInHierarchy == false)
        {
            transform.Find("tolk_s").gameObject.SetActive(false);
        }
        else if(Parent == null)
        {
            transform.Find("tolk_s").gameObject.SetActive(false);
        }
           
    }

    /// <summary>
    /// Places the bubble on activation with the same offset and facing that Update uses.
    /// </summary>
    private void OnEnable()
    {
        if(Parent)
        {
            transform.position = Parent.transform.position + new Vector3(0.0f, 1.5f, 0.0f);
            transform.rotation = Camera.main.transform.rotation;//UI는 항상 카메라를 바라보게한다.
        }
       

    }
}
