/*
 * Holds weapon components that are shown or hidden together. Awake hides them and registers this
 * group with the WeaponManager on the same object, which reads time and waitTime to cycle groups.
 * SetVisiable toggles this component and each weapon's GameObject tree, skipping null entries.
 */
using UnityEngine;

public class WeaponGroup : MonoBehaviour
{
    public AnimationEvent animationEvent;

    public int groupId;
    public float time = 2f;
    public float waitTime = 0;
    public Component[] weapons;

    void Awake()
    {	
        SetVisiable(false);
        var wm = GetComponent<WeaponManager>();
        wm.AddWeaponGroup(groupId, this);
    }

    // Use this for initialization
    void Start()
    {

    }

    public void SetVisiable(bool isVisiable)
    {
        enabled = isVisiable;
        foreach(var w in weapons) {
			if(!w) continue;
			w.gameObject.SetActiveRecursively(isVisiable);
		}
    }
}
