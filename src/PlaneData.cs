/*
 * Holds per-plane stats, weapon ids and upgrade prices, with the upgrade level saved in
 * PlayerPrefs under the key Plane|id|Upgrade. Current atk, dep and hp are the base value plus
 * upgrade times the matching grow value, and the Max forms use UPGRADE_MAX in place of upgrade.
 * GetInstance caches one object per plane type, filled from Data.PlaneDatas on first request.
 * Every plane shares the static weapons table through the ids in weaponIds.
 */
using UnityEngine;

public class PlaneData
{
    /// <summary>
    /// Plain record for one weapon entry; Print logs only its id and type.
    /// </summary>
    public class Weapon
    {
        public const float DELAY = 0.08f;

        private int id;
        private int type;
        private float atkRatio;
        private float delay;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int Type
        {
            get { return type; }
            set { type = value; }
        }

        public float AtkRatio
        {
            get { return atkRatio; }
            set { atkRatio = value; }
        }

        public float Delay
        {
            get { return delay; }
            set { delay = value; }
        }

        public string SayString()
        {
            return "Plane.Weapon >> id = " + id + ", type = " + type;
        }

        public void Print()
        {
            Debug.Log(SayString());
        }


    }

    public const int MAX = 3;
    public const int WEAPON_MAX = 4;
    public const int UPGRADE_MAX = 5;
    public const int ATK_MAX = 140;
    public const int DEP_MAX = 60;
    public const int HP_MAX = 545;
    public const byte WT_SHOT = 0;
    public const byte WT_LASER = 1;
    public const byte WT_CURVE = 3;
    public const byte WT_TRAIL = 4;
    public const byte WT_LASER_LOCK = 5;
    public const byte WT_SHOT_ROTATION = 6;
    public const byte WT_CURVE_ROCK = 7;
    public const byte WT_SUPER = 8;
    /// <summary>
    /// Cache slots indexed by plane type, so planeType must be between 0 and MAX-1.
    /// </summary>
    private static PlaneData[] planes = new PlaneData[MAX];
    public static PlaneData.Weapon[] weapons;

    private int id;
    private int atk;
    private int dep;
    private int hp;
    private int atkGrow;
    private int depGrow;
    private int hpGrow;
    private int upgrade;
    private int price;
    private int[] scores;
    private int[] upgradePrices;
    private int[] weaponIds;

    /// <summary>
    /// Indexes scores by the current level, so scores needs at least upgrade+1 entries.
    /// </summary>
    public int Score
    {
        get { return scores[upgrade]; }
    }

    public int[] Scores
    {
        get { return scores; }
        set { scores = value; }
    }

    public int Price
    {
        get { return price; }
        set { price = value; }
    }

    public int[] UpgradePrices
    {
        get {return upgradePrices;}
        set { upgradePrices = value; }
    }

    public int UpgradePrice
    {
        get
        {
            // Returns 0 once upgrade reaches the end of upgradePrices, for example with 6 entries
            // and upgrade 6.
            if (upgrade >= upgradePrices.Length)
            {
                return 0;
            }
            return upgradePrices[upgrade];
        }
        set
        {
            upgradePrices[upgrade] = value;
        }
    }

    public int NextUpgradePrice
    {
        get
        {
            // Looks one level ahead; with 6 entries and upgrade 5 this returns 0 because index 6
            // is past the end.
            if (upgrade + 1 >= upgradePrices.Length)
            {
                return 0;
            }
            return upgradePrices[upgrade+1];
        }
    }

    public int UpgradePriceOfUsed
    {
        get
        {
            // Amount already spent: adds entries 1 through upgrade, so entry 0 is never counted.
            return GetUpgradePrice(0, upgrade);
        }
    }

    public int UpgradePriceOfCurrentToMax
    {
        get
        {
            // Cost to finish upgrading, summing entries upgrade+1 through UPGRADE_MAX, so
            // upgradePrices needs UPGRADE_MAX+1 entries.
            return GetUpgradePrice(upgrade, UPGRADE_MAX);
        }
    }

    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    public int AtkBasic
    {
        get { return atk; }
        set { atk = value; }
    }

    /// <summary>
    /// Example: atk 40, atkGrow 10 and upgrade 3 give 70; the setter changes only the base value.
    /// </summary>
    public int Atk
    {
        get { return atk + upgrade * atkGrow; }
        set { atk = value; }
    }

    public int AtkMax
    {
        get { return atk + UPGRADE_MAX * atkGrow; }
    }

    public int DepBasic
    {
        get { return dep; }
        set { dep = value; }
    }

    public int Dep
    {
        get { return dep + upgrade * depGrow; }
        set { dep = value; }
    }

    public int DepMax
    {
        get { return dep + UPGRADE_MAX * depGrow; }
        set { dep = value; }
    }

    public int HpBasic
    {
        get { return hp; }
        set { hp = value; }
    }

    public int Hp
    {
        get { return hp + upgrade * hpGrow; }
        set { hp = value; }
    }

    public int HpMax
    {
        get { return hp + UPGRADE_MAX * hpGrow; }
        set { hp = value; }
    }

    public int AtkGrow
    {
        get { return atkGrow; }
        set { atkGrow = value; }
    }

    public int DepGrow
    {
        get { return depGrow; }
        set { depGrow = value; }
    }

    public int HpGrow
    {
        get { return hpGrow; }
        set { hpGrow = value; }
    }

    public int Upgrade
    {
        get { return upgrade; }
        set { upgrade = value; }
    }

    public int[] WeaponIds
    {
        get { return weaponIds; }
        set { weaponIds = value; }
    }

    /// <summary>
    /// Only id and the saved level are set here, with level 0 if nothing was saved; stats, prices
    /// and weapon ids come from the setters.
    /// </summary>
    public PlaneData(int id)
    {
        this.id = id;
        upgrade = PlayerPrefs.GetInt("Plane|" + id + "|Upgrade", 0);
    }

    /// <summary>
    /// Raises the level by one and saves it; at UPGRADE_MAX it returns false without saving.
    /// </summary>
    public bool UpgradePlane()
    {
        if (upgrade >= UPGRADE_MAX)
        {
            return false;
        }

        upgrade++;
        PlayerPrefs.SetInt("Plane|" + id + "|Upgrade", upgrade);
        return true;
    }
	
	/// <summary>
	/// Refuses to lower the level; a higher value is clamped to 0 through UPGRADE_MAX before
	/// saving, so 9 becomes 5.
	/// </summary>
	public bool UpgradePlane(int upgrade)
    {
		if (upgrade < this.upgrade)
		{
			return false;
		}
        this.upgrade = Mathf.Clamp(upgrade, 0, UPGRADE_MAX);
        PlayerPrefs.SetInt("Plane|" + id + "|Upgrade", this.upgrade);
        return true;
    }
	
	/// <summary>
	/// Writes only the saved value and leaves the in-memory upgrade unchanged, so the change shows
	/// when a PlaneData is next built for this id.
	/// </summary>
	public void ResetUpgradePlane(int upgrade)
    {
        PlayerPrefs.SetInt("Plane|" + id + "|Upgrade", upgrade);
    }

    /// <summary>
    /// Adds prices for levels fromLevel+1 through toLevel, treating fromLevel as already owned;
    /// equal levels give 0.
    /// </summary>
    public int GetUpgradePrice(int fromLevel, int toLevel)
    {
        int price = 0;
        for (int i = fromLevel + 1; i <= toLevel; i++)
        {
            price += upgradePrices[i];
        }
        return price;
    }

    /// <summary>
    /// Maps a slot index through weaponIds into the shared weapons table.
    /// </summary>
    public Weapon PlaneWeapon(int weaponIndex)
    {
        if (weaponIndex >= weaponIds.Length)
        {
            Debug.Log("out range weaponIndex = " + weaponIndex);
        }
        return weapons[weaponIds[weaponIndex]];
    }

    public static PlaneData GetInstance(int planeType)
    {
        // On the first request this stores the object from Data.PlaneDatas in the cache; later
        // calls return that same object.
        if (planes[planeType] == null)
        {
            planes[planeType] = Data.PlaneDatas[planeType];
        }
        return planes[planeType];
    }

    public void Print()
    {
        Debug.Log("Plane >> id = " + id + ", atk = " + atk + ", dep = " + dep + ", hp = " + hp + ", price = " + price);
    }
}
