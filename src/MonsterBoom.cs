/*
 * Fire waits for the length of the Animator's current layer-0 state, then puts the object under
 * Owner (if set) and deactivates it.
 */
using UnityEngine;
using System.Collections;

public class MonsterBoom : MonoBehaviour
{
	public GameObject Owner;
	
	public void Fire() {
		StartCoroutine (Anim ());
	}
	
	private IEnumerator Anim() {
		float die_timer = gameObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
		yield return new WaitForSeconds(die_timer);
		if(Owner != null) {
			transform.SetParent(Owner.transform);
		}
		gameObject.SetActive(false);
	}
}
