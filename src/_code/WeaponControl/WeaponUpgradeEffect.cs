/*
 * Every frame, shows or hides the particle renderer from the equipped inventory cell's Upgrade.
 * Cells at upgrade 6 and above get a start colour from colBase, and the gradMax
 * colour-over-lifetime gradient is added at AppData.nMaxItemUpgradeCount.
 */
using UnityEngine;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class WeaponUpgradeEffect : MonoBehaviour
{
    private ParticleSystem ps;

    [SerializeField]
    private Color[] colBase = new Color[0];

    [SerializeField]
    private Gradient gradMax = new Gradient();

    // Use this for initialization
    void Start ()
    {
        ps = this.gameObject.GetComponent<ParticleSystem>();
	}

    void Update()
    {
        var main = ps.main;

        if (AppData.nWeapon_Idx <= -1)
        {
            ps.GetComponent<ParticleSystemRenderer>().enabled = false;
            return;
        }

        var weapon = AppData.GetItemData(AppData.nWeapon);
        // With missing item data or an index past the end of the list, the renderer keeps whatever
        // state it had.
        if (weapon == null || ItemStates.liInven.Count <= AppData.nWeapon_Idx)
        {
            return;
        }

        var item = ItemStates.liInven[AppData.nWeapon_Idx];
        if (item.Upgrade < 6)
        {
            ps.GetComponent<ParticleSystemRenderer>().enabled = false;
            return;
        }

        ps.GetComponent<ParticleSystemRenderer>().enabled = true;

        var col = ps.colorOverLifetime;

        // Upgrade 6 uses colBase[0] and upgrade 8 uses colBase[2], so colBase needs one entry for
        // each level from 6 up to the maximum.
        main.startColor = new ParticleSystem.MinMaxGradient(colBase[item.Upgrade - 6]);

        if (item.Upgrade == AppData.nMaxItemUpgradeCount)
        {
            col.enabled = true;
            col.color = new ParticleSystem.MinMaxGradient(gradMax);
        }
        else
        {
            col.enabled = false;
        }
    }
}
