/*
 * Base for both test classes: start empties the engine, stores the given prefs, builds the scene
 * and runs one frame so every Start has run. run sends the same touches on each of a number of
 * frames, and sending none lifts every finger.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// 例のシーンを組み、例と同じようにフレームとタッチを流す
public class StageTest {
	protected ConChara2 cc2;
	protected GameObject player;

	protected void start(params string[] prefs) {
		Engine.Reset();
		Application.platform = RuntimePlatform.Android;
		foreach (string p in prefs) Stage.save(p);
		cc2 = Stage.Build();
		player = GameObject.FindGameObjectWithTag("Player");
		run(1);
	}

	protected void run(int frames, params string[] touches) {
		for (int i = 0; i < frames; i++) {
			Input.touches = touches.Select(Stage.touch).ToArray();
			Engine.Frame();
		}
	}

	// 弾が当たり、ダメージのアニメが終わるまで待つ
	protected void settle() {
		run(130);
		// Sounds are cleared so later sound checks only see what follows.
		player.audio.played.Clear();
	}

	protected string anim => cc2.chara.animation.playing;
	protected Vector3 pos => player.transform.position;
	protected CameraRelativeControl crc => player.GetComponent<CameraRelativeControl>();
	protected string[] sounds => player.audio.played.Select(c => c.name).ToArray();
}
