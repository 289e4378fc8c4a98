/*
 * Holds settings on each enemy root: its ENEMY_STATE, whether it shoots, and links to its gun
 * muzzle, flame particles and melee box.
 */
using UnityEngine;

public enum ENEMY_STATE { MAN1, MAN2, BAT, KNIFE, SWORD, ZIPP_A, ZIPP_B, ZIPP_C, MT_MAN, MT_MAN_STICK, MT_MAN_PICK, MT_MAN_AX }
public enum BULLET_TYPE { NORMAL_SHOT, FIRE_SHOT }

// 敵のルートに付ける。武器は子の AtkEnemy が登録する
public class ConEnemy : MonoBehaviour {
	public ENEMY_STATE enemyState;
	public Transform gunTrs;		//射撃の銃口
	public ParticleSystem fire;		//火炎放射
	public BoxCollider colChash;	//近接攻撃の当たり判定
	public bool shotEnemy;			//射撃タイプか（シーンで設定）

	public bool isShotEnemy() {
		return shotEnemy;
	}
}
