/*
 * Deactivates a shield object after it has been hit by enough enemy bullets.
 */
using UnityEngine;

public class PetsShieldCtrl : MonoBehaviour
{
    public int nCount = 0;
    public int nMaxCount = 1;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("EnemyBullet"))
        {
            ++nCount;
            // With the default nMaxCount of 1, the first enemy bullet breaks it; nCount is not
            // reset in this class.
            if(nCount >= nMaxCount)
            {
                SoundManager.Instance.Play("sfx_skill_water_shield_break_01");
                gameObject.SetActive(false);
            }
        }
    }
}
