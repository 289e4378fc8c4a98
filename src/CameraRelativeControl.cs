/*
 * Moves the player each frame by how far the GUI_Con pad has been dragged from its start, turned
 * by the camera pivot's rotation. The player rises at 8 units a second while canJump holds and
 * jumpTime is under jumpTimeLimit, and falls at 8 otherwise; the pivot also yaws by the drag of
 * GUI_CameraRot. Start caches both pads and their start positions, so the pads must exist before
 * the first frame.
 */
using UnityEngine;

// 主人公の移動・ジャンプとカメラ回転（パッドの位置から）
public class CameraRelativeControl : MonoBehaviour {
	public float speed = 3;
	public int rotCorrect;
	public bool canJump;
	public float jumpTime;
	public float jumpTimeLimit = 0.3f;
	public int enemyCount;
	public Transform cameraPivot;
	public AudioClip se_skill;

	Transform conChash;
	Transform rotChash;
	Vector3 conPos;
	Vector3 rotPos;

	void Start() {
		enemyCount = FindObjectsOfType(typeof(ConEnemy)).Length;
		conChash = GameObject.Find("GUI_Con").transform;
		rotChash = GameObject.Find("GUI_CameraRot").transform;
		conPos = conChash.position;
		rotPos = rotChash.position;
	}

	void Update() {
		// パッドのずれ: x が横、y が前、カメラの向きに合わせる
		Vector3 offset = conChash.position - conPos;
		Vector3 move = cameraPivot.rotation * new Vector3(offset.x, 0, offset.y) * speed;
		if( canJump && jumpTime < jumpTimeLimit ) {
			jumpTime += Time.deltaTime;
			move.y = 8;
		} else {
			move.y = -8;
		}
		((CharacterController)collider).Move(move * Time.deltaTime);
		// Yaw is the pad's x offset times (30 + rotCorrect) degrees per second: a 1-unit drag with
		// rotCorrect 0 turns 0.6 degrees per 0.02 s frame.
		cameraPivot.Rotate(0, (rotChash.position.x - rotPos.x) * (30 + rotCorrect) * Time.deltaTime, 0);
	}

	public void seSkill() {
		audio.PlayOneShot(se_skill);
	}

	public void checkGameOver() {
		Application.LoadLevel("select");
	}
}
