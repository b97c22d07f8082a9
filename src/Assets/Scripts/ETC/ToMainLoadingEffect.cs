/*
 * Drives the Canvas child imgLoading. Fire shows it and fades it from opaque black to clear over
 * one second, then hides it. OnColor shows it in a given color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToMainLoadingEffect : MonoBehaviour
{
	GameObject effect;

	public void Fire()
	{
		effect = GameObject.Find("Canvas").transform.Find("imgLoading").gameObject;
		StartCoroutine(EffectOn(1f));
	}

	public void OnColor(Color _col)
	{
		effect = GameObject.Find("Canvas").transform.Find("imgLoading").gameObject;

		effect.SetActive(true);
		effect.GetComponent<Image>().color = _col;
	}

	public void OffColor()
	{
		// Relies on effect having been found by an earlier Fire or OnColor call.
		effect.SetActive(false);
	}

	IEnumerator EffectOn(float _dur)
	{
		float timer = 0f;
		effect.SetActive(true);

		while (timer < _dur)
		{
			yield return null;
			timer += Time.deltaTime;
			effect.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f - (timer / _dur));
		}

		effect.SetActive(false);
	}
}
