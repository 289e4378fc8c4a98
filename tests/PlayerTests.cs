/*
 * Drives the player through the pads with screen touches and checks ConChara2 and
 * CameraRelativeControl: pads at rest, upgrades from saved levels, walking, camera turning,
 * jumping, the attack combo, charged skills, defeat, the back key and dash timing. Touch points
 * follow Build's layout: (200,200) move, (800,200) camera, (1200,150) jump, (1200,350) attack and
 * (100,600) the left wire pad.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : StageTest {
	Vector3 pad => cc2.GUI_CharaCon.transform.position;

	[Fact]
	public void HudAndPadsAtRestWithNoFinger() {
		start();
		run(2, "200,200,Began", "800,200,Began");
		run(2, "300,300", "900,250");
		run(3);
		// Enemy:3 matches the three ConEnemy roots that Build creates.
		Assert.Equal("Life:50 Enemy:3", Stage.hud);
		Assert.Equal(cc2.GUI_CharaConPos, pad);
		Assert.Equal(cc2.GUI_CameraConPos, cc2.GUI_CameraCon.transform.position);
	}

	[Fact]
	public void UpgradesFromSavedLevels() {
		start("lvECons=5", "lvJump=10", "lvDash=2", "lvEpower=10", "lvRe=5");
		Assert.Equal(7, crc.rotCorrect);
		Assert.Equal(0.4, crc.jumpTimeLimit, 3);
		Assert.Equal(55, cc2.life);
		Assert.Equal(new[] { 2.5f, 5.5f }, cc2.chageMax);
		start("lvDash=1", "lvRe=40");
		Assert.Equal(50, cc2.life);
		Assert.Equal(new[] { 1f, 3f }, cc2.chageMax);
	}

	[Fact]
	public void MovePadWalksAtUpgradedSpeed() {
		start("lvECons=5");
		run(1, "200,200,Began");
		run(1, "100,200");
		run(1, "0,200");
		run(1, "-50,200");
		Assert.Equal(0, pad.x, 3);
		float x = pos.x;
		run(10, "-50,200");
		Assert.Equal("walk", anim);
		// Ten frames are 0.2 s; with the pad held 2 units off and speed 4, the player walks 1.6
		// units toward -x.
		Assert.Equal(x - 2 * 4 * 0.2f, pos.x, 2);
		run(40, "-50,200");
		run(2, "-50,200", "1200,350,Began");
		// While the attack button is pressed, the test expects walking speed to drop to 1.
		Assert.Equal(1, crc.speed);
		run(1, "-50,200,Ended");
		run(50);
		Assert.Equal(cc2.GUI_CharaConPos, pad);
		Assert.Equal("idol", anim);
	}

	[Fact]
	public void CameraPadTurnsThePivot() {
		start();
		run(1, "800,200,Began");
		run(10, "900,200");
		// The camera pad follows the finger to 900/100 = 9 units, and the pivot's forward swings
		// toward +x.
		Assert.Equal(9, cc2.GUI_CameraCon.transform.position.x, 3);
		Assert.True(cc2.cameraPivot.forward.x > 0.05f);
	}

	[Fact]
	public void JumpRisesWhileHeldUpToTheLimit() {
		start("lvJump=10");
		run(1, "1200,150,Began");
		run(25, "1200,150");
		Assert.Equal("jump", anim);
		// With lvJump=10 the jump limit is 0.4 s, so 20 frames rising at 8 units a second gives at
		// most 3.2.
		Assert.InRange(pos.y, 2, 3.2f);
		run(1, "1200,150,Ended");
		Assert.False(crc.canJump);
	}

	[Fact]
	public void AttackComboRestartsAndJumpAttack() {
		start();
		run(1, "1200,350,Began");
		// The first press does not attack yet; settle then waits out the bullet hit, so the combo
		// starts from a quiet player.
		Assert.NotEqual("atk", anim);
		settle();
		// Each press, 12 frames after the last, continues the combo with damage 4, 7 and 10; after
		// 60 idle frames it starts again at atk.
		foreach (var (swing, damage) in new[] { ("atk", 4), ("atk2", 7), ("atk3", 10) }) {
			run(1, "1200,350,Began");
			Assert.Equal((swing, damage), (anim, cc2.atkDamage));
			run(12);
		}
		run(60);
		run(1, "1200,350,Began");
		Assert.Equal("atk", anim);
		run(60);
		run(1, "1200,150,Began");
		run(5, "1200,150", "1200,350,Began");
		Assert.Equal(("jumpAtk", 8), (anim, cc2.atkDamage));
	}

	[Fact]
	public void ChargedSkillsAndReleaseInTheInterval() {
		start("lvRe=40");
		settle();
		// Holding attack shows the charge: after 30 frames the rate is 20 in yellow, and after 60
		// it turns green. Release then gives skill1 with damage 2; after 160 more held frames the
		// charge is red at 50, and release gives skill2 with damage 8.
		run(30, "1200,350,Began");
		Assert.Equal((20f, Color.yellow), (cc2.particleChage.emissionRate, cc2.particleChage.startColor));
		run(30, "1200,350,Began");
		Assert.Equal(Color.green, cc2.particleChage.startColor);
		run(1);
		Assert.Equal(("skill1", 2), (anim, cc2.atkDamage));
		Assert.Equal(new[] { "skill" }, sounds);
		Assert.True(cc2.particleSkill.isPlaying);
		run(160, "1200,350,Began");
		Assert.Equal((50f, Color.red), (cc2.particleChage.emissionRate, cc2.particleChage.startColor));
		run(1);
		Assert.Equal(("skill2", 8), (anim, cc2.atkDamage));
		run(60, "1200,350,Began");
		run(1);
		// Released 60 frames into the next hold, between the levels, neither skill plays and no
		// third sound is heard.
		Assert.NotEqual("skill1", anim);
		Assert.Equal(2, sounds.Length);
	}

	[Fact]
	public void DefeatLoadsSelectAndPoseWhenLoopStops() {
		start();
		for (int i = 0; i < 30; i++) { Stage.flame(); run(1); }
		Assert.Equal(0, cc2.life);
		Assert.False(player.collider.enabled);
		run(20);
		Assert.Equal("down", anim);
		Assert.Null(Application.loadedLevelName);
		run(110);
		Assert.Equal("select", Application.loadedLevelName);
		cc2.cameraPivot.rotation = Quaternion.identity;
		run(45);	// 毎秒 50 度
		// 45 frames are 0.9 s, turning the pivot 45 degrees, so forward.x = sin 45° = √0.5.
		Assert.Equal(System.Math.Sqrt(0.5), cc2.cameraPivot.forward.x, 3);
		start();
		cc2.loopFlg = false;
		run(130);
		Assert.Equal("pose", anim);
	}

	[Fact]
	public void BackKeyOnlyWithNoFingerDownAndATouchOffThePads() {
		start();
		Input.keys.Add(KeyCode.Escape);
		// While a finger is down off every pad, the move pad stays at rest and Escape loads
		// nothing; the next frame with no finger loads select.
		run(10, "600,600");
		Assert.Null(Application.loadedLevelName);
		Assert.Equal(("idol", cc2.GUI_CharaConPos), (anim, pad));
		run(1);
		Assert.Equal("select", Application.loadedLevelName);
	}

	[Fact]
	public void DashResetsThePivotOnlyInTime() {
		start();
		cc2.cameraPivot.Rotate(0, 30, 0);
		cc2.playerDash();
		run(1, "100,600,Ended");
		for (int i = 0; i < 20; i++) cc2.doubleTapDash();
		cc2.playerDash();
		// After twenty double-tap calls the next dash leaves the pivot turned; after one more
		// ended touch on the wire pad, the dash resets it to identity.
		Assert.NotEqual(0, cc2.cameraPivot.forward.x);
		run(1, "100,600,Ended");
		cc2.playerDash();
		Assert.Equal(Quaternion.identity, cc2.cameraPivot.rotation);
	}
}
