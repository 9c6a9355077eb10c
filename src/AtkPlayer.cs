/*
 * Applies player attack hits to enemies. Start caches the player, character and camera components
 * and hands this object's collider to ConChara2 as the hand or foot box, which ConChara2 switches
 * on only during attack windows. Each enemy touch subtracts ConChara2's current atkDamage. At zero
 * life the enemy is swapped for a flung ragdoll, one reserve enemy may spawn, and
 * CameraRelativeControl's enemyCount drops, which ends both control loops when it reaches zero.
 */
using UnityEngine;

[System.Serializable]
public class AtkPlayer : MonoBehaviour
{
	// プレイヤー
	private Transform playerTrs;

	// ConChara2スクリプト
	private ConChara2 tmpCC2 = null;

	// キャラ
	private GameObject chara;

	//CRCスクリプト
	private CameraRelativeControl CRCchash;

	//敵の数
	public int nowEnemys;

	//効果音
	public AudioClip se_damage;
	public AudioClip se_down;

	// Use this for initialization
	public virtual void Start()
	{

		//ConChara2取得
		tmpCC2 = (ConChara2)GameObject.FindGameObjectWithTag( "MainCamera" ).GetComponent( typeof( ConChara2 ) );

		//playerTransform取得
		playerTrs = GameObject.FindGameObjectWithTag( "Player" ).transform;
		chara = GameObject.FindGameObjectWithTag( "Chara" );

		CRCchash = (CameraRelativeControl)playerTrs.GetComponent( typeof( CameraRelativeControl ) );
		// This count is taken once at start, and the reserve check below compares against it.
		nowEnemys = GameObject.FindGameObjectsWithTag( "Enemy" ).Length;

		//どっちの攻撃判定か
		if( this.name == "atkAria_handR" )
		{
			// Only the exact names atkAria_handR and atkAria_footR register a box.
			tmpCC2.handRatk = this.collider as BoxCollider;
		}
		else if( this.name == "atkAria_footR" )
		{
			tmpCC2.footRatk = this.collider as BoxCollider;
		}
	}

	// Update is called once per frame
	public virtual void Update()
	{

	}

	//当たり判定　エネミータグだったら反応
	public virtual void OnTriggerEnter( Collider col )
	{
		if( col.tag == "Enemy" )
		{
			ConEnemy conEnemy = (ConEnemy)col.GetComponent( typeof( ConEnemy ) );

			col.animation.Play( "damage" );
			// atkDamage holds the value set by ConChara2's latest conAtkCol call, e.g. 4 for the
			// first combo hit.
			conEnemy.life = conEnemy.life - tmpCC2.atkDamage;

			//ライフが0になったら
			if( conEnemy.life <= 0 )
			{
				// The ragdoll copies the enemy's position, faces the player and borrows its mesh
				// and material.
				GameObject tmpObj = (GameObject)Instantiate( (GameObject)Resources.Load( "man1_rag", typeof( GameObject ) ) );
				tmpObj.transform.position = col.transform.position;
				tmpObj.transform.LookAt( playerTrs );

				SkinnedMeshRenderer tmpSkin = (SkinnedMeshRenderer)tmpObj.GetComponentInChildren( typeof( SkinnedMeshRenderer ) );
				SkinnedMeshRenderer enemySkin = (SkinnedMeshRenderer)col.GetComponentInChildren( typeof( SkinnedMeshRenderer ) );
				tmpSkin.sharedMesh = enemySkin.sharedMesh;
				tmpSkin.material = enemySkin.material;

				Rigidbody rigidbody = (Rigidbody)tmpObj.GetComponentInChildren( typeof( Rigidbody ) );

				//スキルの種類によって飛距離変化
				if( chara.animation.IsPlaying( "skill1" ) )
				{
					// Force is in world axes: skill2 throws farthest, skill1 next, and plain
					// attacks least. Integer Random.Range excludes its upper bound.
					rigidbody.AddForce( new Vector3( Random.Range( 1000, 5000 ), Random.Range( 1000, 5000 ), -Random.Range( 1000, 5000 ) ) );
				}
				else if( chara.animation.IsPlaying( "skill2" ) )
				{
					rigidbody.AddForce( new Vector3( Random.Range( 5000, 10000 ), Random.Range( 5000, 10000 ), -Random.Range( 5000, 10000 ) ) );
				}
				else
				{
					rigidbody.AddForce( new Vector3( Random.Range( 500, 2000 ), Random.Range( 500, 2000 ), -Random.Range( 500, 2000 ) ) );
				}

				//効果音
				this.audio.PlayOneShot( se_down );

				GameObject.Destroy( col.gameObject );
				// The enemy goes at once, and the ragdoll is removed after 3 seconds.
				GameObject.Destroy( tmpObj, 3 );

				//控えの敵が残っていれば生成
				if( CRCchash.enemyCount - nowEnemys > 0 )
				{
					// Example: enemyCount 10 and nowEnemys 4 give 6, so one reserve spawns before
					// enemyCount falls to 9.
					enemyBurn();
				}
				CRCchash.enemyCount -= 1;

				//敵が全滅したらループ終了
				if( CRCchash.enemyCount == 0 )
				{
					CRCchash.loopFlg = false;
					tmpCC2.loopFlg = false;
				}

			}
			else
			{
				this.audio.PlayOneShot( se_damage );
			}
		}

	}

	//控えの敵をランダムに一体生成
	public virtual void enemyBurn()
	{
		int totalEnemy = CRCchash.enemyArray[ 0 ] + CRCchash.enemyArray[ 1 ] + CRCchash.enemyArray[ 2 ] + CRCchash.enemyArray[ 3 ] + CRCchash.enemyArray[ 4 ] + CRCchash.enemyArray[ 5 ] + CRCchash.enemyArray[ 6 ];

		int i = 0;
		// With totalEnemy 0 nothing spawns. Otherwise random indices with no reserves left are
		// retried, and the i == 1 check returns after the first spawn.
		while( i < totalEnemy )
		{
			int ran = Random.Range( 0, System.Enum.GetValues( typeof( ENEMY_STATE ) ).Length );
			if( CRCchash.enemyArray[ ran ] > 0 )
			{
				if( ran == 0 )
				{
					myInstantiate( "Enemy/man1" );
				}
				else if( ran == 1 )
				{
					myInstantiate( "Enemy/man2" );
				}
				else if( ran == 2 )
				{
					myInstantiate( "Enemy/man_bat" );
				}
				else if( ran == 3 )
				{
					myInstantiate( "Enemy/man2_knife" );
				}
				else if( ran == 4 )
				{
					myInstantiate( "Enemy/man2_sword" );
				}
				else if( ran == 5 )
				{
					myInstantiate( "Enemy/man_gun" );
				}
				else if( ran == 6 )
				{
					myInstantiate( "Enemy/man_fireGun" );
				}

				CRCchash.enemyArray[ ran ] -= 1;
				i ++;
			}
			if( i == 1 )
			{
				return;
			}
		}
	}

	public virtual void myInstantiate( string m_src )
	{
		Instantiate( (GameObject)Resources.Load( m_src, typeof( GameObject ) ) );
	}
}
