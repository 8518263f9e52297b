/*
 * Declares an abstract MonoBehaviour base whose subclasses must implement Base-prefixed hooks for
 * awake, start, update, fixed update, enable, disable and destroy.
 */
using UnityEngine;

public abstract class AMonoBase : MonoBehaviour {

#region Abstract Methods
	protected abstract void OnBaseAwake();
	
	protected abstract void OnBaseStart();
	
	protected abstract void OnBaseUpdate();
	
	protected abstract void OnBaseFixedUpdate();
	
	protected abstract void OnBaseEnable();
	
	protected abstract void OnBaseDisable();
	
	protected abstract void OnBaseDestroy();
#endregion
}
