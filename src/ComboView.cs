/*
 * Pops up the stage combo count: View shows AppData.nComboInStage, shrinks the object from scale
 * 1.5 to 1 in 0.1 s, holds it for fViewTime and hides it; a new View restarts the timing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ComboView : MonoBehaviour
{
    public Text txtCombo;
    public float fViewTime = 1.5f;
    Coroutine procView;

    public void View()
    {
        gameObject.SetActive(true);
        txtCombo.text = AppData.nComboInStage.ToString();
        if (procView != null)
        {
            StopCoroutine(procView);
        }
        procView = StartCoroutine(ProcView());
    }

    IEnumerator ProcView()
    {
        float timer = 0.0f;
        float mtimer = 0.1f;
        Vector3 start = new Vector3(1.5f, 1.5f, 1);
        Vector3 end = Vector3.one;
        while (timer < mtimer)
        {
            transform.localScale = Vector3.Lerp(start, end, timer / mtimer);
            yield return null;
            timer += Time.deltaTime;
        }
        transform.localScale = end;
        yield return new WaitForSeconds(fViewTime);
        procView = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity stops this object's coroutines when it is deactivated, so the stale handle is cleared.
    /// </summary>
    void OnDisable()
    {
        procView = null;
    }
}
