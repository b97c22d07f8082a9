/*
 * Collider variant that stores only a circle radius.
 */
using UnityEngine;


public class TGS_CircleCollider : TGS_Collider
{
	public float Radius;
}
