/*
 * Drives a basic attack from the attack pad into a goblin and checks the damage font: its text
 * matches the HP lost, and a second later it is back in its pool.
 */
using UnityEngine;
using Xunit;

public class MonsterHitTests : GameTest
{
	[Fact]
	public void BasicAttackOnAMonsterShowsItsDamageInAFontThatGoesBackToItsPool()
	{
		MainSceneCtrl main = Arena.Stage();
		Arena.Player(main);
		MonsterBase mob = Arena.Spawn(main, "GoblinWrrCtrl", new Vector2(3f, 0f), 10f, 0f);
		Assert.Empty(mob.gameObject.GetComponentsInChildren<DamageFont>());

		VirtualPad_att att = GameObject.Find("pad_att").GetComponent<VirtualPad_att>();
		att.OnPad(Vector2.right);
		Assert.True(Engine.RunUntil(() => (float)mob.info.fHP < (float)mob.info.fMaxHP, 1f));
		att.OnRelease();
		// The damage is read from the HP drop, so the test doesn't depend on the player's attack;
		// "0.#" shows at most one decimal.
		float damage = (float)mob.info.fMaxHP - (float)mob.info.fHP;
		DamageFont font = Assert.Single(mob.gameObject.GetComponentsInChildren<DamageFont>());
		Assert.Equal(damage.ToString("0.#"), font.txtDamage.text);
		Assert.True(main.ComboView.activeSelf);

		Engine.Run(1f);
		Assert.False(font.gameObject.activeSelf);
		Assert.Same(mob.transform, font.transform.parent);
		// GetComponentsInChildren skips inactive objects by default, so the pooled font, still
		// parented to the monster, no longer counts.
		Assert.Empty(mob.gameObject.GetComponentsInChildren<DamageFont>());
	}
}
