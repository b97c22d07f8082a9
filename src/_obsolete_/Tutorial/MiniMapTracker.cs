/*
 * Moves a UI minimap marker to follow Target each frame. It projects the target's world position
 * through Camera.main into Board's rect and scales the result. The Image and the "glow" child show
 * only while Target is active in the hierarchy. When an Enemy or Player target's HP drops to zero
 * or below, the loop ends and the marker deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniMapTracker : MonoBehaviour
{
    public GameObject Target;
    public GameObject Board;

    Image img;
    GameObject glow;

    private void Start()
    {
        img = GetComponent<Image>();

        // Requires a child named "glow"; otherwise Find returns null and the .gameObject access
        // throws.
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
                Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
                // screenPos is overwritten with the point local to Board's rect. TransformPoint
                // then maps it back to world space, and each axis is scaled before it becomes the
                // marker's anchored position.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(Board.GetComponent<RectTransform>(), screenPos, Camera.main, out screenPos);

                Vector3 tranformedBoardPos = Board.GetComponent<RectTransform>().TransformPoint(screenPos);

                tranformedBoardPos.x *= 5.3f;
                tranformedBoardPos.y *= 5.4f;
                GetComponent<RectTransform>().anchoredPosition = tranformedBoardPos;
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
