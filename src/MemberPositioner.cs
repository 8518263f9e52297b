/*
 * Caches each child's index by name at Awake, so lookups go straight to GetChild. If children are
 * added, removed or reordered later, the stored indices are stale. With duplicate names, the first
 * child wins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MemberPositioner : MonoBehaviour {
	
	public Dictionary<string, int> positioner = new Dictionary<string, int>();
	
	void Awake(){
		UpdatePositioner();
	}
	
	private void UpdatePositioner(){
		positioner.Clear();
		
		string name;
		for(int i=0; i<transform.childCount; i++){
			name = transform.GetChild(i).name;
			if(positioner.ContainsKey(name)){
				continue;
			}
			positioner.Add(name, i);
		}
	}
	
	public Transform GetMember(string name){
		try{
			// A missing name throws KeyNotFoundException, which is logged and turned into null.
			return transform.GetChild(positioner[name]);
		}catch(Exception ex){
			Debug.Log("GetMember name = " + name);
			Debug.Log(ex.ToString());
		}
		return null;
	}
	
	public Transform GetMember(params string[] names){
		foreach(string name in names){
			if(positioner.ContainsKey(name)){
				return transform.GetChild(positioner[name]);
			}
		}
		return null;
	}
	
}
