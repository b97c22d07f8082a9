/*
 * Holds two Vector2 ranges, vRangeX and vRangeY, with no logic.
 */
using UnityEngine;

public class Spawn : MonoBehaviour {
	public Vector2 vRangeX;
	public Vector2 vRangeY;
}
