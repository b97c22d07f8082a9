/*
 * Serialized wall data: six integer counts from nWoods to nDontAreas and a list of walls, each
 * with type, id, sprite index, position and a scale starting at one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StaticsData : MonoBehaviour
{
	[Serializable]
	public class WallData
	{
		public string strType = string.Empty;

		public string strUUID = string.Empty;

		public int nSpr;

		public Vector3 vPos;

		public Vector3 vScale = Vector3.one;
	}

	public int nWoods;

	public int nStones;

	public int nIrons;

	public int nInvisialbes;

	public int nNormals;

	public int nDontAreas;

	public List<WallData> liWalls = new List<WallData>();
}
