/*
 * Shows a loading screen with a random background while the scene named by AppData.strNextScene
 * loads in the background. Two coroutines run side by side: one pulses the alpha of both texts,
 * and the other fills the gauge from load progress and lets the scene activate only once the gauge
 * is full.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingSceneCtrl : MonoBehaviour
{
    public Sprite[] sprBGs;
    public Image bg;

    public Image gage;

    public Text txt1;
    public Text txt2;

    void Start()
    {
        // 배너 광고 삭제시
        if(AdMobManager.Instance.IsShowBanner()) AdMobManager.Instance.HideBanner();

        // The integer Random.Range excludes its max, so any sprite can be picked.
        bg.overrideSprite = sprBGs[Random.Range(0, sprBGs.Length)];

        StartCoroutine(Anim());
        StartCoroutine(Loading());
    }

    IEnumerator Anim()
    {
        float deg = 0;

        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while(true)
        {
            yield return wait;

            // Turns 360 degrees per real second, so the absolute sine fades fully in and out every
            // half second, even when timeScale is zero.
            deg += 360 * Time.unscaledDeltaTime;
            
            float f = Mathf.Abs(Mathf.Sin(deg * Mathf.Deg2Rad));

            Color col = new Color(1, 1, 1, f);
            txt1.color = col;
            txt2.color = col;
        }
        
    }

    IEnumerator Loading()
    {
        yield return null;

        AsyncOperation async = SceneManager.LoadSceneAsync(AppData.strNextScene);
        // With activation held back, Unity stops progress at 0.9 and isDone stays false until
        // activation is allowed.
        async.allowSceneActivation = false;

        float timer = 0;
        float gage_amount = 0;
        
        while(!async.isDone)
        {
            yield return null;

            timer += Time.deltaTime;

            gage.fillAmount = gage_amount;

            if(async.progress >= 0.9f)
            {
                // Lerp clamps its t, so about one second after progress hits 0.9 the gauge is
                // exactly 1.
                gage_amount = Mathf.Lerp(gage_amount, 1, timer);
                if(gage_amount == 1)
                {
                    async.allowSceneActivation = true;
                }
            }
            else
            {
                gage_amount = Mathf.Lerp(0, 1, async.progress);
                if (gage_amount >= async.progress)
                {
                    // Lerp(0, 1, p) equals p, so this always runs and the final lerp's timer
                    // starts from zero.
                    timer = 0;
                }
            }
        }
    }
}
