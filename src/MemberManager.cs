/*
 * Pools instances of Resources prefabs, each loaded from path plus a member name, as children of
 * named branch objects under one root object. A prefab is loaded once and then cached. AddMember
 * first reactivates an inactive child with the same name and only instantiates when none is found.
 * Hiding a member just deactivates it, which leaves it for later reuse. Keepers are instances
 * named name|key and are found again whether active or not. Byte keys map to member names for the
 * keyed overloads. Branch names carry a child count that GetBranch and DestoryBranchs rewrite.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MemberManager {

	/// <summary>
	/// Joins a name to a key in keeper names, and a branch name to its child count, as in
	/// "enemy|3".
	/// </summary>
	public static char SEPARATOR = '|';

	/// <summary>
	/// Root object of this manager; GetBranch parents new branches under it.
	/// </summary>
	public Transform kind;
	
	private MemberManager(){}
	
	public MemberManager(string kindName, string memberPath){
		kind = new GameObject(kindName).transform;
		this.path = memberPath;
	}
	
	/// <summary>
	/// Places the root under father, at father's world position.
	/// </summary>
	public MemberManager(string kindName, string memberPath, Transform father){
		kind = new GameObject(kindName).transform;
		this.path = memberPath;
		kind.parent = father;
		kind.position = father.position;
	}
	
	public MemberManager(string kindName, string memberPath, byte[] memberKeys, string[] memberNames){
		kind = new GameObject(kindName).transform;
		this.path = memberPath;
		
		// Only the first len pairs are used, so surplus keys or names are ignored. A repeated key
		// makes Dictionary.Add throw.
		int len = Mathf.Min(memberKeys.Length, memberNames.Length);
		for(int i=0; i<len; i++){
			this.memberNames.Add(memberKeys[i], memberNames[i]);
		}
	}
	
	
	/// <summary>
	/// False once the root object is destroyed, because Unity's overloaded comparison then treats
	/// it as null, or when path is null or empty.
	/// </summary>
	public bool Valid{get{
		return kind != null && !string.IsNullOrEmpty(path);
	}}
	
	/// <summary>
	/// Forgets the byte-key names and the branch references, but destroys no GameObjects and keeps
	/// the prefab cache. After this, GetBranch creates fresh branch objects for the same names.
	/// </summary>
	public void Free(bool loadScene){

		memberNames.Clear();
		branchs.Clear();
	}

	
	/// <summary>
	/// prefab的位置路径或者预制体路径
	/// </summary>
	public string Path{get{
		return path;
	}}
	
	//快速填充类
	public GameObject AddMember(string name){
		// A new instance takes the prefab's own stored position and rotation.
		GameObject prefabs = GetMemberPrefabs(name);
		return AddMember(name, prefabs.transform.position, prefabs.transform.rotation);
	}
	
	public GameObject AddMember(string name, Vector3 position, Quaternion rotation){
		// Reuse comes first: an inactive child of kind with this exact name is reactivated and
		// moved instead of a new copy being made.
		GameObject go = ShowMember(name, kind);
		if(!go){
			GameObject prefabs = GetMemberPrefabs(name);
			go = CreateMember(prefabs, kind, position, rotation); 
		}else{
			go.transform.position = position;
			go.transform.rotation = rotation;
		}
		return go;
	}

	/// <summary>
	/// Always instantiates a new copy without reuse; a failed load is not cached, so later calls
	/// for that name load again.
	/// </summary>
	public T AddMember<T>(string name) where T : Component{
		GameObject prefabs;
		if(!memberPrefabs.TryGetValue(name, out prefabs)){
			prefabs = Resources.Load(path + name) as GameObject;
			if(prefabs) memberPrefabs.Add(name, prefabs);
		}
		GameObject go = UnityEngine.Object.Instantiate(prefabs) as GameObject;
		go.transform.parent = kind;
		return go.GetComponent<T>();
	}
	
	public GameObject AddMember(string name, string branchName){
		tempBranch = GetBranch(branchName);
		GameObject go = ShowMember(name, tempBranch);
		if(!go){
			GameObject prefabs = GetMemberPrefabs(name);
			go = CreateMember(prefabs, tempBranch);
		}
		return go;
	}
	
	public GameObject AddMember(string name, string branchName, Vector3 position, Quaternion rotation){
		Transform branch = GetBranch(branchName);
		return AddMember(name, branch, position, rotation);
	}
	
	public GameObject AddMember(byte nameKey, string branchName, Vector3 position, Quaternion rotation){
		// On a miss, TryGetValue sets tempName to null, which is what the check below relies on.
		memberNames.TryGetValue(nameKey, out tempName);
		if(tempName == null){
			return null;
		}		
		Transform branch = GetBranch(branchName);
		return AddMember(tempName, branch, position, rotation);
	}
	
	public GameObject AddMember(GameObject source, string name, string branchName, Vector3 position, Quaternion rotation){
		Transform branch = GetBranch(branchName);
		return AddMember(source, name, branch, position, rotation);
	}
	public GameObject AddMember(GameObject source, string name, Transform branch, Vector3 position, Quaternion rotation){
		// GetMember returns an inactive same-named child without activating it, so the reuse path
		// calls SetActiveRecursively itself.
		GameObject go = GetMember(name, branch);
		if(!go){
			go = CreateMember(source, branch, position, rotation);
		}else{
			go.transform.position = position;
			go.transform.rotation = rotation;
			go.SetActiveRecursively(true);
		}
		return go;
	}
	
	public GameObject AddMember(byte nameKey, string branchName, Vector3 position){
		memberNames.TryGetValue(nameKey, out tempName);
		if(tempName == null){
			return null;
		}		
		Transform branch = GetBranch(branchName);
		return AddMember(tempName, branch, position);
	}
	
	public GameObject AddMember(byte nameKey, Transform branch, Vector3 position, Quaternion rotation){
		memberNames.TryGetValue(nameKey, out tempName);
		if(tempName == null){
			return null;
		}		
		return AddMember(tempName, branch, position, rotation); 
	}
	
	public GameObject AddMember(string name, Transform branch, Vector3 position){
		GameObject go = ShowMember(name, branch);
		if(!go){
			GameObject prefabs = GetMemberPrefabs(name);
			// A new instance keeps the prefab's rotation; a reused one keeps whatever rotation it
			// already had.
			go = CreateMember(prefabs, branch, position, prefabs.transform.rotation); 
		}else{
			go.transform.position = position;
		}
		return go;
	}
	
	public GameObject AddMember(byte nameKey, Transform branch, Vector3 position){
		memberNames.TryGetValue(nameKey, out tempName);
		if(tempName == null){
			return null;
		}
		return AddMember(tempName, branch, position);
	}   
	
	public GameObject AddMember(string name, string branchName, Vector3 position){
		Transform branch = GetBranch(branchName);
		// The position is set after either reuse or creation, so both paths end up at the same
		// spot.
		GameObject memeber = AddMember(name, branch);
		memeber.transform.position = position;
		return memeber;
	}   
	
	public GameObject AddMember(string name, Vector3 position, Quaternion rotation, Transform father){
		// Skips reuse: this always instantiates, at the given pose under father, loading the
		// prefab by name.
		return CreateMember(name, father, position, rotation); 
	}
	
	public GameObject AddMember(string name, Transform branch, Vector3 position, Quaternion rotation){
		GameObject go = ShowMember(name, branch);
		if(!go){
			GameObject prefabs = GetMemberPrefabs(name);
			go = CreateMember(prefabs, branch, position, rotation); 
		}else{
			go.transform.position = position;
			go.transform.rotation = rotation;
		}
		return go;
	}
	
	public GameObject AddMember(string name, Transform branch){
		GameObject go = ShowMember(name, branch);
		if(!go){
			GameObject prefabs = GetMemberPrefabs(name);
			go = CreateMember(prefabs, branch); 
		}
		return go;
	}
	
	public GameObject AddKeeper(string name, string key, Transform branch, Vector3 position, Quaternion rotation){
		GameObject go = AddKeeper(name, key, branch);
		if(!go){
			return null;
		}
		go.transform.position = position;
		go.transform.rotation = rotation;
		return go;
	}
	
	public GameObject AddKeeper(GameObject source, string key, string branchKey){
		tempBranch = GetBranch(branchKey);
		return AddKeeper(source, key, tempBranch);
	}
	
	public GameObject AddKeeper(GameObject source, string key, Transform branch){
		if(!source) return null;
		// Matches the exact name source.name|key. A match is activated if needed and returned
		// instead of a new copy.
		if(ShowKeeper(source.name, key, branch, out tempMember)){
			return tempMember;
		}
		return CreateKeeper(source, key, branch);
	}
	
	public GameObject AddKeeper(GameObject source, string key, Transform branch, Vector3 position, Quaternion rotation){
		if(!source) return null;
		
		GameObject target = AddKeeper(source, key, branch);
		if(!target) return null;
		
		target.transform.position = position;
		target.transform.rotation = rotation;
		
		return target;
	}
	
	public GameObject AddKeeper(string name, string key, string branchKey, Vector3 position, Quaternion rotation){
		
		Transform branch = GetBranch(branchKey);
		
		GameObject go =	AddKeeper(name, key, branch);
		go.transform.position = position;
		go.transform.rotation = rotation;
		return go;
	}
	
	public GameObject GetKeeper(string name, string key, string branchKey){
		Transform branch = GetBranch(branchKey);
		// Keeper names match exactly: name "tower" with key "7" finds only a child called
		// "tower|7". GetBranch runs first, so it may create the branch and it renames the branch
		// with its current count.
		string memberName = name + SEPARATOR + key;
		
		if(!branch) return null;
		foreach(Transform child in branch){
			if(child.name == memberName){
				return child.gameObject;
			}
		}
		return null;
	}
	
	public GameObject GetKeeper(byte nameKey, string key, Transform branch){
		memberNames.TryGetValue(nameKey, out tempName);
		return GetKeeper(tempName, key, branch);
	}
	
	public GameObject GetKeeper(string name, Transform branch){
		// Prefix match on "name|" that returns the first child for any key, active or not.
		string key = name + SEPARATOR;
		if(!branch) return null;
		foreach(Transform child in branch){
			if(child.name.StartsWith(key)){
				return child.gameObject;
			}
		}
		return null;
	}	
	
	public GameObject GetKeeper(string name, string key, Transform branch){
		string memberName = name + SEPARATOR + key;
		if(!branch) return null;
		foreach(Transform child in branch){
			if(child.name == memberName){
				return child.gameObject;
			}
		}
		return null;
	}

	public GameObject AddKeeper(string name, string key, Transform branch, Vector3 position){
	
		GameObject go = AddKeeper(name, key, branch);
		go.transform.position = position;
		return go;
	}
	
	/// <summary>
	/// If nameKey is unknown, tempName is null, so the search runs for "|key" and CreateKeeper then
	/// returns null for the empty name.
	/// </summary>
	public GameObject AddKeeper(byte nameKey, string key, string branchName){
		memberNames.TryGetValue(nameKey, out tempName);
		Transform branch = GetBranch(branchName);
		GameObject go = AddKeeper(tempName, key, branch);		
		return go;
	}
	
	public GameObject AddKeeper(byte nameKey, string key, Transform branch){
		
		memberNames.TryGetValue(nameKey, out tempName);
		GameObject go = AddKeeper(tempName, key, branch);
		// Resets the local position so the keeper sits at the branch's origin.
		go.transform.localPosition = Vector3.zero;		
		return go;
	}
	
	public GameObject AddKeeper(byte nameKey, string key, string branchName, Vector3 position){
	
		memberNames.TryGetValue(nameKey, out tempName);
		Transform branch = GetBranch(branchName);
		GameObject go = AddKeeper(tempName, key, branch);
		if(go) go.transform.position = position;
		return go;
	}

	public GameObject AddKeeper(string name, string key, string branchName, Vector3 position){
	
		Transform branch = GetBranch(branchName);		
		GameObject go = AddKeeper(name, key, branch);
		go.transform.position = position;		
		return go;
	}

	public GameObject AddKeeper(string name, string key, Transform branch){
	
		// An existing keeper is reactivated if needed and returned as is; only a missing one is
		// created.
		GameObject go = ShowKeeper((name + SEPARATOR + key), branch);
		if(!go){
			go = CreateKeeper(name, key, branch);
		}
		return go;
	}
	
	public GameObject CreateKeeper(UnityEngine.Object source, string key, Transform branch){
		return CreateKeeper(source, source.name, key, branch);
	}
	
	public GameObject CreateKeeper(UnityEngine.Object source, string name, string key, Transform branch){
		// CreateMember names the copy after source, and it is then renamed to name|key. If source
		// is null, go is null, so the rename throws, the exception is logged and null is returned.
		GameObject go = CreateMember(source, branch);
		
		try{
			go.name = name + SEPARATOR + key;
		}catch(Exception ex){
			Debug.Log(ex.ToString());
		}
		
		return go;
	}
	
	public GameObject CreateKeeper(string name, string key, Transform branch){
		// A null or empty name returns null before any Resources lookup.
		if(string.IsNullOrEmpty(name)){
			return null;
		}
		
		GameObject prefabs = GetMemberPrefabs(name);
		
		GameObject go = CreateMember(prefabs, branch);
		
		try{
			go.name = name + SEPARATOR + key;
		}catch(Exception ex){
			Debug.Log(ex.ToString());
		}
		
		return go;
	}
	
	
	/// <summary>
	/// Returns the first inactive child of any name, reactivated together with its descendants.
	/// </summary>
	public GameObject ShowMember(Transform branch){
		foreach(Transform child in branch){				
			if(!child.gameObject.active){					
				child.gameObject.SetActiveRecursively(true);
				return child.gameObject;
			}
		}
		return null;
	}
	
	public GameObject ShowMember(string name, Transform branch){
		if(!branch){
			return null;
		}
		
		
		foreach(Transform child in branch){				
			// Only inactive children count; an active child with the same name is in use and is
			// skipped.
			if(!child.gameObject.active && child.name == name){					
				child.gameObject.SetActiveRecursively(true);
				return child.gameObject;
			}
		}
		return null;
	}
	
	public GameObject GetMember(string name, Transform branch){
		foreach(Transform child in branch){
			if(!child.gameObject.active && child.name == name){
				return child.gameObject;
			}
		}
		return null;
	}
	
	public bool HasActiveMember(){
		// Destroyed branches compare as null and are skipped. The first active child in any branch
		// ends the search.
		foreach(Transform branch in branchs.Values){
		
			if(!branch){
				continue;
			}
			
			Transform child;
			for(int i=0; i<branch.childCount; i++){
				child = branch.GetChild(i);
				
				if(!child){
					continue;
				}
				
				if(child.gameObject.active){
					return true;
				}
			}
		}
		return false;
	}
	
	public bool GetActiveMemeber(out GameObject member){
		// Runs the same scan as HasActiveMember but also hands back the active child it finds;
		// member is null whenever the result is false.
		foreach(Transform branch in branchs.Values){
		
			if(!branch){
				continue;
			}
			
			Transform child;
			for(int i=0; i<branch.childCount; i++){
				child = branch.GetChild(i);
				
				if(!child){
					continue;
				}
				
				if(child.gameObject.active){
					member = child.gameObject;
					return true;
				}
			}
		}
		member = null;
		return false;
	}
	
	
	public GameObject ShowKeeper(string name, Transform branch){
		if(!branch){
			return null;
		}
	
		foreach(Transform child in branch){
			// Unlike ShowMember, a keeper matches whether it is active or not, so each name|key
			// maps to one object.
			if(child.name == name){					
				if(!child.gameObject.active)
					child.gameObject.SetActiveRecursively(true);
				return child.gameObject;
			}
		}
		return null;
	}
	
	public bool ShowKeeper(string name, string key, Transform branch, out GameObject go){
		return ShowKeeper((name + SEPARATOR + key), branch, out go);
	}
	
	public bool ShowKeeper(string name, Transform branch, out GameObject go){
		if(!branch){
			go = null;
			return false;
		}
	
		foreach(Transform child in branch){
			
			if(child.name == name){					
				if(!child.gameObject.active)
					child.gameObject.SetActiveRecursively(true);
				go = child.gameObject;
				return true;
			}
		}
		
		go = null;
		return false;
	}
	
	public void DestoryBranchs(bool destoryAll){
		Transform child;
		int aliveCount;
		foreach(Transform branch in branchs.Values){
			if(!branch){
				Debug.Log("DestoryBranchs Clue = " + kind);
				continue;
			}
			
			// aliveCount starts at the full child count and drops once for each destroyed child: a
			// branch "bullets|5" with 2 inactive children and destoryAll false ends up named
			// "bullets|3".
			aliveCount = branch.childCount;
			// Destroy is deferred to the end of the frame, so childCount and the indices stay
			// fixed during the loop and every child is visited.
			for(int i=0; i<branch.childCount; i++){
				child = branch.GetChild(i);
				if(!child.gameObject.active || destoryAll){
					
					UnityEngine.Object.Destroy(child.gameObject);
					
					aliveCount--;
				}
			}
			
			UpdateChildCount(branch, aliveCount);
		}
	}
	
	/// <summary>
	/// A coroutine: MemberManager is not a MonoBehaviour, so a component has to start it, and the
	/// destroy pass runs after waitTime seconds.
	/// </summary>
	public System.Collections.IEnumerator WaitAndDestoryBranchs(float waitTime, bool destoryAll){
		yield return new WaitForSeconds(waitTime);
		DestoryBranchs(destoryAll);
	}
	
	public void DestoryMember(string name, Transform brach){
		// Destroys every child with exactly this name, active or hidden, and leaves the count in
		// the branch name as it was.
		for(int i=0; i<brach.childCount; i++){
			Transform child = brach.GetChild(i);
			if(child.name != name) continue;
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}
	
	public void DestoryBranch(Transform brach, bool destoryAll){
		// Keeps active children unless destoryAll is set; unlike DestoryBranchs, this leaves the
		// branch name unchanged.
		for(int i=0; i<brach.childCount; i++){
			Transform child = brach.GetChild(i);
			if(child.gameObject.active && !destoryAll) continue;
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}
	
	/// <summary>
	/// Deactivates each active child along with its descendants, which makes it available to
	/// ShowMember again. A missing or destroyed branch is ignored.
	/// </summary>
	public static void HideBranch(Transform branch){
		if(!branch){
			return;
		}
		
		Transform child;
		for(int i=0; i<branch.childCount; i++){
			child = branch.GetChild(i);
			if(!child.gameObject.active){
				continue;
			}
			child.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void HideBranchs(){
		foreach(Transform branch in branchs.Values){
			HideBranch(branch);
		}
	}
	
	public GameObject GetMemberPrefabs(string name){
		if(string.IsNullOrEmpty(name)){
			return null;
		}
	
		
		GameObject prefabs;
		// A cache hit skips Resources.Load. A failed load returns null without being cached, so
		// the next call tries again.
		if(!memberPrefabs.TryGetValue(name, out prefabs)){
			prefabs = Resources.Load(path + name) as GameObject;
			if(prefabs == null){
				return null;
			}
			memberPrefabs.Add(name, prefabs);
		}
		return prefabs;
	}
	
	public bool TryGetMemberPrefabs(out GameObject go, params string[] names){
		// Tries each name in order and returns the first prefab that loads; go is null when none
		// of them do.
		foreach(string name in names){
			if(TryGetMemberPrefabs(out go, name)){
				return true;
			}
		}
		go = null;
		return false;
	}
	
	public bool TryGetMemberPrefabs(out GameObject go, string name){
		if(!memberPrefabs.TryGetValue(name, out go)){
			go = Resources.Load(path + name) as GameObject;
			if(go == null){
				return false;
			}
			memberPrefabs.Add(name, go);
		}
		return true;
	}
	
	public void AddBranch(string name, Transform father){
		Transform branch;
		// Unlike GetBranch, a new branch goes under father and keeps its default position. An
		// existing branch is neither moved nor reparented.
		if(!branchs.TryGetValue(name, out branch)){
			branch = new GameObject(name).transform;
			branch.transform.parent = father;
			
			branchs.Add(name, branch);
		}
		// Renames the branch to name|childCount, for example "fx|0" for a new branch, while the
		// dictionary stays keyed by the bare name.
		branch.name = name + SEPARATOR + branch.childCount;
	}
	
	public Transform GetBranch(string name){
		Transform branch;
		if(!branchs.TryGetValue(name, out branch)){
			// The first request for a name creates the branch under kind; later requests return
			// the cached Transform.
			branch = new GameObject(name).transform;
			branch.transform.parent = kind;
			
			// branch 位置继承kind
			if(kind) branch.transform.position = kind.position;
			
			branchs.Add(name, branch);
		}
		if(branch){
			// The count is taken before the caller adds a member, so it trails that addition by
			// one.
			branch.name = name + SEPARATOR + branch.childCount;
		}else{
			// A cached branch that was destroyed compares as null; it is logged and still
			// returned.
			Debug.Log("GetBranch Error ! kind = " + kind + ", name = " + name);
		}
		
		return branch;
	}
	
	GameObject CreateMember(UnityEngine.Object source, Transform father){
		if(source == null){
			return null;
		}
		
		GameObject member = UnityEngine.Object.Instantiate(source) as GameObject;
		member.transform.parent = father;
		// Instantiate names the copy "X(Clone)". Restoring the source's name lets ShowMember and
		// GetMember find the copy again by name.
		member.name = source.name;
		return member;
	}
	
	GameObject CreateMember(string sourceName, Transform father, Vector3 position, Quaternion rotaion){
		GameObject source = GetMemberPrefabs(sourceName);
		
		// Instantiating at the pose and parenting afterwards keeps the given world position and
		// rotation.
		GameObject member = UnityEngine.Object.Instantiate(source, position, rotaion)as GameObject;
		member.transform.parent = father;
		member.name = source.name;
		return member;
	}
	
	GameObject CreateMember(GameObject source, Transform father, Vector3 position, Quaternion rotaion){
		GameObject go = CreateMember(source, father);
		if(go){
			go.transform.position = position;
			go.transform.rotation = rotaion;
		}
		return go;
	}
	
	GameObject CreateMember(UnityEngine.Object source, Transform father, Vector3 position, Quaternion rotaion){		
		// This overload keeps the name Instantiate gives, so name-based lookups do not match its
		// copies.
		GameObject member = UnityEngine.Object.Instantiate(source, position, rotaion) as GameObject;
		member.transform.parent = father;
		return member;
	}
	
	public static void UpdateChildCount(Transform self, int activeChildCount){
		// Keeps the text before the first SEPARATOR and appends the new count: "bullets|5" with 3
		// becomes "bullets|3".
		tempString = self.name.Split(SEPARATOR);
		self.name = tempString[0] + SEPARATOR + activeChildCount;
	}
	
	/// <summary>
	/// Prefix joined directly to each member name for Resources.Load, with no separator added.
	/// </summary>
	string path;
	
	/// <summary>
	/// Scratch values that the next call overwrites; the same applies to tempMember, tempName and
	/// tempString.
	/// </summary>
	Transform tempBranch;

	GameObject tempMember;

	string tempName = string.Empty;

	static string[] tempString;

	/// <summary>
	/// Maps a byte key to a member name for the nameKey overloads; only the four-argument
	/// constructor fills it.
	/// </summary>
	Dictionary<byte, string> memberNames = new Dictionary<byte, string>();

	/// <summary>
	/// Prefab cache by member name; Free leaves it intact.
	/// </summary>
	Dictionary<string, GameObject> memberPrefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Branch Transforms by bare name. Only Free removes entries, even after a branch has been
	/// destroyed.
	/// </summary>
	public Dictionary<string, Transform> branchs = new Dictionary<string, Transform>();
}
