/*
 * Drives a touch-controlled player character. Start gathers scene references, sets animation modes
 * and applies saved upgrade levels, then runs a coroutine loop every 0.03 seconds. Each pass
 * refreshes the life and enemy text, re-homes the on-screen controls when no finger is down, and
 * updates the charge particle. Update raycasts every touch against on-screen controls to steer,
 * jump and attack, and releases them when the touch ends. Holding attack builds charge that
 * chageAtk turns into a skill on release. When the loop stops, the character plays either a down
 * or a pose animation and the camera pivot spins forever.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ConChara2 : MonoBehaviour {

	/// <summary>
	/// While false, each touch in Update re-aims the ray at its own screen position; it is cleared
	/// when no finger is down and whenever a stick control is dragged.
	/// </summary>
	public bool oneTopFlg;

	public Ray ray;
	public RaycastHit hit;
	public Vector3 touchPos;

	public GameObject GUI_CharaCon;
	public Vector3 GUI_CharaConPos;

	public GameObject GUI_CameraCon;
	public Vector3 GUI_CameraConPos;

	public bool btJump;
	public bool btWireL;
	public bool btWireR;

	private CameraRelativeControl CRCchash;
	private float speedBck;

	public GameObject chara;
	public bool btAttack;
	public Transform cameraPivot;
	private float tapTime;
	private bool dobleTapFlg;
	private bool oneTapFlg;

	private float attackLag = 0.01f;
	private bool attackLagFlg;

	public bool loopFlg      = true;
	public int life = 50;

	private TextMesh tmLife;

	private GameObject bgm;

	private bool dashFlg;
	private bool dashSwFlg;
	private float dashJudgeTime;

	private Transform cameraOffsetPos;
	private CharacterController character;

	public BoxCollider handRatk;
	public BoxCollider handLatk;
	public BoxCollider footRatk;
	public BoxCollider footLatk;

	/// <summary>
	/// Attack cooldown in seconds, counted down in Update and reset by conAtkCol; attacks and
	/// skills fire only at or below zero, so nothing fires during the first second.
	/// </summary>
	private float atkInterval = 1;
	public int atkDamage = 5;
	/// <summary>
	/// Damage multiplier applied in conAtkCol, raised by the saved power level in fixStatus.
	/// </summary>
	private float addAtkDamge = 1;
	/// <summary>
	/// Seconds the attack button has been held, read by chageAtk and chageChenge.
	/// </summary>
	private float chage;
	public ParticleSystem particleChage;
	public ParticleSystem particleSkill;
	public Transform outPoint;
	/// <summary>
	/// Charge thresholds in seconds: past the first, release gives skill1, and past the second,
	/// skill2; fixStatus lowers both with the skill level.
	/// </summary>
	public float[] chageMax = {3.0f ,6.0f};
	public int skillLv;

	public AudioClip se_playerDamage;

	public IEnumerator Start () {

		init();
		animationSetting();
		fixStatus();

		while( loopFlg ) {

			// ガードとイニシャライズ
			tmLife.text = "Life:" + life + " Enemy:" + CRCchash.enemyCount;
			// With no finger down, both stick graphics snap back to the home positions recorded in
			// init.
			if( Input.touchCount == 0 ) {
				oneTopFlg = false;
				GUI_CharaCon.transform.position = GUI_CharaConPos;
				GUI_CameraCon.transform.position = GUI_CameraConPos;
				btJump = false;
			}
			chageChenge();

			yield return new WaitForSeconds(0.03f);
			// Checked after the wait, so loopFlg can also be cleared from elsewhere to end the
			// loop with life above zero.
			if( life <= 0 )loopFlg = false;
		}

		GUI_CharaCon.transform.position = GUI_CharaConPos;
		tmLife.text = "Life:" + life + " Enemy:" + CRCchash.enemyCount;
		// Turns off the player's collider so it takes no further hits once the loop ends.
		GameObject.FindGameObjectWithTag("Player").collider.enabled = false;

		yield return new WaitForSeconds(0.3f);
		if( life <= 0 ) {
			chara.animation.CrossFade("down");
			yield return new WaitForSeconds(2);
			CRCchash.checkGameOver();
		} else {
			yield return new WaitForSeconds(2);
			chara.animation.CrossFade("pose");
		}

		while( true ) {
			cameraPivot.Rotate(0, 50 * Time.deltaTime, 0);
			yield return null;
		}
	}
	
	// Update is called once per frame
	public void Update () {

		// The Android back key returns to the "select" scene only while no finger touches the
		// screen.
		if( Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape) && Input.touchCount == 0 ) Application.LoadLevel("select");

		if( life > 0 && loopFlg) {
			if ( character.isGrounded == false ) {
				if ( isAtk() == false && !chara.animation.IsPlaying("jumpAtk") ) chara.animation.CrossFade("jump",0.2f);
			} else {
				if( isAtk() == false ) chara.animation.CrossFade("idol");
			}

			if( atkInterval > 0 ) atkInterval -= Time.deltaTime;
			
			
			// With no touch, the ray is aimed at touchPos, which init places far off-screen, and
			// attack and jump state is cleared.
			if( Input.touchCount == 0 ) {
				ray = Camera.main.ScreenPointToRay (touchPos);
				btAttack = false;
				CRCchash.canJump = false;
				CRCchash.jumpTime = 0;
			}

			// Runs before the touch loop, so a release is processed on the frame after the
			// GUI_Attack touch ends and clears btAttack.
			chageAtk();
			// マルチタッチ対応
			int touchCount = Input.touchCount;			
			for(int i = 0 ; i < touchCount ; i++){
				var touch = Input.GetTouch(i);
				if ( Input.touchCount >= 1 && !oneTopFlg )
					ray = Camera.main.ScreenPointToRay (touch.position);

				// Only objects on layer 10, the on-screen controls, can be hit, within 100 units.
				int layerMask = 1 << 10;
				if ( Physics.Raycast( ray, out hit, 100, layerMask ) ) {
					if( hit.transform.gameObject.name == "GUI_Con" ) {
						GUI_CharaCon.GetComponent<PosReset>().touch = true;
						slideOffset(GUI_CharaConPos, 2);

						if( !chara.animation.IsPlaying("jumpAtk") &&
							!chara.animation.IsPlaying("jump") &&
							isAtk() == false )
							chara.animation.Play("walk");

						// Attacking on the ground slows movement to 1; otherwise the speed saved
						// in fixStatus is restored.
						if( isAtk() && character.isGrounded ) CRCchash.speed = 1;
						else CRCchash.speed = speedBck;
					}
					if( hit.transform.gameObject.name == "GUI_CameraRot" ) {
						GUI_CameraCon.GetComponent<PosReset>().touch = true;
						slideOffset(GUI_CameraConPos, 2);
					}
					if( hit.transform.gameObject.name == "GUI_WireL" && !btWireL ) {
					}
					if( hit.transform.gameObject.name == "GUI_WireR" && !btWireR ) {
					}
					if( hit.transform.gameObject.name == "GUI_Jump" && !btJump && !oneTapFlg ) {
						if( character.isGrounded ) CRCchash.canJump = true;
						btJump = true;
					}
					if( hit.transform.gameObject.name == "GUI_Attack" && !btAttack ) {
						atkAction();
						btAttack = true;
					}

					// When a touch lifts, the state for whichever control it was over is released.
					if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						if( hit.transform.gameObject.name == "GUI_Con" ) {
							GUI_CharaCon.GetComponent<PosReset>().touch = false;
							if( !chara.animation.IsPlaying("jump") &&
								isAtk() == false )
								chara.animation.CrossFade("idol");
						} else if ( hit.transform.gameObject.name == "GUI_CameraRot" ) {
							GUI_CameraCon.GetComponent<PosReset>().touch = false;
						} else if ( hit.transform.gameObject.name == "GUI_Attack" ) {
							btAttack = false;
						} else if ( hit.transform.gameObject.name == "GUI_Jump" ) {
							btJump = false;
							oneTapFlg = false;
							CRCchash.canJump = false;
							CRCchash.jumpTime = 0;
						} else if ( hit.transform.gameObject.name == "GUI_WireL" ) {
							btWireL = false;
							dashSwFlg = false;
						} else if ( hit.transform.gameObject.name == "GUI_WireR" ) {
							btWireR = false;
						} else if ( hit.transform.gameObject.name == "GUI_Attack" ) {
							btAttack = false;
						}
					}
				}
			}
		}
	}
		
	public void init() {
		// A point far outside the screen, so rays built from it hit no control.
		touchPos     = new Vector3(9999,9999,9999);

		GUI_CharaCon     = GameObject.Find("GUI_Con");
		GUI_CharaConPos     = GUI_CharaCon.transform.position;

		GUI_CameraCon = GameObject.Find("GUI_CameraRot");
		GUI_CameraConPos    = GUI_CameraCon.transform.position;

		tmLife = GameObject.Find ("GUI_Life").GetComponent("TextMesh") as TextMesh;
		CRCchash = GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(CameraRelativeControl)) as CameraRelativeControl;
		chara     = GameObject.FindGameObjectWithTag("Chara");
		
		cameraOffsetPos = GameObject.Find("CameraOffset").transform;
		character 		= GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(CharacterController)) as CharacterController; 		
	}
	
	public void animationSetting() {
		chara.animation["atk"].wrapMode = WrapMode.Once;
		chara.animation["atk2"].wrapMode = WrapMode.Once;
		chara.animation["atk3"].wrapMode = WrapMode.Once;

		chara.animation["skill1"].wrapMode = WrapMode.Once;
		chara.animation["skill2"].wrapMode = WrapMode.Once;
		chara.animation["jumpAtk"].wrapMode = WrapMode.Once;

		chara.animation["down"].wrapMode = WrapMode.Once;
		chara.animation["down"].speed = 0.3f;
		chara.animation["skill2"].speed = 1.5f;
	}

	/// <summary>
	/// Moves the touched control to the hit point in x and y, keeping z, then clamps it within
	/// m_max of its home; for example, with home x 0 and m_max 2, a touch at x 3.5 leaves it at x
	/// 2.
	/// </summary>
	public void slideOffset(Vector3 m_offset, int m_max) {
		hit.transform.position = new Vector3( hit.point.x , hit.point.y, hit.transform.position.z );
		oneTopFlg = false;

		if( hit.transform.position.y <= m_offset.y - m_max ) hit.transform.position = new Vector3( hit.transform.position.x, m_offset.y - m_max, hit.transform.position.z);
		if( hit.transform.position.y >= m_offset.y + m_max ) hit.transform.position = new Vector3( hit.transform.position.x, m_offset.y + m_max, hit.transform.position.z);		
		if( hit.transform.position.x <= m_offset.x - m_max ) hit.transform.position = new Vector3( m_offset.x - m_max, hit.transform.position.y  ,hit.transform.position.z);
		if( hit.transform.position.x >= m_offset.x + m_max ) hit.transform.position = new Vector3( m_offset.x + m_max, hit.transform.position.y  ,hit.transform.position.z);
	}

	/// <summary>
	/// While dobleTapFlg is set, tapTime falls by 0.1 per second; once it drops to 0.02 or below,
	/// it is held there and both tap flags clear.
	/// </summary>
	public void doubleTap() {
		if( dobleTapFlg ) {
			tapTime -= 0.1f * Time.deltaTime;
		}
		
		if( tapTime <= 0.02f) {
			tapTime = 0.02f;
			dobleTapFlg = false;
			oneTapFlg = false;
		}
	}

	public void doubleTapDash() {
		if( dashFlg ) {
			dashJudgeTime -= 0.1f * Time.deltaTime;
		}
		
		if( dashJudgeTime <= 0 ) {
			dashJudgeTime = 0;
			dashFlg = false;
		}
	}

	/// <summary>
	/// The first call arms dashFlg with a 0.03 window. A second call while still armed resets the
	/// camera pivot rotation. dashSwFlg blocks further calls until the GUI_WireL touch is released.
	/// </summary>
	public void playerDash() {
		if( dashFlg && !dashSwFlg ) {
			cameraPivot.rotation = Quaternion.identity;
			dashFlg = false;
			dashSwFlg = true;
		} else if( !dashFlg && !dashSwFlg ) {
			dashFlg = true;
			dashSwFlg = true;
			dashJudgeTime = 0.03f;
		}				
	}

	/// <summary>
	/// True during any ground attack, skill or damage animation; jumpAtk is not included and is
	/// checked separately by callers.
	/// </summary>
	public bool isAtk() {
		return (chara.animation.IsPlaying("atk") || 
		chara.animation.IsPlaying("atk2") || 
		chara.animation.IsPlaying("atk3") || 
		chara.animation.IsPlaying("skill1") || 
		chara.animation.IsPlaying("skill2") || 
		chara.animation.IsPlaying("damage")) ;
	}

	/// <summary>
	/// Example with the default thresholds of 3 and 6: holding for 4 seconds and releasing plays
	/// skill1 with a 2-second cooldown and base damage 2. The charge resets on release even when
	/// the cooldown blocks the skill.
	/// </summary>
	public void chageAtk() {
		if( btAttack ) {
			chage += Time.deltaTime;
		} else {
			if( chage > chageMax[1] ) {
				if( atkInterval <= 0) {
					CRCchash.seSkill();
					particleSkill.Play();
					chara.animation.Play("skill2");
					conAtkCol(2,8);
				}
				chage = 0;
			} else if ( chage > chageMax[0] ) {
				if( atkInterval <= 0) {
					CRCchash.seSkill();
					particleSkill.Play();
					chara.animation.Play("skill1");
					conAtkCol(2,2);
				}
				chage = 0;
			} else {
				chage = 0;
			}
		}
	}

	/// <summary>
	/// On the ground, each press advances the combo from atk to atk2 to atk3 based on the animation
	/// currently playing; in the air it plays jumpAtk.
	/// </summary>
	public void atkAction() {		
		if( atkInterval <= 0 ) { 
			if( !character.isGrounded ) {
				chara.animation.Play("jumpAtk");
				conAtkCol(0.5f, 8);
			} else {
				if( chara.animation.IsPlaying("atk2") ) {
					chara.animation.CrossFade("atk3");
					conAtkCol(0.6f, 10);
				} else if (chara.animation.IsPlaying("atk") ) {
					chara.animation.CrossFade("atk2");
					conAtkCol(0.2f, 7);
				} else {
					chara.animation.CrossFade("atk");
					conAtkCol(0.2f, 4);
				}
			}
		}
	}

	/// <summary>
	/// Damage is truncated toward zero; for example, 7 × 1.09 = 7.63 gives 7.
	/// </summary>
	public void conAtkCol(float m_itv, int m_dmg) {
		atkInterval = m_itv;
		atkDamage =  (int)(m_dmg * addAtkDamge);
	}

	/// <summary>
	/// Below 0.5 seconds of charge there is no emission. Above it, emission is yellow, then green
	/// past the first threshold, and red with heavier emission past the second.
	/// </summary>
	public void chageChenge() {
		if( chage > 0.5f ) {
			particleChage.emissionRate = 20;
			if( chage > chageMax[1] ) {
				particleChage.emissionRate = 50;
				particleChage.startColor = Color.red;
			} else if ( chage > chageMax[0] ) {
				particleChage.startColor = Color.green;
			}
		} else {
			particleChage.emissionRate = 0;
			particleChage.startColor = Color.yellow;
		}
	}

	/// <summary>
	/// Must run after init, since it uses CRCchash. With life 50 and dash level 0, life becomes 45
	/// and is raised back to 50; at level 3 it becomes 60. A skill level of 25 takes the thresholds
	/// to 0.5 and 3.5, and the first is raised to 1.
	/// </summary>
	public void fixStatus() {
		CRCchash.speed += PlayerPrefs.GetInt("lvECons",0) * 0.2f;
		speedBck = CRCchash.speed;
		// The value is truncated; for example, a speed of 4.2 gives (4.2 − 3) × 7 = 8.4, stored as
		// 8.
		CRCchash.rotCorrect = (int)((CRCchash.speed - 3) * 7 );
		CRCchash.jumpTimeLimit += PlayerPrefs.GetInt("lvJump",0) * 0.01f;
		life += PlayerPrefs.GetInt("lvDash",0) * 5;
		life -= 5;
		if(life < 50) life = 50;
		addAtkDamge += PlayerPrefs.GetInt("lvEpower",0) * 0.03f;
		skillLv = PlayerPrefs.GetInt("lvRe",0);
		chageMax[0] -= skillLv * 0.1f;
		chageMax[1] -= skillLv * 0.1f;
		if( chageMax[0] < 1 ) chageMax[0] = 1;
		if( chageMax[1] < 3 ) chageMax[1] = 3;		
	}
}
