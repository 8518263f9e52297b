/*
 * Tracks an integer cursor over a range, clamped or wrapping, together with a float timer that
 * moves between 0 and timeMax. SetIndex, Add and Sub move focus, while Next moves the separate
 * next field. ToChange, ToMin and ToMax step time toward the end that direction picks, but only
 * after any pending wait is used up. The timer's exact values carry meaning: -1 is idle, 0 is the
 * low end and timeMax is the high end, and IsFeel, IsBusy and IsEnd test them by equality.
 */
using UnityEngine;
using System;

public class Index {
	//Constant
	public const byte FIRST = 0;
	public const byte SECOND = 1;
	public const byte THIRD = 2;
	public const byte Fourth = 3;
	public const byte Fifth = 4;
	public const byte Sixth = 5;
	// variable
	public int focus;
	public int next;
	public int focusMin;
	public int focusMax;
	public int focusLen;
	bool loop;
	public bool direction;
	public float time;
	public float timeMax;
	float waitTime;
	bool isLast = false;
	float ppTime;
	float ppTimeMax;

	/// <summary>
	/// focus starts at 0 and next keeps its default of 0; a length of 4 gives the range 0..3.
	/// </summary>
	public Index (int focusLen) {
		this.focusLen = focusLen;
		this.focus = 0;
		this.focusMin = 0;
		this.focusMax = focusLen - 1;
	}

	public Index (int focusMin, int focusMax) {
		this.focus = 0;
		this.focusMin = focusMin;
		this.focusMax = focusMax;
		this.focusLen = focusMax - focusMin + 1;
	}

	public Index (int focus, int focusMin, int focusMax) {
		this.focus = focus;
		this.focusMin = focusMin;
		this.focusMax = focusMax;
		this.focusLen = focusMax - focusMin + 1;
	}

	/// <summary>
	/// direction makes the timer head away from where it starts: time 0 with timeMax 1 gives true
	/// (count up), and time 1 gives false.
	/// </summary>
	public Index (int focus, int focusMin, int focusMax, float time, float timeMax) {
		this.focus = focus;
		this.next = focus;
		this.focusMin = focusMin;
		this.focusMax = focusMax;
		this.focusLen = focusMax - focusMin + 1;
		this.time = time;
		this.timeMax = timeMax;
		this.direction = time < timeMax;
	}

	public Index (int focus, int focusMin, int focusMax, float time, float timeMax, bool direction) {
		this.focus = focus;
		this.next = focus;
		this.focusMin = focusMin;
		this.focusMax = focusMax;
		this.focusLen = focusMax - focusMin + 1;
		this.time = time;
		this.timeMax = timeMax;
		this.direction = direction;
	}

	public Index (int focus, int focusMin, int focusMax, float time, float timeMax, bool direction, bool loop) : this (focus, focusMin, focusMax, time, timeMax, direction) {
		this.loop = loop;
	}

	/// <summary>
	/// focus -1 means no item is selected, and time -1 is the idle value that IsIdle tests; the
	/// range fields stay 0.
	/// </summary>
	public Index (float timeMax) {
		this.focus = -1;
		this.time = -1;
		this.timeMax = timeMax;
		this.direction = false;
	}

	public Index (float time, float timeMax) {
		this.focus = -1;
		this.time = time;
		this.timeMax = timeMax;
		this.direction = time < timeMax;
	}

	public Index (float time, float timeMax, float waitTime) {
		this.focus = -1;
		this.time = time;
		this.timeMax = timeMax;
		this.direction = time < timeMax;
		this.waitTime = waitTime;
	}

	public Index (float time, float timeMax, bool isLast) {
		this.focus = -1;
		this.time = time;
		this.timeMax = timeMax;
		this.direction = time < timeMax;
		this.isLast = isLast;
	}

	public Index (float time, float timeMax, int len) {
		this.focus = -1;
		this.focusLen = len;
		this.focusMin = 0;
		this.focusMax = len - 1;
		this.time = time;
		this.timeMax = timeMax;
		this.direction = false;
	}

	public Index (float time, float timeMax, float ppTime, float ppTimeMax) {
		this.focus = -1;
		this.time = time;
		this.timeMax = timeMax;
		this.ppTime = ppTime;
		this.ppTimeMax = ppTimeMax;
		this.direction = false;
	}

	public bool Loop {
		get {return loop;}
	}

	public bool IsFocus (int index) {
		return focus == index;
	}

	public void Feel () {
		time = 0;
	}

	public bool IsFeel () {
		return time == 0;
	}

	public void Idle () {
		time = -1;
	}

	public bool IsIdle () {
		return time == -1;
	}

	public void Busy () {
		time = timeMax;
	}

	public bool IsBusy () {
		return time == timeMax;
	}

	public bool IsBusy (int focus) {
		return time == timeMax && this.focus == focus;
	}

	public bool IsLack () {
		return time <= 0;
	}

	/// <summary>
	/// Gives the fraction of the way to timeMax: time 0.25 of 1 gives 0.25, and SurplusTime gives
	/// 0.75. With a timeMax of 0, float division yields infinity or NaN rather than an exception.
	/// </summary>
	public float LackTime () {
		return time / timeMax;
	}

	public float SurplusTime () {
		return (timeMax - time) / timeMax;
	}

	/// <summary>
	/// ppTime bounces between 0 and ppTimeMax with game time, apart from time; PPLackTime scales it
	/// to 0..1.
	/// </summary>
	public void PingPongTime () {
		ppTime = Mathf.PingPong (Time.time, ppTimeMax);
	}

	public float PPLackTime () {
		return ppTime / ppTimeMax;
	}


	public float PpTime {
		set {this.ppTime = value;}
		get {return ppTime;}
	}

	public void ToChange (float speed) {
		if (direction) {
			ToMax (speed);
		} else {
			ToMin (speed);
		}
	}

	public void ToChange (float toMin, float toMax) {
		if (direction) {
			ToMax (toMax);
		} else {
			ToMin (toMin);
		}
	}

	public void Wait (float waitTime) {
		this.waitTime = waitTime;
	}

	/// <summary>
	/// A positive waitTime takes up whole calls. With waitTime 0.3 and offset 0.5, the wait ends at
	/// -0.2 and time stays where it is; it moves only on the next call. Clamping to exactly 0 keeps
	/// the equality tests in IsFeel and IsEnd reachable.
	/// </summary>
	public void ToMin (float offset) {
		if (waitTime > 0) {
			waitTime -= offset;
			return;
		}

		if (time == 0) {
			return;
		}
		
		time -= offset;
		
		if (time < 0) {
			time = 0;
		}
	}

	public void ToMax (float offset) {
		if (waitTime > 0) {
			waitTime -= offset;
			return;
		}

		if (time == timeMax) {
			return;
		}

		time += offset;
		
		if (time > timeMax) {
			time = timeMax;
		}
	}

	public void SetLastDirection (bool direction) {
		this.direction = direction;
		isLast = true;
	}

	public void SetDirection (bool direction) {
		this.direction = direction;
	}

	public void SetLast () {
		isLast = true;
	}

	public bool IsLast {
		get {return isLast;}
		set {isLast = value;}
	}

	/// <summary>
	/// Reports nothing until SetLast or SetLastDirection has set isLast, and End clears it again.
	/// </summary>
	public bool IsEnd () {
		if (!isLast) {
			return false;
		}

		if (direction) {
			return time == timeMax;
		} else {
			return time == 0;
		}
	}

	public void End () {
		isLast = false;
	}

	public void SetIndex (int index) {
		this.focus = Mathf.Clamp (index, focusMin, focusMax);
	}

	/// <summary>
	/// In loop mode, the range length is added before the modulo so that small negative offsets
	/// wrap. For range 2..5 (length 4), next 2 with offset -1 gives 2 + (2+4-1-2)%4 = 5, and next 5
	/// with offset 1 gives 2. Without loop, the value is simply clamped.
	/// </summary>
	public void Next (int offset) {
		if (loop) {
			int length = focusMax - focusMin + 1;
			next = focusMin + (next + length + offset - focusMin) % length;
		} else {
			next = Mathf.Clamp (next + offset, focusMin, focusMax);
		}
	}

	public void Add () {
		focus = Mathf.Clamp (focus + 1, focusMin, focusMax);
	}

	public void Sub () {
		focus = Mathf.Clamp (focus - 1, focusMin, focusMax);
	}
}
