/*
 * Draws a chain link between two objects and keeps it updated every frame. Fire starts a coroutine
 * that pins this object to start and turns it toward end. It also stretches the Light child along
 * x to cover the gap and keeps the Hit child on end. The caller must set start and end before
 * calling Fire.
 */
using UnityEngine;
using System.Collections;

public class ChainChild : MonoBehaviour
{
    private void Start()
    {
        this.Player = AppData.FindPlayer();
        this.Root = base.gameObject;
        this.Chain = this.Root.transform.Find("Light").gameObject;
        this.End = this.Root.transform.Find("Hit").gameObject;
    }

    public void Fire()
    {
        base.StartCoroutine(this.Tracking());
    }

    private IEnumerator Tracking()
    {
        // The lookups are repeated here because Fire can run in the same frame the object is
        // activated, before Start has run.
        this.Player = AppData.FindPlayer();
        this.Root = base.gameObject;
        this.Chain = this.Root.transform.Find("Light").gameObject;
        this.End = this.Root.transform.Find("Hit").gameObject;
        while (true)
        {
            Vector2 dir = (this.end.transform.position - this.start.transform.position).normalized;
            float deg = 0f;
            // Vector2.Angle is unsigned (0 to 180), so downward directions are mapped into
            // 180–360. For example, (0,-1) gives 360 - 90 = 270 and (0,1) gives 90.
            if (dir.y > 0f)
            {
                deg = Vector2.Angle(dir, Vector2.right);
            }
            else
            {
                deg = 360f - Vector2.Angle(dir, Vector2.right);
            }
            this.Root.transform.position = this.start.transform.position;
            this.Root.transform.rotation = Quaternion.Euler(0f, 0f, deg);
            // At a distance of 7.7 the x scale is 1; at 15.4 it is 2.
            float scaleRatio = Vector2.Distance(this.start.transform.position, this.end.transform.position) / 7.7f;
            Vector2 scale = this.Chain.transform.localScale;
            scale.x = scaleRatio;
            this.Chain.transform.localScale = scale;
            this.End.transform.position = this.end.transform.position;
            yield return null;
        }
    }

    private GameObject Player;

    private GameObject Root;

    private GameObject Chain;

    private GameObject End;

    public GameObject start;

    public GameObject end;
}
