/*
 * Searches this object and then each ancestor up to the root, and returns the first T found or
 * null.
 */
using UnityEngine;

public class GameScript : MonoBehaviour {

	public T GetComponentInFather<T>() where T : Component{
		
		Transform father = transform;
		
		T t = null;
		
		while(t == null && father != null){
			t = father.GetComponent<T>();
			father = father.parent;
		}
		
		return t;
	}

}
