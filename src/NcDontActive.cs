using UnityEngine;

//	파티클 뿌릴때 액티브 체크 조정용
public class NcDontActive : NcEffectBehaviour
{
    /// <summary>
    /// The object turns itself off on Awake and on every enable, so activating it never sticks.
    /// </summary>
    void Awake()
	{	
		gameObject.active = false;
	}

	void OnEnable()
	{
		gameObject.active = false;
	}
}
