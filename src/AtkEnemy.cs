/*
 * Applies enemy attack damage to the player, whose life is held by the ConChara2 script on the
 * main camera. In Start, an object named Bullet or Bullet(Clone) aims one unit above the player,
 * gets a random speed and base damage 10. Any other object configures its root ConEnemy: shooters
 * hand over this transform and remove the component, "fire" registers its particles, and melee
 * registers its collider. Stage scaling then multiplies damage. Bullets fly in Update; trigger and
 * particle hits subtract damage, clamping life at zero.
 */
using UnityEngine;

[System.Serializable]
public class AtkEnemy : MonoBehaviour {

	/*初期化用*/
	void Start() {
		CC2chash = 
			(ConChara2)GameObject.FindGameObjectWithTag ("MainCamera").GetComponent (typeof(ConChara2));
		//この銃弾が飛ぶ方向に合わせる
		if(name=="Bullet" || name=="Bullet(Clone)"){
			thisTrs = transform ;
			Vector3 target = GameObject.FindGameObjectWithTag ("Player").transform.position ;
			target.y += 1 ;
			thisTrs.LookAt (target) ;
			syatei = thisTrs.position ;
			// Integer Random.Range excludes the upper bound, so speed is 5 to 10.
			bulletSpeed = (byte)Random.Range (5,11) ;
			settingDP (10) ;
			// Must follow settingDP, since scaling multiplies the current damagePower: on stage
			// 12, 10 becomes 12.
			addStageHosei();
		}else{
			ConEnemy ene = 
				(ConEnemy)transform.root.GetComponent (typeof(ConEnemy)) ;
			//射撃タイプの敵について
			if(ene.isShotEnemy()){
				ene.gunTrs = transform ;
				Destroy(this) ;
			}else if(name=="fire"){
				//火炎放射タイプの敵について
				ene.fire = (ParticleSystem)GetComponent (typeof(ParticleSystem)) ;
				settingDP (2) ;
			}else{
				//近接タイプの敵について
				ene.colChash = (BoxCollider)collider ;
				setEnemyDP(ene.enemyState) ;
			}
			addStageHosei() ;
			this.enabled = false ;
		}
	}

	/*フレームごとに実行*/
	void Update() {
		//銃弾の機能について
		if(isBullet()){
			//予め計算した向いてる方向に向けて動かす
			transform.position += transform.forward*bulletSpeed*Time.deltaTime ;
			//生成地点から少し離れたところで消去
			if((syatei-thisTrs.position).sqrMagnitude>500){
				Destroy(this.gameObject) ;
			}
		}
	}
	
	//当たり判定（ドロー用）
		//ダメージがあるものについてすべて
	void OnTriggerEnter(Collider col){
		if(col.tag=="Player"){
			CC2chash.life -= damagePower ;
			CC2chash.chara.animation.Play("damage") ;
			col.audio.PlayOneShot(CC2chash.se_playerDamage) ;
			if(CC2chash.life<0){
				CC2chash.life = 0 ;
			}
			if(isBullet()){
				if(bulletType==BULLET_TYPE.FIRE_SHOT){
					//火炎放射タイプの敵攻撃命中時
					particleSystem.enableEmission = false ;
					// Emission stops at once, but the object lives two more seconds.
					Destroy(gameObject,2) ;
				}else{
					Destroy(this.gameObject) ;
				}
			}else{
				//近接タイプの敵攻撃命中時
				collider.enabled = false ;
			}
		}
	}

	/*ダメージ量設定*/
	public void settingDP(int m_dmg){
		damagePower = m_dmg ;
	}

	/*開始時ステージ補正*/
	public void addStageHosei(){
		int selectStageNum = PlayerPrefs.GetInt ("selectStage", 1);
		//ステージ数による補正
		if (selectStageNum > 35 - 1) {
			settingDP((int)(damagePower*1.5f)) ;
		} else if (selectStageNum > 30 - 1) {
			settingDP((int)(damagePower*1.4f)) ;
		} else if (selectStageNum > 20 - 1) {
			settingDP((int)(damagePower*1.3f)) ;
		} else if (selectStageNum > 10 - 1) {
			settingDP((int)(damagePower*1.2f)) ;
		}
	}


	//銃弾か
	public bool isBullet(){
		return (name=="Bullet" || name=="Bullet(Clone)") ;
	}

	//火炎放射攻撃命中時
	void OnParticleCollision(GameObject other){
		if(other.tag=="Player"){
			CC2chash.life -= damagePower ;
			CC2chash.chara.animation.Play("damage") ;
			if(CC2chash.life<0){
				CC2chash.life = 0 ;
			}
		}
	}

	//近接タイプの敵ダメージ量
	public void setEnemyDP(ENEMY_STATE m_enm){
		// States not listed keep the current damagePower, 5 unless set in the inspector.
		if (m_enm == ENEMY_STATE.MAN1) {
			settingDP (3);
		} else if (m_enm == ENEMY_STATE.MAN2) {
			settingDP (5);
		} else if (m_enm == ENEMY_STATE.BAT) {
			settingDP (9);
		} else if (m_enm == ENEMY_STATE.KNIFE) {
			settingDP (13);
		} else if (m_enm == ENEMY_STATE.SWORD) {
			settingDP (20);
		} else if (m_enm == ENEMY_STATE.ZIPP_A) {
			settingDP (4);
		} else if (m_enm == ENEMY_STATE.ZIPP_B) {
			settingDP (6);
		} else if (m_enm == ENEMY_STATE.ZIPP_C) {
			settingDP (11);
		} else if (m_enm == ENEMY_STATE.MT_MAN) {
			settingDP (4);
		} else if (m_enm == ENEMY_STATE.MT_MAN_STICK) {
			settingDP (8);
		} else if (m_enm == ENEMY_STATE.MT_MAN_PICK) {
			settingDP (15);
		} else if (m_enm == ENEMY_STATE.MT_MAN_AX) {
			settingDP (22);
		}
	}

	public int damagePower = 5;//ダメージ量
	ConChara2 CC2chash ;	//主人公オブジェクト管理スクリプト
	Transform thisTrs ;		//自分のトランスフォーム格納
	Vector3 syatei ;		//生成地点格納
	byte bulletSpeed = 5 ;		//弾丸スピード
	public BULLET_TYPE bulletType ;//敵の弾丸の種類
}
