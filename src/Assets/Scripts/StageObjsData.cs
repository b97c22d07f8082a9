/*
 * Serialized list of stage objects, each with type, id, angle, position and the type and id of a
 * connected object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageObjsData : MonoBehaviour
{
	[Serializable]
	public class StageObjData
	{
		public string strType = string.Empty;

		public string strUUID = string.Empty;

		public float fDeg;

		public Vector3 vPos;

		public string strConnectedType = string.Empty;

		public string strConnectedUUID = string.Empty;
	}

	public List<StageObjData> liObjs = new List<StageObjData>();
}
