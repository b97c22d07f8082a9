using UnityEngine;

/// <summary>
/// On player contact, unless clear processing is active, plays the trap sound, takes 1 HP and plays
/// the hit animation.
/// </summary>
public class GroundThronChild : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        GameObject go = collision.gameObject;

        if (collision.CompareTag("Player") && !AppData.bClearProc)
        {
            SoundManager.Instance.Play("sfx_stage_trap_01");
            PlayerCtrl.PlayerInfo info = go.GetComponent<PlayerCtrl>().info;
            info.fHP -= 1;
            go.GetComponent<PlayerCtrl>().HitAnim();
        }
    }
}
