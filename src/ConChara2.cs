/*
 * Turns touches on on-screen controls into player movement, jumps and attacks, and runs the
 * round's life cycle. Start initialises and applies saved stat bonuses, then ticks every 0.03
 * seconds to update the life text, the pad resets and the charge effect. This goes on until
 * loopFlg is cleared by zero life or by AtkPlayer when enemies run out. Start then plays a down or
 * pose ending and spins the camera pivot. Update raycasts touches to pick the control hit, and
 * attacks go through conAtkCol, which sets the lockout and damage AtkPlayer reads and opens the
 * hand or foot box mid-animation.
 */
using UnityEngine;
using System.Collections;

//以下，キャラに関するものだけカメラ基準の操作，それ以外は画面内左上基準

[System.Serializable]
public class ConChara2 : MonoBehaviour
{	
	public bool oneTopFlg;			//スライド移動時のタップになった瞬間時に使用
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

	//他クラスチェック
	private CameraRelativeControl CRCchash;
	public GameObject chara;

	public bool btAttack;
	public Transform cameraPivot;

	private float tapTime;
	private bool dobleTapFlg;
	private bool oneTapFlg;			//ダブルタップ防止

	private float attackLag = 0.01f;
	private bool attackLagFlg;

	public bool loopFlg = true;

	public int life = 50;
	private TextMesh tmLife;

	public int point;

	private GameObject bgm;

	//ドラッグ移動系
	private bool dashFlg;
	private bool dashSwFlg;
	private float dashJudgeTime;

	//キャラクターコントローラ
	private Transform cameraOffsetPos;
	private CharacterController character;

	//当たり判定
	public BoxCollider handRatk;
	public BoxCollider footRatk;
	/// <summary>
	/// Seconds until another attack may start. It begins at 1, so the first second allows none;
	/// Update counts it down while playing, and conAtkCol resets it.
	/// </summary>
	private float atkInterval = 1;
	public int atkDamage = 5;
	/// <summary>
	/// Damage multiplier, 1 plus the saved lvAtk. conAtkCol truncates base times multiplier, e.g. 7
	/// × 1.5 gives 10.
	/// </summary>
	private float addAtkDamge = 1;

	//溜まり攻撃
	private float chage;
	public ParticleSystem particleChage;

	//効果音
	public AudioClip se_playerDamage;

	// Use this for initialization
	public virtual IEnumerator Start()
	{
		// init must run first, because animationSetting and fixStatus use the references it finds.
		init();
		animationSetting();
		//力の修正
		fixStatus();

		while( loopFlg )
		{
			tmLife.text = "Life:" + life + " Enemy:" + CRCchash.enemyCount;

			if( Input.touchCount == 0 )
			{
				oneTopFlg = false;
				// With no finger down, both pads snap back to their rest positions.
				GUI_CharaCon.transform.position = GUI_CharaConPos;
				GUI_CameraCon.transform.position = GUI_CameraConPos;
				btJump = false;		//ボタン押されない限りジャンプしない
			}

			chageChenge();

			// Life is checked after the wait, so the loop ends within one 0.03-second tick of life
			// reaching zero.
			yield return new WaitForSeconds( 0.03f );
			if( life <= 0 )
			{
				loopFlg = false;
			}

		}

		GUI_CharaCon.transform.position = GUI_CharaConPos;
		tmLife.text = "Life:" + life + " Enemy:" + CRCchash.enemyCount;

		//倒れるときはプレイヤーとの当たり判定をしない
		GameObject.FindGameObjectWithTag( "Player" ).collider.enabled = false;

		yield return new WaitForSeconds( 0.3f );

		// Defeat and clearing all enemies both stop the loop, so life tells them apart.
		if( life <= 0 )
		{
			chara.animation.CrossFade( "down" );
			yield return new WaitForSeconds( 2 );
			// checkGameOver runs only after the 2-second down animation.
			CRCchash.checkGameOver();
		}
		else
		{
			yield return new WaitForSeconds( 2 );
			chara.animation.CrossFade( "pose" );
		}

		// This loop never exits: the pivot turns 50 × Time.deltaTime degrees about world Y every
		// 0.03 seconds.
		while( true )
		{
			cameraPivot.Rotate( 0, 50 * Time.deltaTime, 0, Space.World );
			yield return new WaitForSeconds( 0.03f );
		}
	}

	// Update is called once per frame
	public virtual void Update()
	{
		//エスケープキーで戻る Android対応だから一応ね
		if( Application.platform == RuntimePlatform.Android )
		{
			if( Input.GetKey( KeyCode.Escape ) && Input.touchCount == 0 )
			{
				Application.LoadLevel( "select" );
			}
		}

		//ライフがあり、ループしているとき
		if( life > 0 && loopFlg )
		{
			//ジャンプ
			if( !character.isGrounded )
			{
				if( !isAtk() )
				{
					chara.animation.CrossFade( "jump", 0.2f );
				}
			}
			else
			{
				if( !isAtk() )
				{
					chara.animation.CrossFade( "idol" );
				}
			}

			//攻撃インターバル
			if( !( atkInterval <= 0 ) )
			{
				atkInterval -= Time.deltaTime;
			}

			//指話したら．．．
			if( Input.touchCount == 0 )
			{
				ray = Camera.main.ScreenPointToRay( touchPos );
				// Clearing btAttack releases a held charge, because chageAtk, called next, then
				// fires skill1 or skill2 if enough charge built up.
				btAttack = false;
				CRCchash.canJump = false;
				CRCchash.jumpTime = 0;
			}

			//溜め攻撃
			chageAtk();

			//全てのタッチの情報を見る
			for( int i = 0 ; i < Input.touchCount ; i ++ )
			{
				Touch touch = Input.GetTouch( i );

				if( Input.touchCount >= 1 && !oneTopFlg )
				{
					ray = Camera.main.ScreenPointToRay( touch.position );
				}

				// Only colliders on layer 10 within 100 units count as controls.
				int layerMask = 1 << 10;
				if( Physics.Raycast( ray, out hit, 100, layerMask ) )
				{
					//コントローラ位置取得
					if( hit.transform.gameObject.name == "GUI_Con" )
					{
						GUI_CharaCon.GetComponent<PosReset>().touch = true;
						// Drags the pad under the finger, clamped to 2 units around its rest
						// position.
						slideOffset( GUI_CharaConPos, 2 );

						//走る
						if( !chara.animation.IsPlaying( "jump" ) && !isAtk() )
						{
							chara.animation.CrossFade( "walk" );
						}
					}

					//カメラ位置取得
					else if( hit.transform.gameObject.name == "GUI_CameraRot" )
					{
						GUI_CameraCon.GetComponent<PosReset>().touch = true;
						slideOffset( GUI_CameraConPos, 2 );
					}

					//ワイヤー
					else if( hit.transform.gameObject.name == "GUI_WireL" && !btWireL )
					{
					}
					else if( hit.transform.gameObject.name == "GUI_WireR" && !btWireR )
					{
					}

					//ジャンプ
					else if( hit.transform.gameObject.name == "GUI_Jump" && !btJump && !oneTapFlg )
					{
						if( character.isGrounded == true )
						{
							CRCchash.canJump = true;
						}
						// btJump blocks retriggering while the finger stays down, and canJump is
						// raised only when grounded.
						btJump = true;
					}

					//攻撃
					else if( hit.transform.gameObject.name == "GUI_Attack" && !btAttack )
					{
						atkAction();
						btAttack = true;
					}
					//タッチ終了 戻す
					if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
					{
						//コントローラリセット
						if( hit.transform.gameObject.name == "GUI_Con" )
						{
							// Release is matched by the control under the finger as it lifts.
							// Lifting off the pad also returns to idle unless a jump or attack is
							// playing.
							GUI_CharaCon.GetComponent<PosReset>().touch = false;

							//棒立ち
							if( !chara.animation.IsPlaying( "jump" ) && !isAtk() )
							{
								chara.animation.CrossFade( "idol" );
							}
						}

						//カメラリセット
						else if( hit.transform.gameObject.name == "GUI_CameraRot" )
						{
							GUI_CameraCon.GetComponent<PosReset>().touch = false;
						}

						//ジャンプ
						else if( hit.transform.gameObject.name == "GUI_Jump" )
						{
							btJump = false;
							oneTapFlg = false;
							CRCchash.canJump = false;
							CRCchash.jumpTime = 0;
						}

						//ワイヤー
						else if( hit.transform.gameObject.name == "GUI_WireL" )
						{
							btWireL = false;
							dashSwFlg = false;
						}
						else if( hit.transform.gameObject.name == "GUI_WireR" )
						{
							btWireR = false;
						}

						//攻撃
						else if( hit.transform.gameObject.name == "GUI_Attack" )
						{
							btAttack = false;
						}
					}
				}
			}
		}

	}

	//初期化
	public virtual void init()
	{
		touchPos = new Vector3( 9999, 9999, 9999 );

		GUI_CharaCon = GameObject.Find( "GUI_Con" );
		// Rest positions of both pads, used as the clamp centres and the snap-back targets.
		GUI_CharaConPos = GUI_CharaCon.transform.position;

		GUI_CameraCon = GameObject.Find( "GUI_CameraRot" );
		GUI_CameraConPos = GUI_CameraCon.transform.position;

		tmLife = GameObject.Find( "GUI_Life" ).GetComponent( "TextMesh" ) as TextMesh;

		CRCchash = GameObject.FindGameObjectWithTag( "Player" ).GetComponent( typeof( CameraRelativeControl ) ) as CameraRelativeControl;
		chara = GameObject.FindGameObjectWithTag( "Chara" );

		cameraOffsetPos = GameObject.Find( "CameraOffset" ).transform;
		character = GameObject.FindGameObjectWithTag( "Player" ).GetComponent( typeof( CharacterController ) ) as CharacterController;
	}

	//アニメーションの再生設定
	public virtual void animationSetting()
	{
		//アニメ設定
		chara.animation[ "atk" ].wrapMode = WrapMode.Once;
		// WrapMode.Once makes these clips stop at their end, so isAtk turns false and movement
		// animations resume.
		chara.animation[ "atk2" ].wrapMode = WrapMode.Once;
		chara.animation[ "atk3" ].wrapMode = WrapMode.Once;
		chara.animation[ "skill1" ].wrapMode = WrapMode.Once;
		chara.animation[ "skill2" ].wrapMode = WrapMode.Once;
		chara.animation[ "jumpAtk" ].wrapMode = WrapMode.Once;
		chara.animation[ "down" ].wrapMode = WrapMode.Once;
		chara.animation[ "pose" ].wrapMode = WrapMode.Once;
	}

	//移動制限
	public virtual void slideOffset( Vector3 m_offset, int m_max )
	{
		// Puts the hit object at the ray hit's x and y, keeping its z, then clamps each axis to
		// m_offset ± m_max. Example: with rest x 5 and max 2, a hit at x 8.3 ends at x 7.
		hit.transform.position = new Vector3( hit.point.x, hit.point.y, hit.transform.position.z );
		oneTopFlg = false;

		//上
		if( !( hit.transform.position.y > m_offset.y - m_max ) )
		{
			Vector3 pos = hit.transform.position;
			pos.y = m_offset.y - m_max;
			hit.transform.position = pos;
		}

		//下
		if( !( hit.transform.position.y < m_offset.y + m_max ) )
		{
			Vector3 pos = hit.transform.position;
			pos.y = m_offset.y + m_max;
			hit.transform.position = pos;
		}

		//左
		if( !( hit.transform.position.x > m_offset.x - m_max ) )
		{
			Vector3 pos = hit.transform.position;
			pos.x = m_offset.x - m_max;
			hit.transform.position = pos;
		}

		//右
		if( !( hit.transform.position.x < m_offset.x + m_max ) )
		{
			Vector3 pos = hit.transform.position;
			pos.x = m_offset.x + m_max;
			hit.transform.position = pos;
		}
	}

	//ダブルタップ
	public virtual void doubleTap()
	{
		// While dobleTapFlg is set, tapTime falls 0.1 per second. At or below 0.02 it is pinned
		// there and both tap flags clear.
		if( dobleTapFlg ) tapTime -= 0.1f * Time.deltaTime;
		if( tapTime <= 0.02f )
		{
			tapTime = 0.02f;
			dobleTapFlg = false;
			oneTapFlg = false;
		}
	}

	//ドラッグ移動したら回転速度止める処理
	public virtual void doubleTapDash()
	{
		// Starting from the 0.03 set in playerDash and falling 0.1 per second, dashFlg clears
		// after 0.3 seconds.
		if( dashFlg ) dashJudgeTime -= 0.1f * Time.deltaTime;
		if( dashJudgeTime <= 0 )
		{
			dashJudgeTime = 0;
			dashFlg = false;
		}
	}

	//ドラッグ移動
	public virtual void playerDash()
	{
		//二回タップされたらドラッグモード
		if( dashFlg && !dashSwFlg )
		{
			// A first call with both flags false arms dashFlg for the window. A later call resets
			// the pivot only while dashFlg is still set and dashSwFlg has been cleared, which the
			// GUI_WireL release does.
			cameraPivot.rotation = Quaternion.identity;
			dashFlg = false;
			dashSwFlg = true;
		}
		//一回タップされたとき待機
		else if( !dashFlg && !dashSwFlg )
		{
			dashFlg = true;
			dashSwFlg = true;
			dashJudgeTime = 0.03f;
		}
	}

	//攻撃中判定
	public virtual bool isAtk()
	{
		// True while any of the six attack clips plays. Movement crossfades check it so they don't
		// cut attacks short.
		return ( chara.animation.IsPlaying( "atk" ) || chara.animation.IsPlaying( "atk2" ) || chara.animation.IsPlaying( "atk3" ) || chara.animation.IsPlaying( "skill1" ) || chara.animation.IsPlaying( "skill2" ) || chara.animation.IsPlaying( "jumpAtk" ) );
	}

	//溜め攻撃
	public virtual void chageAtk()
	{
		if( btAttack )
		{
			chage += Time.deltaTime;
		}
		else
		{
			// On release, charge over 4 seconds fires skill2 and over 2 fires skill1; e.g. a
			// 3-second hold gives skill1 with base damage 20. Charge resets even when atkInterval
			// blocks the skill.
			if( chage > 4 )     //回転攻撃(大)
			{
				if( !( atkInterval > 0 ) )
				{
					chara.animation.Play( "skill2" );
					StartCoroutine_Auto( conAtkCol( "skill2", 3, 3, handRatk, 1, 50 ) );
				}
				chage = 0;
			}
			else if( chage > 2 )     //回転攻撃
			{
				if( !( atkInterval > 0 ) )
				{
					chara.animation.Play( "skill1" );
					StartCoroutine_Auto( conAtkCol( "skill1", 3, 3, handRatk, 1, 20 ) );
				}
				chage = 0;
			}
			else
			{
				chage = 0;
			}
		}
	}

	//攻撃アクション
	public virtual void atkAction()
	{
		// Airborne presses use jumpAtk with the foot box. Grounded presses chain atk, atk2 and
		// atk3 when pressed while the previous clip still plays, or else restart at atk, with base
		// damage 4, 7 and 10.
		if( !( atkInterval > 0 ) )
		{
			if( !character.isGrounded )
			{
				chara.animation.Play( "jumpAtk" );
				StartCoroutine_Auto( conAtkCol( "jumpAtk", 2, 3, footRatk, 0.5f, 8 ) );
			}
			else if( chara.animation.IsPlaying( "atk2" ) )
			{
				chara.animation.CrossFade( "atk3" );
				StartCoroutine_Auto( conAtkCol( "atk3", 2, 3, handRatk, 0.5f, 10 ) );
			}
			else if( chara.animation.IsPlaying( "atk" ) )
			{
				chara.animation.CrossFade( "atk2" );
				StartCoroutine_Auto( conAtkCol( "atk2", 2, 3, handRatk, 0.3f, 7 ) );
			}
			else
			{
				chara.animation.CrossFade( "atk" );
				StartCoroutine_Auto( conAtkCol( "atk", 2, 3, handRatk, 0.3f, 4 ) );
			}
		}
	}

	//攻撃毎のモート合わせ当たり判定
	public virtual IEnumerator conAtkCol( string m_anm, int m_tim1, int m_tim2, BoxCollider m_col, float m_itv, int m_dmg )
	{
		// Interval and damage apply at once. The box opens after length/m_tim1 and closes
		// length/m_tim2 later, so a 1.2-second atk clip opens at 0.6 s and closes at 1.0 s.
		atkInterval = m_itv;
		atkDamage = ( int )( m_dmg * addAtkDamge );
		yield return new WaitForSeconds( chara.animation[ m_anm ].length / m_tim1 );

		m_col.enabled = true;
		yield return new WaitForSeconds( chara.animation[ m_anm ].length / m_tim2 );
		m_col.enabled = false;
	}

	//溜め攻撃のエフェクト変更
	public virtual void chageChenge()
	{
		// Particles appear past 0.5 seconds of charge: yellow until 2 seconds, green past 2 and
		// red past 4, matching chageAtk's thresholds.
		if( chage > 0.5f )
		{
			particleChage.emissionRate = 8;
			if( chage > 4 )
			{
				particleChage.startColor = Color.red;
			}
			else if( chage > 2 )
			{
				particleChage.startColor = Color.green;
			}
		}
		else
		{
			particleChage.emissionRate = 0;
			particleChage.startColor = Color.yellow;
		}
	}

	public virtual void fixStatus()
	{
		// Adds the saved level bonuses once, from Start. Missing keys default to 0 and leave stats
		// unchanged.
		CRCchash.speed += PlayerPrefs.GetFloat( "lvSpeed", 0 );
		CRCchash.jumpTimeLimit += PlayerPrefs.GetFloat( "lvJump", 0 );
		life += PlayerPrefs.GetInt( "lvLife", 0 );
		addAtkDamge += PlayerPrefs.GetFloat( "lvAtk", 0 );
	}
}
