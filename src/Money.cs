/*
 * Animates an object in three phases that share time and timeMax. After being enabled it bursts to
 * a random point within moveOffset while its scale follows a curve. It then drifts along
 * Vector3.back a little faster each step. After it touches a trigger, it flies to that collider,
 * adds 10 to MainScript.Score, calls Player.Instance.SetMoneyGet and deactivates itself.
 */
using UnityEngine;

public class Money : MonoBehaviour {
	private enum State{Move,Float,Target}//State
	
	public GameObject go;
	public Material[] materials;
		
	public float moveDuration;
	public float moveOffset;
	public float floatOffset;
	public float targetDuration;

	private Vector3 defaultScale;
	private Vector3 defaultPosition;
	private Vector3 targetPosition;
	private Transform targetTrans;//Taget
	private float timeMax;//用于移动插值,timeMax[moveDuration,targetDuration],
	private float time;//用于移动插值,time[0,timeMax]

    private State state;//State

	/// <summary>
	/// Peaks at 1.25 times defaultScale three quarters of the way through the burst, then settles
	/// at 1.
	/// </summary>
	AnimationCurve scaleCurve=new AnimationCurve(new Keyframe(0,0,0,0),new Keyframe(.75f,1.25f,0,0),new Keyframe(1,1,0,0));
		
	//move时,move完之后回调，float
	System.Action onMoveFinish;
	#region UnityMethods
	void Awake(){		
		defaultScale=transform.localScale;
	}

	void OnEnable(){
		go.renderer.material=materials[Random.Range(0,materials.Length)];
		time=0;
		timeMax=moveDuration;
        state = State.Move;
	}

	void OnDisable(){
		// Drops any deferred pickup so it cannot fire after the object is enabled again.
		onMoveFinish=null;
	}

	void FixedUpdate(){
		if (Time.timeScale<=0) {
			return;
		}		
		switch(state){
			case State.Move:
			{
				if(time==0){
					defaultPosition=transform.position;
					targetPosition=defaultPosition+Random.insideUnitSphere*moveOffset;
				}
				if (time<timeMax) {
					time+=Time.deltaTime;
					
					transform.localScale=scaleCurve.Evaluate(time/timeMax)*defaultScale;
					transform.position=Vector3.Lerp(defaultPosition,targetPosition,time/timeMax);
				}else{
					time=0;
					state=State.Float;
					if(onMoveFinish!=null){
						onMoveFinish();
					}
				}
			}
				break;
			case State.Float:
			{
				transform.position+=Vector3.back*time;
				time+=Time.deltaTime;
			}
				break;
			case State.Target:
			{
				if (time<timeMax) {
					// Time runs three times faster here: a targetDuration of 0.6 ends the flight
					// after 0.2 seconds of steps.
					time+=Time.deltaTime*3;
					transform.position=Vector3.Lerp(transform.position,targetTrans.position,time/timeMax);
				}
				else{
					MainScript.Score+=10;
					Player.Instance.SetMoneyGet();
                    gameObject.SetActiveRecursively(false);
				}
			}
				break;
		}
	}
	
	void OnTriggerEnter(Collider other){
		if(state==State.Move){
			// A trigger during the burst waits until the burst ends, and a trigger during Target
			// is ignored.
			onMoveFinish=()=>{MoveToCollider(other);};
		}else if (state==State.Float) {
			MoveToCollider(other);
		}
	}
    #endregion	
	void MoveToCollider(Collider other){
		time=0;
		timeMax=targetDuration;
		defaultPosition=transform.position;
		targetTrans=other.gameObject.transform;
		state=State.Target;
	}
}
