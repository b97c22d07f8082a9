/*
 * Shows a speech bubble with text for a set number of seconds, keeping the object at vOffset above
 * its parent and turned to the main camera each frame. Tolk restarts the timer with new text; Hide
 * stops it and hides the bubble at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BossTolk : MonoBehaviour
{
	public GameObject Bubble;
	public Text txtTolk;
	public Vector3 vOffset = new Vector3(0f, 1.35f, 0f);
	Coroutine procTolk;

	public void Tolk(string _text, float _during)
	{
		if (null != procTolk)
		{
			StopCoroutine(procTolk);
		}
		procTolk = StartCoroutine(Tolking(_text, _during));
	}

	public void Hide()
	{
		if (null != procTolk)
		{
			StopCoroutine(procTolk);
			procTolk = null;
		}
		Bubble.SetActive(false);
	}

	IEnumerator Tolking(string _text, float _during)
	{
		txtTolk.text = _text;
		Bubble.SetActive(true);
		float timer = 0f;
		while (timer < _during)
		{
			Camera cam = Camera.main;
			if (cam)
			{
				transform.rotation = cam.transform.rotation;
			}
			if (transform.parent)
			{
				transform.position = transform.parent.position + vOffset;
			}
			yield return null;
			timer += Time.deltaTime;
		}
		Bubble.SetActive(false);
		procTolk = null;
	}

	void OnDisable()
	{
		procTolk = null;
	}
}
