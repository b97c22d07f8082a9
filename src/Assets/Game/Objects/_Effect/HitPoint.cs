/*
 * Applies damage when a hit lands, deciding what happens from the tags of the owner and the
 * attacker. A player hit by an enemy loses HP, plays a random hurt sound, animates and shakes the
 * camera, unless the stage is clearing or the player is invincible. An enemy hit by the player
 * loses HP, updates the stage combo and prints damage; a pet or lobby mob hit only lowers HP and
 * plays the hit reaction. Any other tag pair changes nothing. ProcessStatusAilments routes
 * player-applied ailments to the matching monster method.
 */
using UnityEngine;

public class HitPoint : MonoBehaviour {
    /// <summary>
    /// State codes compared against info.nState below.
    /// </summary>
    public static class EState { public const int eDispose = -1, eDie = 3, eInvincibility = 32; }
    public static class SkillElement { public const int EEnchant_Default_IceProduction = 1; }
    /// <summary>
    /// The object whose tag and components decide how a hit is resolved.
    /// </summary>
    public GameObject Owner;
    string[] strPlayerHitSoundNames = {"sfx_character_hurt_01", "sfx_character_hurt_02", "sfx_character_hurt_03" };
    
    /// <summary>
    /// _after runs only when the hit is applied, so a caller that disposes inside it keeps the
    /// projectile alive when the hit is ignored.
    /// </summary>
    public void ProcessHit(GameObject _attacker, float _damage, System.Action _after = null, bool _critical = false) {
        if (Owner.CompareTag("Player") && _attacker.CompareTag("Enemy")) {
            if (Owner.GetComponent<PlayerCtrl>() != null) {
                if (AppData.bClearProc == false) {
                    if (Owner.GetComponent<PlayerCtrl>().info.nState != EState.eInvincibility) {
                        SoundManager.Instance.Play(strPlayerHitSoundNames[Random.Range(0, 3)]);
                        // HP is clamped at 0 and never goes negative.
                        Owner.GetComponent<PlayerCtrl>().info.fHP = Mathf.Max(Owner.GetComponent<PlayerCtrl>().info.fHP - _damage, 0);
                        Owner.GetComponent<PlayerCtrl>().HitAnim();
                        if (Camera.main.GetComponent<CamCtrl>()) {
                            Camera.main.GetComponent<CamCtrl>().Wave(Vector2.left, 0.075f, 0.1f);
                        }
                        _after?.Invoke();
                    }
                }
            }
        }
        else if (Owner.CompareTag("Enemy") && _attacker.CompareTag("Player")) {
            if (Owner.GetComponent <MonsterBase>() != null && Owner.GetComponent<MonsterBase>().info.nState != EState.eDispose) {
                AppData.currHitTime = System.DateTime.Now;
                // Hits less than 0.5 s apart, or the first hit ever, extend the combo; a longer
                // gap resets it to 1. E.g. hits at 0.0 s, 0.3 s and 1.0 s leave it at 2 after the
                // second and 1 after the third.
                if ((AppData.currHitTime - AppData.prevHitTime).TotalSeconds < 0.5f ||
                    AppData.prevHitTime.Equals(System.DateTime.MinValue)) {
                    AppData.nComboInStage = AppData.nComboInStage + 1;
                    AppData.prevHitTime = AppData.currHitTime;
                }
                else {
                    AppData.nComboInStage = 1;
                    AppData.prevHitTime = AppData.currHitTime;
                }
                
                Owner.GetComponent<MonsterBase>().info.fHP = Mathf.Max(Owner.GetComponent<MonsterBase>().info.fHP - _damage, 0);
                Owner.GetComponent<MonsterBase>().Hit(transform.position);
                Owner.GetComponent<MonsterBase>().PrintDamage(_damage, _critical);
                // Knockback applies only to monsters still alive after this hit.
                if (Owner.GetComponent<MonsterBase>().info.nState != EState.eDie) {
                    // The attacker must carry a PlayerCtrl here; an ice-enchanted hit sets heavy
                    // drag and pushes the monster against its own facing direction.
                    if (_attacker.GetComponent<PlayerCtrl>().info.nCurrentElement == SkillElement.EEnchant_Default_IceProduction) {
                        Owner.GetComponent<Rigidbody2D>().drag = 100f;
                        Owner.GetComponent<Rigidbody2D>().AddForce(-Owner.GetComponent<MonsterBase>().info.vDir * 750f);
                    }
                }
                _after?.Invoke();
            }
            else if (Owner.GetComponent<PvPAICtrl>() != null) {
                // PvP opponents count toward the combo on every hit, without the 0.5 s window.
                Owner.GetComponent<PvPAICtrl>().playerctrl.info.fHP = Mathf.Max(Owner.GetComponent<PvPAICtrl>().playerctrl.info.fHP - _damage, 0);
                Owner.GetComponent<PvPAICtrl>().playerctrl.HitAnim();
                AppData.nComboInStage = AppData.nComboInStage + 1;
                _after?.Invoke();
            }
        }
        else if (Owner.CompareTag("RobyMob") && _attacker.CompareTag("Player")) {
            // Lobby mobs skip the disposed-state check and damage text.
            if (Owner.GetComponent<MonsterBase>() != null) {
                Owner.GetComponent<MonsterBase>().info.fHP = Mathf.Max(Owner.GetComponent<MonsterBase>().info.fHP - _damage, 0);
                Owner.GetComponent<MonsterBase>().Hit(transform.position);
                _after?.Invoke();
            }
        }
        else if (Owner.CompareTag("Enemy") && _attacker.CompareTag("Pet")) {
            if (Owner.GetComponent<MonsterBase>() != null) {
                if (Owner.GetComponent<MonsterBase>().info.nState != EState.eDispose) {
                    Owner.GetComponent<MonsterBase>().info.fHP = Mathf.Max(Owner.GetComponent<MonsterBase>().info.fHP - _damage, 0);
                    Owner.GetComponent<MonsterBase>().Hit(transform.position);
                    _after?.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Only player attacks on monsters that are not disposed apply an ailment; burn and faint
    /// ignore _level, and unlisted types do nothing.
    /// </summary>
    public void ProcessStatusAilments(GameObject _attacker, StatusAilments.StatusAilmentsType _type, int _level)
    {
        if (Owner.CompareTag("Enemy") && _attacker.CompareTag("Player"))
        {
            if (Owner.GetComponent<MonsterBase>() != null)
            {
                if (Owner.GetComponent<MonsterBase>().info.nState != EState.eDispose)
                {
                    MonsterBase monster = Owner.GetComponent<MonsterBase>();
                    switch(_type)
                    {
                        case StatusAilments.StatusAilmentsType.StatusAilments_Burnning:
                            monster.SA_Burn();
                            break;
                        case StatusAilments.StatusAilmentsType.StatusAilments_Freezing:
                            monster.SA_Freeze(_level);
                            break;
                        case StatusAilments.StatusAilmentsType.StatusAilments_ElectricShock:
                            monster.SA_ElectricShock(_level);
                            break;
                        case StatusAilments.StatusAilmentsType.StatusAilments_Fainting:
                            monster.SA_Faint();
                            break;
                        case StatusAilments.StatusAilmentsType.StatusAilments_Slow:
                            monster.SA_Slow(_level);
                            break;
                    }  
                }
            }
        }
    }

}
