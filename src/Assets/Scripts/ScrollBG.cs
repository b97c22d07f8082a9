/*
 * Scrolls the background material's texture against the player's direction while automatic mode is
 * off, at a rate of fScrollSpeed per second.
 */
using UnityEngine;

public class ScrollBG : MonoBehaviour
{
	public GameObject player;
	public float fScrollSpeed = 1.0f;

	Material mat;
	Vector2 offset = Vector2.zero;

	void Start()
	{
		gameObject.GetComponent<Renderer>().sortingLayerName = ("BG");
		mat = gameObject.GetComponent<Renderer>().material;
	}

	void Update()
	{
		if (!player.GetComponent<PlayerCtrl>().bAuto)
		{
			Vector2 DirUnit = new Vector2();

			if (player != null)
			{
				// A direction component of zero or below counts as negative, so the texture then
				// scrolls at +1.
				DirUnit.x = (player.GetComponent<PlayerCtrl>().info.vDir.x > 0) ? -1 : 1;
				DirUnit.y = (player.GetComponent<PlayerCtrl>().info.vDir.y > 0) ? -1 : 1;
			}

			offset += DirUnit * fScrollSpeed * Time.deltaTime;
			mat.SetTextureOffset("_MainTex", offset);
		}
	}
}
