/*
 * Each frame, copies the texture of the parent's child sprPlayer sprite into mat, so the material
 * follows the player's current sprite sheet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShaShaShack : MonoBehaviour
{
	GameObject Player;
	public Material mat;

	void Start()
	{
		Player = gameObject.transform.parent.gameObject;
		StartCoroutine(RefleshSprite());
	}

	IEnumerator RefleshSprite()
	{
		while (true)
		{
			if (Player && mat) mat.mainTexture = Player.transform.Find("sprPlayer").gameObject.GetComponent<SpriteRenderer>().sprite.texture;

			yield return null;
		}
	}
}
