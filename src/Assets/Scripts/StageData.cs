/*
 * Serialized stage layout: a list of waves, each with an fThum value, spawn positions, editor
 * monster data and type names, plus a list of used type names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageData : MonoBehaviour
{
	[Serializable]
	public class WaveData
	{
		public float fThum;

		public List<Vector2> liPosInWave = new List<Vector2>();

		public List<MonsterBase.InfoFromEditor> liDataInWave = new List<MonsterBase.InfoFromEditor>();

		public List<string> liTypes = new List<string>();
	}

	public List<WaveData> liWaves = new List<WaveData>();

	public List<string> liUsingType = new List<string>();
}
