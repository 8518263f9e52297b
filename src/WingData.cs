/*
 * Holds one wing's stats; only the unlock flag is persisted through Record, and wing 0 is unlocked
 * by default.
 */
using UnityEngine;

public class WingData
{
	int id;
	float atkRatio;
	float skillAtkRatio;
	int price;
	bool unlock;
	int score;

	/// <summary>
	/// The read uses key "unlock" plus the argument, but id is not stored here. The field stays 0
	/// until Id is assigned, and the Unlock setter writes under the field's value.
	/// </summary>
	public WingData(int id)
	{
		unlock = Record.Read(this, "unlock" + id, id == 0);
	}

	public int Id
	{
		get{
			return id;
		}
		set{
			id = value;
		}
	}

	public int Score
	{
		get{
			return score;
		}
		set{
			score = value;
		}
	}

	public bool Unlock
	{
		get{
			return unlock;
		}
		set{
			unlock = value;
			Record.Write(this, "unlock" + id, unlock);
		}
	}

	public float AtkRatio
	{
		get{
			return atkRatio;
		}
		set{
			atkRatio = value;
		}
	}

	public float SkillAtkRatio
	{
		get{
			return skillAtkRatio;
		}
		set{
			skillAtkRatio = value;
		}
	}

	public int Price
	{
		get{
			return price;
		}
		set{
			price = value;
		}
	}

	public void Print()
	{
		Debug.Log("WingData[" + id + "] >> price = " + price);
	}
}
