/*
 * A breakable stone with Init value 8 that plays a steel-break sound once broken.
 */
using UnityEngine;

public class IronWallCtrl : StoneBaseCtrl
{
    void OnEnable()
    {
        Init(8);
    }

    public override void ActionAfterBroken()
    {
        SoundManager.Instance.Play("sfx_stage_attribute_steel_break_01");
    }
}
