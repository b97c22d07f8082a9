/*
 * Serializable values for one object: facing direction, an integer state code, health, attack,
 * movement speeds, detection range, and detection and lava flags.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class ObjectInfo {
	public Vector2 vDir = Vector2.right;
	public ObscuredInt nState = 0;
	
	public ObscuredFloat fHP = 1.0f;
	public ObscuredFloat fMaxHP = 10.0f;
	public ObscuredFloat fAtt = 1.0f;
	public ObscuredFloat fRunSpeed = 2.5f;
	public ObscuredFloat fDefaultModeSpeed = 2.5f;
	public ObscuredFloat fSlowModeSpeed = 1.25f;

	public ObscuredFloat fDetectRange = 5.0f;	

	public ObscuredBool bDetected = false;
	public ObscuredBool bInLava = false;
}
