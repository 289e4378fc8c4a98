// The start: does the engine's part for one stage scene. Arguments key=value go into PlayerPrefs; each input
// line is one frame (touches "x,y[,Phase]", "back", "flame"); each frame prints what the screen would show.
using System;
using System.Linq;
using UnityEngine;

// Each key=value argument becomes an int pref before the scene is built, so it is already set when
// the first Engine.Frame runs the Start methods. "lvRe=40" stores 40 under lvRe, and an argument
// without '=' makes save throw.
foreach (string arg in args) Stage.save(arg);
// StageTest.start sets the same platform after its reset, so the example and the tests run the
// scene alike.
Application.platform = RuntimePlatform.Android;
ConChara2 cc2 = Stage.Build();
// The first object tagged Player is the one Build creates; its AudioSource collects every clip
// played on it, and the loop prints that list and then clears it.
AudioSource se = GameObject.FindGameObjectWithTag("Player").audio;
// Reads until ReadLine returns null at the end of input; frame counts from 1.
for (int frame = 1; Console.ReadLine() is string line; frame++) {
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	// Only words with a comma are touches, kept in the order given. "200,200,Began back" gives one
	// touch at (200, 200) in phase Began plus the Escape key, and a touch written with no phase is
	// Moved.
	Input.touches = words.Where(w => w.Contains(',')).Select(Stage.touch).ToArray();
	// Keys are cleared every frame, so Escape is held only on lines that contain back.
	Input.keys.Clear();
	if (words.Contains("back")) Input.keys.Add(KeyCode.Escape);
	Engine.Frame();
	// The flame hit is sent after the frame, outside the Update pass, so its effect is already in
	// this frame's printed line.
	if (words.Contains("flame")) Stage.flame();
	// Printed once, after the first frame has run the Start methods, which may replace the 5 that
	// Build set.
	if (frame == 1) Console.WriteLine("synced particle speed: " + GameObject.Find("GunParticle").particleSystem.startSpeed);
	// Turn is the pivot's yaw taken from its forward vector: (0, 0, 1) prints 0 and (1, 0, 0)
	// prints 90.
	Vector3 f = cc2.cameraPivot.forward;
	GameObject bullet = GameObject.Find("Bullet");
	// Any color other than exact red or green prints as yellow, including one that was never set.
	Color c = cc2.particleChage.startColor;
	// anim shows - when no state plays, as after a non-looping state ends. bullet shows gone once
	// Find no longer finds it. level appears only after LoadLevel has recorded a name.
	Console.WriteLine($"{frame} {Stage.hud} anim:{cc2.chara.animation.playing ?? "-"} atk:{cc2.atkDamage}"
		+ $" player:{se.transform.position} turn:{Math.Atan2(f.x, f.z) * 180 / Math.PI:F0} pad:{cc2.GUI_CharaCon.transform.position}"
		+ $" chage:{cc2.particleChage.emissionRate} {(c.Equals(Color.red) ? "red" : c.Equals(Color.green) ? "green" : "yellow")}"
		+ $" bullet:{(bullet == null ? "gone" : bullet.transform.position.ToString())} se:{string.Join(",", se.played.Select(a => a.name))}"
		+ (Application.loadedLevelName == null ? "" : " level:" + Application.loadedLevelName));
	// Cleared after printing so each line lists only that frame's sounds.
	se.played.Clear();
}

/// <summary>
/// Builds the example scene in code and turns text arguments and input words into prefs, touches
/// and hits, for both the example and the tests.
/// </summary>
public static class Stage {
	// 画面は 1 ユニット = 100 ポイント、カメラ (0, 100, -10) から見た平面 z = -9 にパッドを置く
	static GameObject add(string name, float x, float y, float z, string tag = "Untagged") {
		GameObject g = new GameObject(name);
		g.tag = tag;
		g.transform.position = new Vector3(x, y, z);
		return g;
	}

	/// <summary>
	/// A pad at screen point (px, py) sits px/100 across and 100 + py/100 high at z -9. GUI_Con at
	/// (200, 200) lands at (2, 102, -9), where the camera's ray for that screen point meets its
	/// box.
	/// </summary>
	static void pad(string name, float px, float py, float size) {
		GameObject g = add(name, px / 100, 100 + py / 100, -9);
		g.layer = 10;
		g.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.2f);
		// Only the two 2-unit pads, GUI_Con and GUI_CameraRot, get PosReset; the 1.5-unit buttons
		// have none.
		if (size > 1.5f) g.AddComponent<PosReset>();
	}

	/// <summary>
	/// Creates an enemy root on the ground with its weapon child one unit above it at the same x
	/// and z. It returns the child, so callers add the weapon's collider or particles to it and
	/// reach the root through transform.root.
	/// </summary>
	static GameObject enemy(string name, float x, float z, string weapon) {
		GameObject root = add(name, x, 0, z);
		GameObject child = add(weapon, x, 1, z);
		child.transform.parent = root.transform;
		child.AddComponent<AtkEnemy>();
		root.AddComponent<ConEnemy>();
		return child;
	}

	static ParticleSystem particle(string name, float speed) {
		ParticleSystem p = add(name, 0, 0, 0).AddComponent<ParticleSystem>();
		p.startSpeed = speed;
		return p;
	}

	// 他のシーンが保存したレベル key=value
	public static void save(string arg) {
		// Only the first two '=' parts are used, and the value must parse as an int.
		string[] kv = arg.Split('=');
		PlayerPrefs.SetInt(kv[0], int.Parse(kv[1]));
	}

	// 火炎が主人公に当たる（パーティクルの衝突はホストが送る）
	public static void flame() { GameObject.Find("fire").SendMessage("OnParticleCollision", GameObject.FindGameObjectWithTag("Player")); }
	/// <summary>
	/// Reads the TextMesh on GUI_Life, which Build leaves empty; the tests expect "Life:50 Enemy:3"
	/// there after a few frames.
	/// </summary>
	public static string hud => GameObject.Find("GUI_Life").GetComponent<TextMesh>().text;

	/// <summary>
	/// Phase names are matched case-sensitively and an unknown one throws; "300,200" gives position
	/// (300, 200) in phase Moved.
	/// </summary>
	public static Touch touch(string text) {
		string[] v = text.Split(',');
		return new Touch { position = new Vector2(float.Parse(v[0]), float.Parse(v[1])), phase = v.Length > 2 ? Enum.Parse<TouchPhase>(v[2]) : TouchPhase.Moved };
	}

	// ステージのシーンを組み立てる（Unity ならシーンファイルから）
	public static ConChara2 Build() {
		Transform pivot = add("CameraPivot", 0, 0, 0).transform;
		GameObject player = add("Player", 0, 0, 0, "Player");
		player.AddComponent<CharacterController>();
		player.AddComponent<AudioSource>();
		CameraRelativeControl crc = player.AddComponent<CameraRelativeControl>();
		crc.cameraPivot = pivot;
		crc.se_skill = new AudioClip { name = "skill" };
		Animation anim = add("Chara", 0, 0, 0, "Chara").AddComponent<Animation>();
		// Only these three states loop; every other state the scripts play runs out after one
		// second of animation time.
		foreach (string loop in new[] { "idol", "walk", "jump" }) anim[loop].wrapMode = WrapMode.Loop;
		add("CameraOffset", 0, 2, -5);
		pad("GUI_Con", 200, 200, 2);
		pad("GUI_CameraRot", 800, 200, 2);
		pad("GUI_Jump", 1200, 150, 1.5f);
		pad("GUI_Attack", 1200, 350, 1.5f);
		pad("GUI_WireL", 100, 600, 1.5f);
		pad("GUI_WireR", 1200, 600, 1.5f);
		// The HUD sits at screen point (0, 600) with no collider, so touches there hit nothing.
		add("GUI_Life", 0, 106, -9).AddComponent<TextMesh>();
		GameObject weapon = enemy("Melee", 3, 0, "weapon");
		weapon.AddComponent<BoxCollider>();
		// The melee weapon gets a box to hit with, and its root is set to BAT before any Start
		// runs.
		weapon.transform.root.GetComponent<ConEnemy>().enemyState = ENEMY_STATE.BAT;
		enemy("Flame", -3, 5, "fire").AddComponent<ParticleSystem>();
		// Shooter's gun child gets no collider; shotEnemy is set on its root instead.
		enemy("Shooter", 0, 15, "gun").transform.root.GetComponent<ConEnemy>().shotEnemy = true;
		// The bullet is a free object at (0, 1, 8), 8 units in front of the player along +z, with
		// a box, particles and its own AtkEnemy.
		GameObject bullet = add("Bullet", 0, 1, 8);
		bullet.AddComponent<BoxCollider>();
		bullet.AddComponent<ParticleSystem>();
		bullet.AddComponent<AtkEnemy>();
		ParticleSystem gun = particle("GunParticle", 5);
		gun.transform.parent = particle("ShotParticle", 30).transform;
		gun.gameObject.AddComponent<ShotSpeedSync>();
		// The camera and every pad sit about 100 units above the stage, and a camera ray only
		// travels along +z. Touches at non-negative screen y therefore stay among the pads and
		// never reach the enemies near y = 0.
		GameObject cam = add("Main Camera", 0, 100, -10, "MainCamera");
		cam.AddComponent<Camera>();
		// ConChara2 lives on the camera, and Build returns it so callers can read and set its
		// fields.
		ConChara2 cc2 = cam.AddComponent<ConChara2>();
		cc2.cameraPivot = pivot;
		cc2.particleChage = particle("ChageParticle", 0);
		cc2.particleSkill = particle("SkillParticle", 0);
		cc2.se_playerDamage = new AudioClip { name = "damage" };
		return cc2;
	}
}
