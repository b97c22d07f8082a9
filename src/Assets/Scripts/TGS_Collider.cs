/*
 * Base collider data; Start sets Owner to this object.
 */
using UnityEngine;


public class TGS_Collider : MonoBehaviour
{
	public GameObject Owner;
	public GameObject Other;
	public Vector2 vCenter = Vector2.zero;

	void Start()
	{
		Owner = gameObject;
	}
}
