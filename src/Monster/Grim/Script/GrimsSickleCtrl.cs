/*
 * On contact with a Player, lowers the PlayerInfo's fHP by a tenth of fMaxHP and plays HitAnim.
 */
using UnityEngine;

public class GrimsSickleCtrl : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D collision)
	{
		if(collision.CompareTag("Player"))
		{
			GameObject p = collision.gameObject;
			PlayerCtrl.PlayerInfo info = p.GetComponent<PlayerCtrl>().info;
			info.fHP -= (p.GetComponent<PlayerCtrl>().info.fMaxHP / 10);
			p.GetComponent<PlayerCtrl>().HitAnim();
		}
	}
}
