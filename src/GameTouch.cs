/*
 * Samples pointer input into static arrays that every reader shares. Each of the TOUCH_COUNT slots
 * holds a state, a raw screen position and a y-flipped position. The platform value picks the
 * source. On COMPUTER and EDITOR only slot 0 is filled, from the left mouse button. On ANDROID
 * each slot follows Input.touches by index. OnUpdate must run once per frame before readers such
 * as GameContraler.OnTouch, because the button and phase checks only hold for the current frame.
 */
using UnityEngine;

public class GameTouch {
	
	public const byte COMPUTER = 0;
	public const byte ANDROID = 1;
	public const byte EDITOR = 2;
		
	public const byte TOUCH_COUNT = 6;
		
	public const byte TS_FREE = 0;//空闲
	public const byte TS_DOWN = 1;//按下
	public const byte TS_MOVE = 2;//移动
	public const byte TS_HOLD = 3;//静止
	public const byte TS_UP = 4;//抬起


	private const byte MOUSE_LEFT = 0;
	private const byte MOUSE_RIGHT = 1;
	private const byte MOUSE_MIDDLE = 2;
	
	
	/// <summary>
	/// Set only in Start.
	/// </summary>
	public static GameTouch me;

	public static byte platform;
	
	// 手按下的状态
	public static byte[] touchStates = new byte[TOUCH_COUNT];
	// 手的位置
	public static Vector3[] positions = new Vector3[TOUCH_COUNT];
	//屏幕上的手指数量
	public static int touchCount;
	//转化屏幕坐标的手指位置
	public static Vector2[] convertPositions = new Vector2[TOUCH_COUNT];

	
	void Start () {
		platform = ANDROID;
		me = this;
	}
	
	public static void OnStart(){
		platform = ANDROID;
	}

	public static void OnUpdate(){
		
		switch(platform){
		case COMPUTER:
		case EDITOR:
			touchCount = 1;
			positions[0] = Input.mousePosition;
			touchStates[0] = GetTouchState(0);
			// Flips y so the origin is the top-left corner: with a screen height of 1080, the
			// mouse at (100,200) becomes (100,880).
			convertPositions[0] = new Vector2(positions[0].x, Screen.height - positions[0].y);
			break;
		case ANDROID:
			// Touches beyond TOUCH_COUNT are neither counted nor stored, so touchCount stays
			// within the array length.
			touchCount = Mathf.Min(Input.touchCount, TOUCH_COUNT);
			for(int i=0; i<TOUCH_COUNT; i++){
				// Slots past the live touches are marked free but keep their last positions.
				if(Input.touchCount <= 0 || i >= Input.touchCount){
					touchStates[i] = TS_FREE;
				}else{
					touchStates[i] = GetTouchState(i);
					positions[i] = Input.touches[i].position;
					convertPositions[i] = new Vector2(positions[i].x, Screen.height - positions[i].y);
				}
			}
			break;
		}
	}
	
	void Update () {
		OnUpdate();
	}		
	
	public static bool IsTouch(){
		switch(platform){
		case COMPUTER:
		case EDITOR:
			return touchStates[0] != TS_FREE;
		case ANDROID:
			// Counts every live touch, including those beyond TOUCH_COUNT.
			return Input.touchCount > 0;
		}
		return touchStates[0] != TS_FREE;
	}
	
	private static byte GetTouchState(int touchIndex){
		switch(platform){
		case COMPUTER:
		case EDITOR:
			return GetTouchStateOfComputer(MOUSE_LEFT);
		case ANDROID:
			return GetTouchStateOfAndroid(touchIndex);
		}
		return TS_FREE;
	}
	
	private static byte GetTouchStateOfComputer(byte mouseButton){
		// Down is tested first because GetMouseButton is also true on the press frame. A held
		// button reports MOVE and never HOLD.
		if(Input.GetMouseButtonDown(mouseButton)){
			return TS_DOWN;
		}else if(Input.GetMouseButtonUp(mouseButton)){
			return TS_UP;
		}else if(Input.GetMouseButton(mouseButton)){
			return TS_MOVE;
		}
		return TS_FREE;
	}
	
	private static byte GetTouchStateOfAndroid(int touchIndex){
		// Canceled and any other phase fall through to TS_FREE.
		switch (Input.touches[touchIndex].phase) {
		case TouchPhase.Began:
			return TS_DOWN;
		case TouchPhase.Moved:
			return TS_MOVE;
		case TouchPhase.Ended:
			return TS_UP;
		case TouchPhase.Stationary:
			return TS_HOLD;
		default:
			return TS_FREE;
		}
	}
	
}
