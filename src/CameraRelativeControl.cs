using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CharacterController))]
public class CameraRelativeControl : MonoBehaviour
{
	
	/// <summary>
	/// Pivot that FixedUpdate yaws and pitches from stick input. init reparents the EnvRoot-tagged
	/// object under it, so turning the pivot also turns that environment.
	/// </summary>
	public Transform cameraPivot;
	
	//adjust this to match your camera
	public Transform cameraTransform; //this transform will be aligned with the camera's ground plane
	
	public float speed = 3.0f; //forward speed
	public float jumpSpeed = 30.0f;
	public float inAirMultiplier = 0.6f; //adjust this if you want to be able to move while in air
	/// <summary>
	/// x scales yaw (turning around the world up axis) and y scales pitch. Both are applied to the
	/// control offsets in FixedUpdate.
	/// </summary>
	public Vector2 rotationSpeed = new Vector2(50, 25); //adjust this for maximum angular velocities (in degrees per second)
	
	Transform thisTransform; //this is the character transform
	
	public CharacterController character;
	Vector3 velocity;
	public bool canJump = false;
	
	/// <summary>
	/// stageBurn runs in Awake, so the stage scenery, enemies and item exist before Start runs init
	/// and looks up scene objects.
	/// </summary>
	void Awake(){
		stageBurn();
	}
	
	
	public GameObject GUI_CharaCon;
	/// <summary>
	/// Rest position of the movement control, captured in Start. Its current position minus this
	/// value is the stick input each physics step.
	/// </summary>
	public Vector3 GUI_CharaConPos;
	public Transform GUI_CharaConTrs;
	
	public GameObject GUI_CameraRot;
	public Vector3 GUI_CameraRotPos;
	public Transform GUI_CameraRotTrs;
	
	public int gravitySpeed = 5;
	public float jumpTime = 0.0f;
	public float jumpTimeLimit = 0.3f;
	
	GameObject bt_other;
	GameObject bt_next;
	GameObject bt_retry;
	GameObject bt_return;
	
	GameObject goal;
	
	Camera GUIcamera;
	/// <summary>
	/// True while a touch is held after its first frame, so touchSetting aims the ray at the finger
	/// only once per touch.
	/// </summary>
	bool oneTopFlg;
	
	Ray ray;
	RaycastHit hit;
	
	Vector3 touchPos;
	
	Transform particlesTrs;
	
	/// <summary>
	/// countDown sets this true at the start. Start's play loop keeps polling input for as long as
	/// it stays true.
	/// </summary>
	public bool loopFlg;
	bool gameoverFlg;
	/// <summary>
	/// Set once a result button is handled. It stops the play loop from casting more rays and ends
	/// the result loop in Start.
	/// </summary>
	bool guiTouched;
	
	
	
	public AudioClip se_item;
	public AudioClip se_select;
	public AudioClip se_goal;
	public AudioClip se_start;
	public AudioClip se_ready;
	
	GameObject chara;
	
	/// <summary>
	/// Enemy counts per type, indexed 0 to 6 in setEnemy's parameter order. enemyBurn decrements
	/// them as it spawns.
	/// </summary>
	public int[] enemyArray = new int[7];
	public int enemyCount;
	
	public void init(){
		
		// Ray origin used whenever no touch has just begun. rayHit then casts from this fixed
		// point instead of the finger.
		touchPos = new Vector3(999, 999, 999);
		GUIcamera = GameObject.Find("GUICamera").camera;
		bt_other = GameObject.Find("Bt_other");
		bt_retry = GameObject.Find("Bt_retry");
		bt_next = GameObject.Find("Bt_next");
		bt_return = GameObject.Find("Bt_select");
		goal = GameObject.Find("goal");
		goal.SetActive(false);
		btVisible(false, false, false, false);
		
		particlesTrs = GameObject.Find("particle_clear").transform;
		particlesTrs.gameObject.SetActive(false);
		
		chara = GameObject.FindGameObjectWithTag("Chara");
		GameObject envRoot = GameObject.FindGameObjectWithTag("EnvRoot");
		envRoot.transform.parent = cameraPivot;
	}
	
	
	/// <summary>
	/// Runs in phases: setup, waiting for countDown, polling touches during play, then the clear
	/// sequence after loopFlg goes false, and finally polling the result buttons.
	/// </summary>
	IEnumerator Start () {
		
		thisTransform = GetComponent(typeof(Transform)) as Transform;
		character = GetComponent (typeof(CharacterController)) as CharacterController;
				
		GameObject spawn = GameObject.Find("PlayerSpawn");
		if(spawn) thisTransform.position = spawn.transform.position;
		
		GUI_CharaCon = GameObject.Find("GUI_Con");
		GUI_CharaConTrs = GUI_CharaCon.transform;
		GUI_CharaConPos = GUI_CharaCon.transform.position;
		
		GUI_CameraRot = GameObject.Find("GUI_CameraRot");
		GUI_CameraRotTrs = GUI_CameraRot.transform;
		GUI_CameraRotPos = GUI_CameraRot.transform.position;
		
		init();
		
		NendAdIcon.Instance.Hide();
		
		StartCoroutine(countDown());
		
		while(!loopFlg)yield return new WaitForSeconds(0.1f);
		while(loopFlg){
			
			touchSetting();
			// guiTouched blocks further button rays once one has been handled, so the same button
			// cannot fire its scene change twice.
			if(oneTopFlg && !guiTouched)StartCoroutine(rayHit());
			
			yield return new WaitForSeconds(0.03f);
		}
		
		NendAdIcon.Instance.Show();
		
		yield return new WaitForSeconds(2);
		clearEffect ();
	
		yield return new WaitForSeconds(2);
		// Shows the result buttons, records the cleared stage and may show a popup.
		nextStageSetting();
		
		while(!guiTouched){
			
			
			touchSetting();
			if(oneTopFlg)StartCoroutine(rayHit());
			
			yield return new WaitForSeconds(0.03f);
		}
		
	}
	
	public void FaceMovementDirection()
	{
		Vector3 flatVelocity = character.velocity;
		flatVelocity.y = 0;
		
		// The 0.1 threshold keeps the character from snapping to a jittery heading while almost
		// still.
		if( flatVelocity.magnitude > 0.1f)
			thisTransform.forward = flatVelocity.normalized;
	}
	
	public void OnEndGame () {
		enabled = false;
	}
	
	
	public void FixedUpdate () {
		
		
		float tmpf_x = GUI_CharaConTrs.position.x - GUI_CharaConPos.x;
		float tmpf_y = GUI_CharaConTrs.position.y - GUI_CharaConPos.y;
		
		// The stick offset becomes a world direction and is then scaled by its larger axis.
		// Example: offset (0.3, -0.4) gives speed 3 × 0.4 = 1.2 units per second before gravity.
		Vector3 movement = cameraTransform.TransformDirection(new Vector3(tmpf_x, 0, tmpf_y));
		
		movement.y = 0; movement.Normalize();
		
		Vector2 axis = new Vector2(Mathf.Abs(tmpf_x), Mathf.Abs(tmpf_y));
		movement *= speed * (axis.x <= axis.y ? axis.y : axis.x);
		
		if(character.isGrounded){
			
			// The jump impulse replaces any vertical velocity. With gravity -9.81, jumpSpeed 30
			// and a 0.02 s step, velocity.y = 9.81 × 30 × 3 × 0.02 ≈ 17.7.
			if(canJump){
				velocity.y = 0;
				velocity.y -= Physics.gravity.y * jumpSpeed * 3 * Time.deltaTime;
			}
			
		}else{
			
			// While airborne, extra lift is added each step until jumpTime reaches jumpTimeLimit
			// (0.3 s), and then canJump turns off. jumpTime is not reset in this class.
			if(canJump && jumpTime < jumpTimeLimit){
				
				velocity.y -= Physics.gravity.y * 3 * Time.deltaTime;
				jumpTime += 1 * Time.deltaTime;
				if(jumpTime >= jumpTimeLimit)canJump = false;
			}
			
			// Airborne gravity is multiplied by gravitySpeed (5), so falls speed up quickly once
			// the lift ends.
			velocity.y += Physics.gravity.y * gravitySpeed * Time.deltaTime;
			
			movement.x = movement.x * inAirMultiplier;
			movement.z = movement.z * inAirMultiplier;
		}
		
		movement += velocity;
		// A constant Physics.gravity is added every step, even when grounded, which presses the
		// controller down so isGrounded keeps reporting contact.
		movement += Physics.gravity;
		// CharacterController.Move takes a displacement, so the velocity sum is converted to
		// distance for this physics step.
		movement *= Time.deltaTime;
		
		if(isSkill()){
			movement.x = 0;
			movement.z = 0;
		}
		
		character.Move(movement);
		
		// Vertical velocity built up in the air is cleared on landing, so no leftover fall speed
		// carries into the next jump.
		if (character.isGrounded) velocity = Vector3.zero;
		
		FaceMovementDirection();
		
		Vector3 rotAxis = GUI_CameraRotTrs.position - GUI_CameraRotPos;
		// Unless a skill animation is playing, the movement stick's x offset replaces the camera
		// control's x. In that case steering the character also turns the camera.
		if(!isSkill())rotAxis.x = GUI_CharaConTrs.position.x - GUI_CharaConPos.x;
		
		rotAxis.x = rotAxis.x * rotationSpeed.x;
		rotAxis.y = rotAxis.y * rotationSpeed.y;
		
		rotAxis *= Time.deltaTime;
		
		// Yaw is applied around the world up axis and pitch around the pivot's local x axis, which
		// keeps the horizon from rolling.
		cameraPivot.Rotate(0, rotAxis.x, 0, Space.World);
		cameraPivot.Rotate(rotAxis.y, 0, 0);
	}
	
	/// <summary>
	/// Parameter order is other, select (held in bt_return), next, retry.
	/// </summary>
	public void btVisible(bool m_oth, bool m_ret, bool m_nex, bool m_try){
		
		bt_other.SetActive(m_oth);
		bt_return.SetActive(m_ret);
		bt_next.SetActive(m_nex);
		bt_retry.SetActive(m_try);
	}
	
	
	public IEnumerator countDown(){
		
		loopFlg = true;
		
		yield return new WaitForSeconds(1.5f);
		
		GameObject[] ready = GameObject.FindGameObjectsWithTag("ready");
		foreach(GameObject g in ready){
			g.SetActive(false);
		}
	}
	
	
	
	public void touchSetting(){
		
		// With no touches the flag clears, so the next touch counts as new.
		if(Input.touchCount == 0){
			oneTopFlg = false;
			
			ray = GUIcamera.ScreenPointToRay( touchPos );	
		}
		// Only the first frame of a touch casts from the input position, which Unity also updates
		// from the first touch. Every other frame falls back to touchPos.
		if(Input.touchCount >= 1 && !oneTopFlg){
			
			ray = GUIcamera.ScreenPointToRay( Input.mousePosition );	
			oneTopFlg = true;
			
		}else{
			
			ray = GUIcamera.ScreenPointToRay( touchPos );	
		}
			
	}
	
	
	public IEnumerator rayHit(){
		
		// Only colliders on layer 10 are hit, up to 50 units from the GUI camera.
		int layerMask = 1 << 10;
		
		if(Physics.Raycast( ray , out hit , 50 , layerMask )){
			
			if(hit.transform.gameObject.name == "Bt_next"){
				
				guiTouched = true;
				
				// Advances the saved stage number. Start reads it again through stageBurn when
				// "game" reloads.
				PlayerPrefs.SetInt("selectStage" , PlayerPrefs.GetInt("selectStage", 1) + 1 );
				PlayerPrefs.Save();
				
				audio.PlayOneShot(se_select);
				
				yield return new WaitForSeconds(0.5f);
				Application.LoadLevel("game");
				
			}else if(hit.transform.gameObject.name == "Bt_retry"){
				
				guiTouched = true;
				audio.PlayOneShot(se_select);
				
				yield return new WaitForSeconds(0.5f);
				Application.LoadLevel("game");

				
			}else if(hit.transform.gameObject.name == "Bt_select"){
				
				audio.PlayOneShot(se_select);
				
				guiTouched = true;
				
				NendAdIcon.Instance.Hide();
				
				yield return new WaitForSeconds(0.5f);
				Application.LoadLevel("select");
				
			}else if(hit.transform.gameObject.name == "Bt_other"){
				
				gamefeatShow();
				
			}else if(hit.transform.gameObject.name == "Bt_return"){
				
				// This branch loads the scene at once, with no delay and without setting
				// guiTouched.
				Aid.showDialog();
				Application.LoadLevel("select");
				
			}
					
		}
		
	}
	
	public void gamefeatShow(){
		
		AndroidJavaObject gameFeatController = new AndroidJavaObject("jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");
         
        // アクティビティを取得する
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        
        gameFeatController.Call("show", currentActivity);
		
	}
	
	
	
	public void nextStageSetting(){
		
		int stageNum = PlayerPrefs.GetInt("selectStage" , 1 );
		int clearStageNum = PlayerPrefs.GetInt("clearStage" , 0 );
		
		// Stage 40 shows no Next button. Every other stage shows Other, Select and Next.
		if(stageNum == 40){
			btVisible(true, true, false, false);
		}else{
			btVisible(true, true, true, false);
		}
		
		// clearStage only ever rises, so replaying an earlier stage does not lower it.
		if(stageNum > clearStageNum)PlayerPrefs.SetInt("clearStage" , stageNum );
		
		StartCoroutine(popupAid(stageNum));
	}
	
	
	public IEnumerator popupAid(int m_stg){
		
		yield return new WaitForSeconds(0.7f);
		
		// The integer overload of Random.Range excludes its maximum, so the roll is 1 to 3 (a
		// one-in-three chance of the dialog). Above stage 15 it is 1 to 2 (one in two).
		byte aidRnd = (byte)Random.Range(1, 4);
		
		if(m_stg > 15)aidRnd = (byte)Random.Range(1, 3);
		
		if(aidRnd == 1){
			Aid.showDialog();
		}
		
	}
	
	
	public void stageBurn(){
		
		int stageNum = PlayerPrefs.GetInt("selectStage" , 1 );
		
		// Stages 1–10 use set 1, 11–20 set 2, 21–30 set 3, and 31 and above set 4. The item prefab
		// is skipped on stage 40 and above.
		if(stageNum > 30){
			myInstantiate("Stage/env4");
			myInstantiate("Stage/tile4");
		}else
		if(stageNum > 20){
			myInstantiate("Stage/env3");
			myInstantiate("Stage/tile3");
		}else
		if(stageNum > 10){
			myInstantiate("Stage/env2");
			myInstantiate("Stage/tile2");
		}else{
			myInstantiate("Stage/env1");
			myInstantiate("Stage/tile1");
		}
		
		enemyBurn(stageNum);
		
		if(stageNum < 40)itemBurn(stageNum);
		
	}
	
	
	
	//あくまで出現の型
	public void myInstantiate(string m_src){
		Instantiate((GameObject)Resources.Load( m_src, typeof(GameObject) ));
	}
	
	//敵出現
	public void enemyBurn(int m_stg){
		
		stageEnemyOut(m_stg);
		// Total of the per-type counts for this stage.
		enemyCount = enemyArray[0] + enemyArray[1] + enemyArray[2] + enemyArray[3] + enemyArray[4] + enemyArray[5] + enemyArray[6];
	    
		int i = 0;
	    // Picks random types and retries when a type has no count left. It stops after five
	    // spawns. Example: stage 1 totals 3 and spawns 3, while stage 40 totals 22 but only 5
	    // appear.
	    while(i < enemyCount){
			
			int rndNum = Random.Range(0, System.Enum.GetValues(typeof(ENEMY_STATE)).Length );

			if(enemyArray[rndNum] > 0){
				
				GameObject tmpGO = null;
				
				if(rndNum == 0)tmpGO = (GameObject)Instantiate((GameObject)Resources.Load("Enemy/man1", typeof(GameObject) ) );
				if(rndNum == 1)tmpGO = (GameObject)Instantiate((GameObject)Resources.Load("Enemy/man2", typeof(GameObject) ) );
				if(rndNum == 2)tmpGO = (GameObject)Instantiate((GameObject)Resources.Load("Enemy/man_bat", typeof(GameObject) ) );
				if(rndNum == 3)tmpGO = (GameObject)Instantiate((GameObject)Resources.Load("Enemy/man2_knife", typeof(GameObject) ) );
				if(rndNum == 4)tmpGO = (GameObject)Instantiate((GameObject)Resources.Load("Enemy/man2_sword", typeof(GameObject) ) );
				if(rndNum == 5)tmpGO = (GameObject)Instantiate((GameObject)Resources.Load("Enemy/man_gun", typeof(GameObject) ) );
				if(rndNum == 6)tmpGO = (GameObject)Instantiate((GameObject)Resources.Load("Enemy/man_fireGun", typeof(GameObject) ) );
					
				// x and z are integers from -130 to 129, and every enemy starts at height 25.
				if(tmpGO != null)tmpGO.transform.position = new Vector3(Random.Range(-130, 130), 25, Random.Range(-130, 130));
				
				// Each spawn uses up one of that type's count, so a type cannot be drawn more
				// often than its count.
				enemyArray[rndNum] = enemyArray[rndNum] - 1;
				
		
				i++;
			}
			
			if(i == 5)break;
		}
		
	}
	
	
	public void setEnemy(int m_man, int m_man2, int m_bat, int m_knife, int m_sword,int m_gun, int m_fire){
		
		enemyArray[0] = m_man;
		enemyArray[1] = m_man2;
		enemyArray[2] = m_bat;
		enemyArray[3] = m_knife;
		enemyArray[4] = m_sword;
		enemyArray[5] = m_gun;
		enemyArray[6] = m_fire;
	}
	
	//ステージごとの敵の数
	public void stageEnemyOut(int m_stg){
		
		// Stage numbers outside 1–40 leave enemyArray as it already is.
		switch(m_stg){
			case 1: setEnemy(3, 0, 0, 0, 0, 0, 0); break;
			case 2: setEnemy(4, 0, 0, 0, 0, 0, 0); break;
			case 3: setEnemy(3, 1, 0, 0, 0, 0, 0); break;
			case 4: setEnemy(4, 1, 0, 0, 0, 0, 0); break;
			case 5: setEnemy(3, 1, 1, 0, 0, 0, 0); break;
			case 6: setEnemy(3, 2, 1, 0, 0, 0, 0); break;
			case 7: setEnemy(3, 2, 2, 0, 0, 0, 0); break;
			case 8: setEnemy(3, 3, 2, 0, 0, 0, 0); break;
			case 9: setEnemy(3, 3, 3, 0, 0, 0, 0); break;
			case 10: setEnemy(3, 3, 3, 1, 1, 0, 0); break;
			case 11: setEnemy(2, 3, 3, 1, 0, 0, 0); break;
			case 12: setEnemy(2, 2, 2, 2, 0, 0, 0); break;
			case 13: setEnemy(2, 3, 2, 2, 0, 0, 0); break;
			case 14: setEnemy(1, 3, 3, 2, 0, 0, 0); break;
			case 15: setEnemy(0, 3, 3, 3, 1, 0, 0); break;
			case 16: setEnemy(3, 3, 3, 2, 0, 0, 0); break;
			case 17: setEnemy(2, 3, 1, 3, 1, 0, 0); break;
			case 18: setEnemy(2, 3, 2, 3, 1, 0, 0); break;
			case 19: setEnemy(2, 5, 4, 3, 1, 0, 0); break;
			case 20: setEnemy(1, 4, 5, 3, 2, 1, 0); break;
			case 21: setEnemy(3, 3, 3, 3, 1, 0, 0); break;
			case 22: setEnemy(2, 1, 4, 4, 1, 0, 0); break;
			case 23: setEnemy(1, 3, 4, 4, 1, 0, 0); break;
			case 24: setEnemy(0, 4, 4, 4, 1, 0, 0); break;
			case 25: setEnemy(1, 4, 4, 4, 2, 1, 0); break;
			case 26: setEnemy(3, 3, 3, 3, 2, 1, 0); break;
			case 27: setEnemy(2, 3, 3, 3, 2, 2, 0); break;
			case 28: setEnemy(3, 2, 2, 2, 3, 2, 0); break;
			case 29: setEnemy(2, 3, 2, 3, 2, 3, 0); break;
			case 30: setEnemy(3, 3, 3, 2, 3, 2, 1); break;
			case 31: setEnemy(0, 3, 3, 3, 3, 3, 0); break;
			case 32: setEnemy(1, 4, 5, 4, 3, 2, 1); break;
			case 33: setEnemy(2, 5, 4, 3, 4, 3, 0); break;
			case 34: setEnemy(1, 3, 4, 5, 5, 3, 0); break;
			case 35: setEnemy(3, 2, 2, 2, 3, 3, 1); break;
			case 36: setEnemy(2, 3, 3, 3, 3, 3, 1); break;
			case 37: setEnemy(3, 3, 3, 3, 3, 2, 2); break;
			case 38: setEnemy(2, 1, 3, 5, 4, 3, 3); break;
			case 39: setEnemy(1, 1, 3, 4, 5, 3, 4); break;
			case 40: setEnemy(0, 0, 3, 4, 4, 6, 5); break;
		}
	}
	
	//ゲームクリア
	public void clearEffect(){
		
		goal.SetActive(true);
		particlesTrs.gameObject.SetActive(true);
		
		audio.PlayOneShot(se_goal);
	}
	
	public void checkGameOver(){
		
		// The game-over layout shows Other, Select and Retry.
		btVisible(true, true, false, true);
		
		// gameoverFlg makes the popup roll and the icon display happen only on the first call.
		if(!gameoverFlg){
			gameoverFlg = true;
			StartCoroutine(popupAid(1));
			
			NendAdIcon.Instance.Show();
			
		}
	}
	
	public bool isSkill(){
		
		// True while either skill animation plays. FixedUpdate uses this to freeze horizontal
		// movement and to stop the stick from turning the camera.
		return (chara.animation.IsPlaying("skill1") || chara.animation.IsPlaying("skill2")) ? true : false;
	}
	
	
	public void itemBurn(int m_stg){
		// The item prefab is spawned only while this stage's saved item flag is 0 or unset.
		if(PlayerPrefs.GetInt("stageItem" + m_stg , 0 ) == 0)myInstantiate("Item/item" + m_stg);
	}
	
	
}
