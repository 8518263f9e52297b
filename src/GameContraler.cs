/*
 * Turns the per-slot touch states that GameTouch stores into began, moved and ended callbacks for
 * subclasses, and tracks a drag in y-down screen coordinates. Call OnTouch after
 * GameTouch.OnUpdate has run for the frame; free slots raise no callback.
 */
using UnityEngine;

public abstract class GameContraler:MonoBehaviour {
	
	public void OnTouch(){
		
		byte state;
		for(int i=0; i<GameTouch.touchCount; i++){
			
			state = GameTouch.touchStates[i];

			switch(state){
			case GameTouch.TS_DOWN:
				begin = GameTouch.convertPositions[i];
				OnTouchBegan(GameTouch.me, i, GameTouch.positions[i].x, GameTouch.positions[i].y);
				break;
			case GameTouch.TS_MOVE:
			case GameTouch.TS_HOLD:
				// The offset from the last press, in y-down coordinates: a press at (100,880) and
				// a current point of (130,860) give (30,-20). Both MOVE and HOLD refresh it.
				move = GameTouch.convertPositions[i] - begin;
				OnTouchMoved(GameTouch.me, i, GameTouch.positions[i].x, GameTouch.positions[i].y);
				break;
			case GameTouch.TS_UP:
				end = GameTouch.convertPositions[i];
				move = Vector2.zero;
				OnTouchEnded(GameTouch.me, i, GameTouch.positions[i].x, GameTouch.positions[i].y);
				break;
			}
		}
	}
	
	/// <summary>
	/// Every touch index shares one begin, move and end, so each new press overwrites begin.
	/// </summary>
	internal Vector2 begin;
	internal Vector2 move;
	internal Vector2 end;
	
	public abstract void OnTouchBegan(GameTouch touch, int touchIndex, float x, float y);
	
	public abstract void OnTouchMoved(GameTouch touch, int touchIndex, float x, float y);
	
	public abstract void OnTouchEnded(GameTouch touch, int touchIndex, float x, float y);
}
