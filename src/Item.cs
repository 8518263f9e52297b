/*
 * Spawns item prefabs under one group transform per item name, and each group is parented to
 * grandfather. A byte key maps to a prefab name through names. AddItem first reuses an inactive
 * child of that name's group and only instantiates a new copy from Resources when none is free, so
 * an item that deactivates itself goes back into the pool. Free runs Tools.DestoryChirldrens on
 * every group and then forgets the groups and cached prefabs, so the next AddItem builds fresh
 * groups.
 */
using UnityEngine;
using System.Collections.Generic;

public class Item : MonoBehaviour {
    public static Item me;
    public const byte HEALTH=0;
    public const byte UPGRADER=1;
	public const byte MONEY=2;
    public const byte ANGER=3;
    
    public static Dictionary<byte,string> names=new Dictionary<byte, string>();
	public static Dictionary<string,GameObject> items=new Dictionary<string, GameObject>();
	public static Dictionary<string,Transform> fathers=new Dictionary<string, Transform>();
    public static Transform grandfather;
	
    void Awake () {
        me = this;
        grandfather = transform;
		// The tables are static and outlive the component, so only the first Awake fills names;
		// UPGRADER has no entry, so the byte overloads return null for it.
		if (names.Count==0) {
            names.Add(HEALTH,"Health");
            names.Add(MONEY,"money");
            names.Add(ANGER,"AngerAdder");
		}
    }
    #region SetItem
	//byte from name
	public static GameObject AddItem(byte key,Transform trans){
		string val;
		if(names.TryGetValue(key,out val)){
			return AddItem(val,trans);
		}
		return null;
	}
	public static GameObject AddItem(byte key,Vector3 position){
		string val;
		if(names.TryGetValue(key,out val)){
			return AddItem(val,position);
		}
		return null;
	}
	public static GameObject AddItem(byte key,Vector3 position,Quaternion rotation){
		string val;
		if(names.TryGetValue(key,out val)){
			return AddItem(val,position,rotation);
		}
		return null;
	}
    
	//Name
	public static GameObject AddItem(string name,Transform trans){
		return AddItem(name,trans.position,trans.rotation);
	}
	public static GameObject AddItem(string name,Vector3 position,Quaternion rotation){
		Transform father=GetFather(name);
		GameObject gameObject=ShowItem(father,position,rotation);
		if(gameObject){
			return gameObject;
		}else{
			GameObject item;
			// items is only read here; a name missing from it loads Prefabs/Item/ plus the name,
			// e.g. "money" for MONEY.
			if(!items.TryGetValue(name,out item)){
				item=Resources.Load("Prefabs/Item/"+name) as GameObject;
			}
			gameObject=GameObject.Instantiate(item,position,rotation) as GameObject;
			gameObject.transform.parent=father;
			return gameObject;
		}
	}
	public static GameObject AddItem(string name,Vector3 position){
		Transform father=GetFather(name);
		if (!father) {
			return null;
		}
		GameObject gameObject=ShowItem(father,position);
		if(gameObject){
			return gameObject;
		}else{
			GameObject item;
			if(!items.TryGetValue(name,out item)){
				item=Resources.Load("Prefabs/Item/"+name) as GameObject;
			}
			// A fresh copy keeps the prefab's own rotation, while a reused one keeps whatever
			// rotation it last had.
			gameObject=GameObject.Instantiate(item,position,item.transform.rotation) as GameObject;
			gameObject.transform.parent=father;
			return gameObject;
		}
	}
	
	/// <summary>
	/// Creates the group on the first use of a name and caches it, so each name has one group until
	/// Free clears fathers.
	/// </summary>
	static Transform GetFather(string name){
		Transform father;
		if(!fathers.TryGetValue(name,out father)){
			father=new GameObject(name).transform;
			father.name=name;
			father.parent=grandfather;
			fathers.Add(name,father);
		}
		return father;
	}
	/// <summary>
    /// 返回非显示状态 物件
    /// </summary>
	static GameObject ShowItem(Transform father,Vector3 position){
		
        Transform trans;
		// Returns the first inactive child in index order and reactivates its whole hierarchy, or
		// null when every child is active.
		for (int i=0; i<father.childCount; i++) {
			trans=father.GetChild(i);
			if(!trans.gameObject.active){
                trans.position=position;
                trans.gameObject.SetActiveRecursively(true);
				return trans.gameObject;
			}
		}
		return null;
	}
	/// <summary>
    /// 返回非显示状态 物件
    /// </summary>
	static GameObject ShowItem(Transform father,Vector3 position,Quaternion rotation){
		
        Transform trans;
		for (int i=0; i<father.childCount; i++) {
			trans=father.GetChild(i);
			if(!trans.gameObject.active){
                trans.position=position;
                trans.rotation=rotation;
                trans.gameObject.SetActiveRecursively(true);
				return trans.gameObject;
			}
		}
		return null;
	}
	/// <summary>
	/// Spawns num MONEY items at the same position, each through the pooled AddItem path; a num of
	/// zero or less spawns nothing.
	/// </summary>
	public static void DropGold(int num,int one,Vector3 position){
		for(int i=0;i<num;i++){
			AddItem(MONEY,position);
		}
	}

	public static Quaternion back=Quaternion.AngleAxis(180f,Vector3.up);		
	#endregion
	
	public static void Free(){		
		foreach (string item in fathers.Keys) {
			Transform father;
			if(fathers.TryGetValue(item,out father)){
					Tools.DestoryChirldrens(father);
			}
		}
        items.Clear();
        fathers.Clear();
	}
}
