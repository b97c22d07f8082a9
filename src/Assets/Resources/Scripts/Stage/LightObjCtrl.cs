/*
 * A stage object that adds no behaviour to StageObjBaseCtrl.
 */
using UnityEngine;

public class LightObjCtrl : StageObjBaseCtrl
{ 

}
