/*
 * Moves a sprite minimap marker to follow Target each frame. Its local position comes from the
 * target's world position scaled per axis, with no camera projection. The sprite and the "glow"
 * child show only while Target is active. The marker deactivates itself once an Enemy or Player
 * target's HP is zero or below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniMapTracker_S : MonoBehaviour
{
    public GameObject Target;
    public GameObject Board;

    SpriteRenderer img;
    GameObject glow;

    private void Start()
    {
        img = GetComponent<SpriteRenderer>();

        glow = transform.Find("glow").gameObject;

        StartCoroutine(Tracking());
    }

    IEnumerator Tracking()
    {
        while (true)
        {
            if (Target)
            {
                Vector2 pos = Target.transform.position;
                // Example: world (10, 5) becomes (0.68359375, 0.34027778), and dividing by 1.4
                // gives about (0.488, 0.243) in local units.
                Vector2 gPos = new Vector2(pos.x * 0.068359375f, pos.y * 0.068055555f);


                transform.localPosition = gPos / 1.4f;
            }
            img.enabled = Target.activeInHierarchy;
            glow.SetActive(Target.activeInHierarchy);

            if (Target.CompareTag("Enemy") && Target.GetComponent<MonsterBase>().info.fHP <= 0)
                break;
            if (Target.CompareTag("Player") && Target.GetComponent<PlayerCtrl>().info.fHP <= 0)
                break;

            yield return null;
        }
        // Reached only through a break, once the target's HP is zero or below.
        gameObject.SetActive(false);
    }
}
