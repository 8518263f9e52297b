/*
 * Holds a unit's stats, where hp, mp and attack grow with level as base plus grow times level.
 * hpMax keeps one base maximum per phase, and phase indexes into it. Changing phase or level
 * recomputes hp and mp at their full value through UpdateProperty. The copy constructors take
 * another Life's stats into a separate hpMax array, reset phase to 0 and initialise.
 */
using UnityEngine;

public class Life  {
	public const byte FORMULA_BASE=0;
	
	internal byte	formula;
	internal int	id;				//1000+  1101~1199   2101~2199 :Boss
	internal float	hp;				//當前生命
	internal float[]   hpMax;				//最大生命
	internal int	hpGrow;			//生命成長
	internal int	mp;				//當前憤怒值
	internal int	mpMax;			//最大憤怒值
	internal int	mpGrow;			//憤怒值成長
	internal int   	atk;
	internal int   	atkGrow;		//攻擊成長
	internal int	gold;			//基礎金幣
	internal int	level;			//關卡設定
	internal int	phase;			//怪物型態切換
	internal int	phaseMax;		//怪物階段數量

	internal Life()
    {
	}

	internal Life(Life life){
		Copy(life);
		phase = 0;
		Init (FORMULA_BASE);
	}
	
	/// <summary>
	/// Level is set before Init, so the starting hp already includes growth: base 100, hpGrow 10
	/// and level 3 give 130.
	/// </summary>
	internal Life(Life life , int level){
		Copy(life);
		phase = 0;
		this.level = level;
		Init (FORMULA_BASE);
	}

	internal void Print() {
		Debug.Log("*Life id = " + id + ", hpGrow = " + hpGrow + ", hp = " + hp + ", atk = " + atk + ", atkGrow = " + atkGrow + ", gold = " + gold);
	}

	void Copy(Life life){
		
		if(life == null){
			Debug.Log("Life is Null");
			return;
		}
		id = life.id;
		hp = life.hp;
		
		// A new array lets the copy change without touching the source's per-phase values.
		hpMax = new float[life.hpMax.Length];
		for( int i = 0 ; i < life.hpMax.Length ; i++){
			hpMax[i] = life.hpMax[i];
		}
		
		hpGrow = life.hpGrow;
		mp = life.mp;
		mpMax = life.mpMax;
		mpGrow = life.mpGrow;
		atk = life.atk;
		atkGrow= life.atkGrow;
		gold = life.gold;
		phase = 0 ;
		phaseMax = life.phaseMax;
	}

	internal void Init(byte formulaType){
		formula = formulaType;
		
		// phaseMax is always rebuilt from the array length, replacing the copied value.
		if(hpMax != null)
			phaseMax = hpMax.Length;
		else 
			phaseMax = 0;
		
		UpdateProperty(formula);
	}

    public float HpMax {
        get {
            // A phase past the last entry reports a maximum of 0.
            if (phase >= hpMax.Length) {
                return 0;
            }
            return Formula(formula, hpMax[phase], hpGrow);
        }
    }
	

	internal void Revive()
	{
		// Refills hp to the current phase's grown maximum and resets mp to mpMax.
		hp = Formula(formula , GetHpMax() , hpGrow);
		mp = mpMax;
	}

	internal void LevelUp( int offset )
	{
		level += offset;
		// Recalculating refills hp and mp, so a level change also heals to full.
		UpdateProperty(FORMULA_BASE);
	}

	internal float GetHpMax()
	{
		return hpMax == null ? 0 : hpMax[phase];
	}

	internal float GetHpMax( int phase)
	{
		return hpMax == null ? 0 : hpMax[phase];
	}

	internal int GetAtk()
	{
		return Formula(formula , atk , atkGrow );
	}

	internal bool ChangeHp( float num)
	{
		// HP is floored at 0. The return value is true only when this change brought it to 0, so a
		// hit on HP already used up reports nothing again.
		bool alive = hp > 0;
		// Example: hp 5 and num -8 give 0 and return true; a later hit finds hp 0 and returns
		// false.
		hp = Mathf.Clamp( hp + num , 0, float.MaxValue);
		return alive && hp == 0;
	}

	internal bool CanChangePhase( int changeValue )
	{
		// With phaseMax 3 and phase 2, a change of +1 gives 3, which is not below 3, so the result
		// is false.
		return phase + changeValue >= 0 && phase + changeValue < phaseMax; 
	}

	internal void ChangePhase( int changeValue )
	{
		// The new phase is clamped to a valid index, then hp and mp refill for it.
		phase = Mathf.Clamp( phase + changeValue , 0 , hpMax.Length - 1);
		UpdateProperty(formula);
	}
	internal void ChangePhase( short changeValue , bool update )
	{
		// No clamping here, and with update false, hp and mp keep their old values.
		phase += changeValue;
		if ( update )
		{
			UpdateProperty(formula);
		}
	}

	internal bool IsDead()
	{
		if ( hpMax == null )
		{
			return true;
		}
		// Dead only when hp is gone on the last phase or beyond; hp 0 on phase 0 of 3 is not dead.
		return hp <= 0 && !( phase < hpMax.Length - 1 ) ;
	}

	internal bool IsSubDead()
	{
		return hp <= 0 && phase == 0;
	}

	internal void UpdateProperty( byte formula)
	{
		hp = Formula(formula , GetHpMax() , hpGrow);
		if (hp == 0)
			Debug.Log(hpMax == null);
		mp = Formula(formula , mpMax , mpGrow);
	}

	internal int Formula( byte formula , int resource , int grow)
	{
		// FORMULA_BASE is the only case, and any other value falls back to the same formula.
		switch( formula )
		{
		case FORMULA_BASE:
			return FormulaBase( resource , grow );
		}
		return FormulaBase( resource , grow );
	}
	internal float Formula( byte formula , float resource , int grow)
	{
		switch( formula )
		{
		case FORMULA_BASE:
			return FormulaBase( resource , grow );
		}
		return FormulaBase( resource , grow );
	}
	
	internal int FormulaBase( int resource , int grow)
	{
		// Example: resource 50, grow 5 and level 4 give 70.
		return resource + grow * level;
	}
	
	internal float FormulaBase( float resource , int grow)
	{
		return resource + grow * level;
	}
}
