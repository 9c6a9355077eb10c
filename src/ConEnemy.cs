using UnityEngine;

//敵の種類 CameraRelativeControl.enemyArrayと同じ順
public enum ENEMY_STATE
{
	man1,
	man2,
	man_bat,
	man2_knife,
	man2_sword,
	man_gun,
	man_fireGun
}

/// <summary>
/// On each enemy's root. AtkEnemy hands it the weapon: colChash for melee, gunTrs for a gun, fire
/// for a flame. While the round goes on it walks at the player and attacks within reach.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class ConEnemy : MonoBehaviour
{
	public int life = 10;
	public float speed = 4.0f;
	public float atkInterval = 2.0f;
	
	public BoxCollider colChash;
	public Transform gunTrs;
	public ParticleSystem fire;
	
	CharacterController character;
	Transform playerTrs;
	ConChara2 CC2chash;
	float fallSpeed;
	float atkTime;
	
	void Start(){
		character = GetComponent<CharacterController>();
		playerTrs = GameObject.FindGameObjectWithTag("Player").transform;
		CC2chash = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<ConChara2>();
	}
	
	void Update(){
		
		// A swing lasts as long as the "atk" clip.
		if(colChash && !animation.IsPlaying("atk"))colChash.enabled = false;
		
		if(!CC2chash.loopFlg || life <= 0 || animation.IsPlaying("damage")){
			if(fire)fire.Stop();
			return;
		}
		
		Vector3 target = playerTrs.position;
		target.y = transform.position.y;
		transform.LookAt(target);
		bool inReach = (target - transform.position).magnitude <= reach();
		
		// Enemies drop in from above and land on the ground.
		fallSpeed = character.isGrounded ? 0 : fallSpeed + Physics.gravity.y * Time.deltaTime;
		Vector3 movement = new Vector3(0, fallSpeed, 0);
		if(!inReach){
			movement += transform.forward * speed;
			animation.CrossFade("walk");
		}
		character.Move(movement * Time.deltaTime);
		
		if(fire){
			if(inReach)fire.Play();
			else fire.Stop();
		}
		
		atkTime -= Time.deltaTime;
		if(inReach && atkTime <= 0){
			atkTime = atkInterval;
			animation.Play("atk");
			if(colChash)colChash.enabled = true;
			if(gunTrs){
				GameObject bullet = (GameObject)Instantiate((GameObject)Resources.Load("Bullet", typeof(GameObject)));
				bullet.transform.position = gunTrs.position;
			}
		}
	}
	
	//攻撃が届く距離
	float reach(){
		if(gunTrs)return 10.0f;
		if(fire)return 3.0f;
		return 1.5f;
	}
}
