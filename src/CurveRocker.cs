using UnityEngine;

/// <summary>
/// Rocks the curve beams. The hand rocker follows the player's finger.
/// </summary>
public class CurveRocker
{
	/// <summary>
	/// The middle value moves toward dir * limit by step on each Update; the tail follows the
	/// middle times tailRate at 0.6 of that step, so it lags (as Player.RockCurveMottion).
	/// </summary>
	public class Hand
	{
		float limit;
		float tailRate;
		int dir;
		float step;
		float valueMiddle;
		float valueTail;

		public Hand(float limit, float tailRate)
		{
			this.limit = limit;
			this.tailRate = tailRate;
		}

		public float ValueMiddle
		{
			get
			{
				return valueMiddle;
			}
		}

		public float ValueTail
		{
			get
			{
				return valueTail;
			}
		}

		/// <summary>
		/// dir: -1, 0 (back to straight) or 1.
		/// </summary>
		public void SetCurveRock(int dir, float step)
		{
			this.dir = dir;
			this.step = step;
		}

		public void Update()
		{
			valueMiddle = Mathf.MoveTowards(valueMiddle, dir * limit, step);
			valueTail = Mathf.MoveTowards(valueTail, valueMiddle * tailRate, step * 0.6f);
		}
	}
}
