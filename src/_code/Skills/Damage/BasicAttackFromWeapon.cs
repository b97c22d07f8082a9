/*
 * Builds the basic attack skill by reflection from the type name held in strBasicAttackSkillName.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

using System;

[Serializable]
public class BasicAttackFromWeapon : MonoBehaviour
{
    public string strBasicAttackSkillName = "BaseAttackCtrl";
    public string strUsing = string.Empty;

    public SkillCtrl GetBasicAttackSkill()
    {
        // Type.GetType with a bare name returns null when no matching type is found. Activator
        // then needs a public parameterless constructor.
        var skctrl = System.Type.GetType(strBasicAttackSkillName);
        if (skctrl != null)
        {
            return (SkillCtrl)Activator.CreateInstance(skctrl);
        }

        return null;
    }
}
