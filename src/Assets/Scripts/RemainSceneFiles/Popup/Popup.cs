/*
 * Base behaviour for popup panels: on its first frame a popup snaps to the origin and hides
 * itself, and Show and Hide switch its GameObject on and off while keeping bEnable equal to that
 * active state. Subclasses override Show and Close to add work around these calls.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
    public bool bEnable = true;  

    // Use this for initialization
    void Start()
    {
        transform.localPosition = Vector3.zero;
        transform.position = Vector3.zero;
        if (gameObject.GetComponent<RectTransform>())
        {
            GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
        Hide();
    }

    public virtual void Close()
    {
        Hide();
    }

    public void Hide()
    {
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(false);
            bEnable = false;
        }
    }

    public virtual void Show()
    {
        if (this.gameObject != null)
        {
            this.gameObject.SetActive(true);
            bEnable = true;
        }
    }
}
