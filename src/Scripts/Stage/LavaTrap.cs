/*
 * Lava floor. On player entry it plays a sound, starts the player's InLava coroutine once, sets
 * the lava and slow flags, switches to slow speed and shows a burn caution. On exit it clears
 * bInLava and restores the default speed.
 */
using UnityEngine;

public class LavaTrap : StageObjBaseCtrl
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        GameObject go = collision.gameObject;

        if (collision.CompareTag("Player") && !AppData.bClearProc)
        {
            SoundManager.Instance.Play("sfx_trap_10_lava_01");

            // The flag is checked before it is set below, so InLava starts only once per stay in
            // the lava.
            if (go.GetComponent<PlayerCtrl>().info.bInLava == false)
            {
                // The coroutine is started by name on PlayerCtrl, so it runs on the player's
                // object.
                go.GetComponent<PlayerCtrl>().StartCoroutine("InLava");
            }

            go.GetComponent<PlayerCtrl>().info.bInLava = true;
            go.GetComponent<PlayerCtrl>().info.bSlow = true;
            go.GetComponent<PlayerCtrl>().info.fRunSpeed = go.GetComponent<PlayerCtrl>().info.fSlowModeSpeed;

            // The caution is shown only when a main scene is available.
            if (go.GetComponent<PlayerCtrl>().GetMainScene() != null)
            {
                go.GetComponent<PlayerCtrl>().GetMainScene().CautionDebuff_burn();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !AppData.bClearProc)
        {
            GameObject go = collision.gameObject;
            go.GetComponent<PlayerCtrl>().info.bInLava = false;
            go.GetComponent<PlayerCtrl>().info.bSlow = true;
            // Leaving the lava returns the run speed to fDefaultModeSpeed.
            go.GetComponent<PlayerCtrl>().info.fRunSpeed = go.GetComponent<PlayerCtrl>().info.fDefaultModeSpeed;
        }
    }

}
