using UnityEngine;
using Xunit;

public class MonsterHitTests : GameTest
{
	[Fact]
	public void BasicAttackOnAMonsterShowsItsDamageInAFontThatGoesBackToItsPool()
	{
		StageData.WaveData wave = new StageData.WaveData { fThum = 0.5f };
		StageKit.AddMob(wave, "GoblinWrrCtrl", new Vector2(3f, 0f), 10f);
		StageBuilder builder = StageKit.Stage(1, new[] { wave });
		PlayerCtrl player = StageKit.Player();
		MainSceneCtrl main = StageKit.MainScene();
		builder.Init(1);
		Assert.True(Engine.RunUntil(() => main.Monsters.Count == 1, 1f));
		MonsterBase mob = main.Monsters[0].GetComponent<MonsterBase>();
		Assert.Empty(mob.gameObject.GetComponentsInChildren<DamageFont>());

		StageKit.Shoot(player, Vector2.zero);
		float damage = (float)mob.info.fMaxHP - (float)mob.info.fHP;
		Assert.True(damage > 0f);
		DamageFont font = Assert.Single(mob.gameObject.GetComponentsInChildren<DamageFont>());
		Assert.Equal(damage.ToString("0.#"), font.txtDamage.text);
		Assert.True(main.ComboView.activeSelf);

		Engine.Run(1f);
		Assert.False(font.gameObject.activeSelf);
		Assert.Same(mob.transform, font.transform.parent);
		Assert.Empty(mob.gameObject.GetComponentsInChildren<DamageFont>());
	}
}
