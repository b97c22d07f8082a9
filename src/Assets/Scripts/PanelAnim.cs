/*
 * Fire scales the object from fStartScale to full size over fDuring seconds, restarting if already
 * running, and always ends at scale one; with fDuring 0 the loop is skipped.
 */
using System.Collections;
using UnityEngine;

// 팝업 등장 연출 : 작게 시작해서 원래 크기로
public class PanelAnim : MonoBehaviour
{
	public float fStartScale = 0.8f;
	public float fDuring = 0.2f;

	private Coroutine procAnim = null;

	public void Fire()
	{
		if (procAnim != null)
		{
			StopCoroutine(procAnim);
		}
		procAnim = StartCoroutine(ProcAnim());
	}

	IEnumerator ProcAnim()
	{
		Vector3 vStart = Vector3.one * fStartScale;
		float timer = 0.0f;
		while (timer < fDuring)
		{
			transform.localScale = Vector3.Lerp(vStart, Vector3.one, timer / fDuring);
			yield return null;
			timer += Time.deltaTime;
		}
		transform.localScale = Vector3.one;
		procAnim = null;
	}
}
