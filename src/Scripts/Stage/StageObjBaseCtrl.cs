/*
 * Data only: a linked GameObject and a UUID string for a stage object.
 */
using UnityEngine;

public class StageObjBaseCtrl : MonoBehaviour
{
    public GameObject ConnectObj;
    public string strUUID = string.Empty;
}
