using UnityEngine;
using Xunit;

public class EnemyTests {
	// 14: ステージ補正の帯
	[Fact]
	public void StageBonusBands() {
		Engine.Reset();
		AtkEnemy atk = new GameObject("Bullet").AddComponent<AtkEnemy>();
		int[] stages = { 1, 9, 10, 19, 20, 29, 30, 34, 35, 50 };
		int[] damage = { 10, 10, 12, 12, 13, 13, 14, 14, 15, 15 };
		for (int i = 0; i < stages.Length; i++) {
			PlayerPrefs.SetInt("selectStage", stages[i]);
			atk.settingDP(10);
			atk.addStageHosei();
			Assert.Equal(damage[i], atk.damagePower);
		}
	}
}
