/*
 * Persists game progress in PlayerPrefs and copies it to and from static fields on MainScript and
 * Player. Keys enum values are stored under their names, integer keys under their digits, and
 * bools as the strings "True" or "False", which are parsed back with Convert.ToBoolean or
 * bool.Parse. FirstLoad runs Load once per session and Save writes the current fields. The
 * object-and-name overloads let a script build its own key from its string form plus a name.
 */
using System;

using UnityEngine;

public static class Record
{
	//record
	public enum Keys {
		Challenge_Unlock=0,
		WingPlane_Unlock=1,
		Rank0_Played=2,
		Rank1_Played=3,
		SkillNum=4,
		ShieldNum=5,
		OpenBossModeTip=6,
		GiftChance=7,
		GiftReceive=8,
		Gift2Visible=9,

		GiftStartDate=10,
		GiftEndDate=11,
		
		Parent=12,
		Son=13,
		FlashGift=14,
		EnableFlashGift=15,
		WizardPlane=16,
		WizardWing=17,
		WizardWingToggle=18,
		WizardPlaneToggle=19,
		NONE=20,
		TestDrive=21,
		DeadStage=22,
		WizardGiftR=23,
		LotterFree=24
	};
	/// <summary>
	/// These integers serve as PlayerPrefs keys, and money is also its own default, so with no
	/// saved value the player starts with 1000.
	/// </summary>
	public const int money=1000;
	private const int gameRank=2000;
	private const int passRank=8000;
	/// <summary>
	/// Base key for plane unlocks: index i is stored under 120+i, so index 3 uses key "123".
	/// </summary>
	private const int planeUnlock=120;
	
	/// <summary>
	/// Static, so FirstLoad runs Load at most once per session; a direct call to Load does not set
	/// it.
	/// </summary>
	static bool firstLoad=false;
	
	public static bool GiftChance{
		get{return Read(Keys.GiftChance,false);}
		set{Write(Keys.GiftChance,value);}
	}
	public static bool GiftReceive{
		get{return Read(Keys.GiftReceive,false);}
		set{Write(Keys.GiftReceive,value);}
	}
	public static bool Gift2Visible{
		get{return Read(Keys.Gift2Visible,true);}
		set{Write(Keys.Gift2Visible,value);}
	}
	
	internal static void FirstLoad ()
	{
		if(!firstLoad){
			Load();
			firstLoad=true;
		}
	}
	public static void SaveGiftWizard(){
		Write(Keys.WizardGiftR,MainScript.bigGiftWizard);
	}
	public static void LoadGiftWizard(){
		Read(Keys.WizardGiftR,ref MainScript.bigGiftWizard,MainScript.bigGiftWizard);
	}
	internal static void Save ()
	{
		Write(money,MainScript.money);
		Write(gameRank, MainScript.gameRank);
		
		Write(Keys.SkillNum,Player.skillNum);
		Write(Keys.ShieldNum,Player.shieldNum);
		Write(passRank, MainScript.passRank);
		Write(Keys.Parent,Player.planeType);
		Write(Keys.Son,Player.wingType);
		Write(Keys.FlashGift,MainScript.isFlashGift);
		Write(Keys.EnableFlashGift,MainScript.enableFlashGift);
		
		Write(Keys.WizardPlane,MainScript.playerWizardPlane);
		Write(Keys.WizardWing,MainScript.playerWizardWing);
		Write(Keys.WizardWingToggle,MainScript.playerWizardWingToggle);
		Write(Keys.WizardPlaneToggle,MainScript.playerWizardPlaneToggle);
		
		Write(Keys.LotterFree,MainScript.freeLottery);
		
		for (int i = 0; i < MainScript.planeUnlock.Length; i++) {
			Write(planeUnlock+i,MainScript.planeUnlock[i]);
		}
	}
	/// <summary>
	/// Each read falls back to the field's current value when nothing is stored, except money,
	/// which falls back to 1000, and gameRank, TestDrive and DeadStage, which fall back to 0.
	/// </summary>
	internal static void Load ()
	{	
		MainScript.money = ReadInt(money,money);
		MainScript.gameRank = ReadInt(gameRank);
		Read(Keys.Parent,ref Player.planeType,Player.planeType);
		Read(Keys.Son,ref Player.wingType,Player.wingType);
		
		Read(Keys.SkillNum,ref Player.skillNum,Player.skillNum);
		
		
		Read(Keys.ShieldNum,ref Player.shieldNum,Player.shieldNum);
		Read(Keys.FlashGift,ref MainScript.isFlashGift,MainScript.isFlashGift);
		MainScript.enableFlashGift = Read(Keys.EnableFlashGift,MainScript.enableFlashGift);
		Read(Keys.LotterFree,ref MainScript.freeLottery,MainScript.freeLottery);
		
		MainScript.passRank =ReadInt(passRank, MainScript.passRank);
		
		// These flags are stored as bool strings like the others and parsed here directly; a
		// stored string that is not bool text makes Convert.ToBoolean throw.
		MainScript.playerWizardPlane = Convert.ToBoolean(PlayerPrefs.GetString(Keys.WizardPlane+"",MainScript.playerWizardPlane+""));
		MainScript.playerWizardWing = Convert.ToBoolean(PlayerPrefs.GetString(Keys.WizardWing+"",MainScript.playerWizardWing+""));
		MainScript.playerWizardPlaneToggle = Convert.ToBoolean(PlayerPrefs.GetString(Keys.WizardPlaneToggle+"",MainScript.playerWizardPlaneToggle+""));
		MainScript.playerWizardWingToggle = Convert.ToBoolean(PlayerPrefs.GetString(Keys.WizardWingToggle+"",MainScript.playerWizardWingToggle+""));
		LoadGiftWizard();
		
		Read(Keys.TestDrive,ref MainScript.testDrive,0);
		Read(Keys.DeadStage,ref MainScript.lastDead,0);
		for (int i = 0; i < MainScript.planeUnlock.Length; i++) {
			MainScript.planeUnlock[i] = ReadInt(planeUnlock+i,MainScript.planeUnlock[i]);
		}
		LoadRanks();
	}
	/// <summary>
	/// Only fills empty slots, so ranks that already exist are kept; slot 0 gets the constructor
	/// that takes true.
	/// </summary>
	static void LoadRanks()
	{
		for (int i=0; i<MainScript.ranks.Length; i++) {
			if(MainScript.ranks[i]==null){
				if(i==0){
					MainScript.ranks[i]=new Rank(i,true);
				}else{
					MainScript.ranks[i]=new Rank(i);
				}
			}
		}
	}
	internal static void Clear (){
		// Removes every PlayerPrefs entry, including entries written by other scripts.
		PlayerPrefs.DeleteAll();
	}
	public static void Write (int key,int val){
		PlayerPrefs.SetInt(key+"",val);
	}
	public static void Write (Keys key,int val){
		PlayerPrefs.SetInt(key+"",val);
	}
	public static void Write(Keys key,string val){
		PlayerPrefs.SetString(key.ToString(), val);
	}
	public static void Write (Keys key,bool val){
		PlayerPrefs.SetString(key+"",val+"");
	}
	
	/// <summary>
	/// Each element gets its own key made of the key name, a bar and the index, e.g.
	/// "GiftChance|2".
	/// </summary>
	public static void WriteBoolArray(Keys key,bool[] bools){
		for (int i = 0; i < bools.Length; i++) {
			PlayerPrefs.SetString(key+ "|"+i,bools[i]+"");
		}
	}
	/// <summary>
	/// The key is the script's string form with name appended, and each write is logged.
	/// </summary>
	public static void Write(object script,string name,string value)
	{
		Debug.Log("Write script = "+script+", name = "+name+", value = "+value.ToString());
		PlayerPrefs.SetString(script+name,value);
	}
	
	public static void Write(object script,string name,int value)
	{
		Debug.Log("Write script = "+script+", name = "+name+", value = "+value.ToString());
		PlayerPrefs.SetInt(script+name,value);
	}
	
	public static void Write(object script,string name,bool value)
	{
		Write(script,name,value.ToString());
	}
	
	public static int ReadInt(int key){
		return PlayerPrefs.GetInt(key+"");
	}
	public static int ReadInt(int key, int def){
		return PlayerPrefs.GetInt(key+"",def);
	}
	/// <summary>
	/// Assigns through ref, so a static field can be loaded in one call with its own value as the
	/// default.
	/// </summary>
	public static void Read (Keys key,ref int source,int def)
	{
		source = PlayerPrefs.GetInt(key+"",def);
	}
	public static void Read (Keys key,ref bool source,bool def)
	{
		source = Convert.ToBoolean(PlayerPrefs.GetString(key+"",def+""));
	}
	public static bool Read (Keys key,bool def)
	{
		return Convert.ToBoolean(PlayerPrefs.GetString(key+"",def+""));
	}
	public static string Read (Keys key, string def){
		return PlayerPrefs.GetString(key.ToString(), def);
	}
	public static string Read(object script,string name,string value)
	{
		return PlayerPrefs.GetString(script+name,value);
	}
	public static int Read(object script,string name,int value)
	{
		return PlayerPrefs.GetInt(script+name,value);
	}
	/// <summary>
	/// The stored text must be True or False in any letter case, otherwise bool.Parse throws
	/// FormatException.
	/// </summary>
	public static bool Read(object script,string name,bool value)
	{
		return bool.Parse(Read(script,name,value.ToString()));
	}
}
