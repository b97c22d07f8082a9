/*
 * Runs a thrown boss axe that spins at 720 degrees per second with a looping sound for 10 seconds,
 * then returns itself to its Pool. Any HitPoint it touches takes the owner's info.fAtt as damage.
 */
using System.Collections;
using UnityEngine;

public class OrcRoadsAxe : MonsterBulletBaseCtrl
{
    public override void ActionBeforeDispose()
    {
        Pool.Free(gameObject);
    }
    /// <summary>
    /// Pool and Owner must be set before this is called, because the spin coroutine ends by freeing
    /// into Pool.
    /// </summary>
    public void Init()
    {
        StartCoroutine(Axeeeeeee());
    }
    IEnumerator Axeeeeeee()
    {
        float timer = 0f, mtimer = 10f;

        SoundManager.Instance.Loop("sfx_boss_02_ax_throw_01",   true);
        SoundManager.Instance.Play("sfx_boss_02_ax_throw_01");
        while(timer<mtimer)
        {
            yield return null;
            timer += Time.deltaTime;
            transform.Rotate(0f, 0f, 720.0f * Time.deltaTime);
        }
        SoundManager.Instance.Loop("sfx_boss_02_ax_throw_01", false);
        SoundManager.Instance.Stop("sfx_boss_02_ax_throw_01");
        ActionBeforeDispose();
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("HitPoint"))
        {
            collision.GetComponent<HitPoint>().ProcessHit(Owner, (float)Owner.GetComponent<MonsterBase>().info.fAtt);
        }
    }
    /// <summary>
    /// Stops the looping sound here too, covering an axe that is disabled before its 10-second spin
    /// ends.
    /// </summary>
    void OnDisable()
    {
        SoundManager.Instance.Loop("sfx_boss_02_ax_throw_01", false);
        SoundManager.Instance.Stop("sfx_boss_02_ax_throw_01");
    }
}
