/*
 * Links a Limb's events to a list of game objects. In Awake, each set flag subscribes one handler:
 * the enable event activates the objects, the disable event deactivates them, and the destroy
 * event destroys them, skipping null entries.
 */
using UnityEngine;

[RequireComponent(typeof(Limb))]
public class LimbBinder : MonoBehaviour
{
	
	public bool enableEvent;
	public bool displayEvent;		// enablable event
	public bool destoryEvent;		// enablable event

	public GameObject[] gameObjects;


	void Awake()
	{
		Limb limb = GetComponent<Limb>();
		
		if (enableEvent)
			limb.enableHanlder += EnableBindObjects;
		
		if (displayEvent)
			limb.disableHandler += DisableBindObjects;
		
		if (destoryEvent)
			limb.destoryHanlder += DestoryBindObjects;
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	#region ----------Public Func

	public void EnableBindObjects()
	{
		foreach (GameObject obj in gameObjects)
		{
			if (! obj)
				continue;
			
			obj.SetActiveRecursively(true);
		}
	}
	
	public void DisableBindObjects()
	{
		foreach (GameObject obj in gameObjects)
		{
			if (! obj)
				continue;
			
			obj.SetActiveRecursively(false);
		}
	}
	
	public void DestoryBindObjects(Limb limb)
	{
		foreach (GameObject obj in gameObjects)
		{
			if (! obj)
				continue;
			
			Destroy(obj);
		}
	}

	#endregion

}
