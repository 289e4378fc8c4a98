/*
 * Checks the enemies in the Stage scene: the bullet's heading, speed and removal, and damage to
 * ConChara2.life from the bullet and the melee weapon. It also checks the weapon links and damage
 * values each enemy holds after the first frame, damage bands by selectStage, the flame hit and
 * the gun particle speed.
 */
using UnityEngine;
using Xunit;

public class EnemyTests : StageTest {
	AtkEnemy atk(string name) => GameObject.Find(name).GetComponent<AtkEnemy>();

	[Fact]
	public void BulletAimsAboveThePlayerAndFliesOutOfRange() {
		start();
		Transform bullet = GameObject.Find("Bullet").transform;
		Assert.Equal(0, bullet.forward.y, 3);
		float z = bullet.position.z;
		run(1, "200,200,Began");
		Assert.InRange((z - bullet.position.z) / Time.deltaTime, 4.9f, 10.1f);
		run(1, "100,200");
		run(20, "0,200");
		run(300);
		Assert.Equal(50, cc2.life);
		Assert.Null(GameObject.Find("Bullet"));
		// The transform kept from before still gives the last position after Find returns null:
		// about 22.3 to 22.6 units travelled toward -z from z = 8.
		Assert.InRange(bullet.position.z, 8 - 22.6f, 8 - 22.3f);
	}

	[Fact]
	public void HitsTakeLifeAndRemoveTheWeapon() {
		start("selectStage=12");
		run(80);
		// At selectStage=12 the standing player takes the band's bullet damage of 12: 50 - 12 =
		// 38.
		Assert.Equal(("damage", 38), (anim, cc2.life));
		Assert.Equal(new[] { "damage" }, sounds);
		Assert.Null(GameObject.Find("Bullet"));
		run(50);
		run(1, "200,200,Began");
		run(1, "300,200");
		// Dragging the move pad 2 units right walks the player into the melee enemy at x = 3. Its
		// hit takes 10, and the test expects the weapon's collider to be off afterwards.
		run(40, "400,200");
		Assert.Equal(38 - 10, cc2.life);
		Assert.False(GameObject.Find("weapon").collider.enabled);
		start();
		atk("Bullet").bulletType = BULLET_TYPE.FIRE_SHOT;
		run(80);
		Assert.False(GameObject.Find("Bullet").particleSystem.enableEmission);
		run(100);
		Assert.Null(GameObject.Find("Bullet"));
	}

	[Fact]
	public void EnemyWeaponsAtStart() {
		start("selectStage=10");
		Assert.Same(GameObject.Find("weapon").collider, GameObject.Find("Melee").GetComponent<ConEnemy>().colChash);
		Assert.Equal((10, false), (atk("weapon").damagePower, atk("weapon").enabled));
		Assert.Same(GameObject.Find("fire").particleSystem, GameObject.Find("Flame").GetComponent<ConEnemy>().fire);
		Assert.Equal(2, atk("fire").damagePower);
		Assert.Same(GameObject.Find("gun").transform, GameObject.Find("Shooter").GetComponent<ConEnemy>().gunTrs);
		Assert.Null(atk("gun"));
		int[] damage = { 3, 5, 9, 13, 20, 4, 6, 11, 4, 8, 15, 22 };
		for (int i = 0; i < damage.Length; i++) {
			atk("weapon").setEnemyDP((ENEMY_STATE)i);
			Assert.Equal(damage[i], atk("weapon").damagePower);
		}
	}

	[Fact]
	public void StageBonusBands() {
		// Each stage is paired with the bullet damage expected there, checking both ends of each
		// band: 9 gives 10, 10 and 19 give 12, 20 and 29 give 13, 30 and 34 give 14, and 35 gives
		// 15.
		int[] stages = { 9, 10, 19, 20, 29, 30, 34, 35 }, damage = { 10, 12, 12, 13, 13, 14, 14, 15 };
		for (int i = 0; i < stages.Length; i++) {
			start("selectStage=" + stages[i]);
			Assert.Equal(damage[i], atk("Bullet").damagePower);
		}
	}

	[Fact]
	public void FlameHitsThePlayer() {
		start("selectStage=35");
		Stage.flame();
		Assert.Equal(("damage", 47), (anim, cc2.life));
	}

	[Fact]
	public void ParticleSpeedSync() {
		start();
		Assert.Equal(20, GameObject.Find("GunParticle").particleSystem.startSpeed);
		Engine.Reset();
		// Builds without start so GunParticle can be set to 40 before the first frame's Start
		// calls. It then stays 40, whereas an untouched build ends at 20.
		Stage.Build();
		GameObject.Find("GunParticle").particleSystem.startSpeed = 40;
		run(1);
		Assert.Equal(40, GameObject.Find("GunParticle").particleSystem.startSpeed);
	}
}
