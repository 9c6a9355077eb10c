using UnityEngine;

// On GUI_Con and GUI_CameraRot: while no finger drags the control, it stands where it started.
public class PosReset : MonoBehaviour
{
	public bool touch;
	Vector3 startPos;
	
	void Start(){
		startPos = transform.position;
	}
	
	void Update(){
		if(!touch)transform.position = startPos;
	}
}
