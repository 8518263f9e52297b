/*
 * An NcEffectBehaviour subclass whose Unity message methods all have empty bodies.
 */
using UnityEngine;

public class EffectScriptSample : NcEffectBehaviour
{
    // Use this for initialization
	void Awake () {
	
	}
    void Start()
    {

    }

	void Update () {
	
	}
    void FixedUpdate()
    {

    }

    public void LateUpdate()
    {

    }

    void OnDrawGizmos()
    {

    }
}
