/*
 * Snaps the object back to where it stood at Start on every frame that touch is false.
 */
using UnityEngine;

// スライドパッド: 離している間は元の位置に戻す
public class PosReset : MonoBehaviour {
	public bool touch;
	Vector3 startPos;

	void Start() {
		startPos = transform.position;
	}

	void Update() {
		if( !touch ) transform.position = startPos;
	}
}
