/*
 * Collider variant that stores a rectangular area in rcArea.
 */
using UnityEngine;

public class TGS_BoxCollider : TGS_Collider
{
	public Rect rcArea = Rect.zero;
}
