/*
 * Cycles through registered WeaponGroups, one shown at a time. FixedUpdate first counts down
 * waitChangeClock, then shows nextGroupIndex when it differs or the timer is stopped. It then
 * counts down the shown group's time. When that runs out, it hides the group and schedules the
 * following one after that group's waitTime. changeClock of -1 marks a stopped timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponManager : MonoBehaviour {

    public int groupCount;
    public enum ChangeMode
    {
        WithTime, WithLife
    }
    public ChangeMode changeMode;

    [System.NonSerialized]
    public int groupIndex = -1;
    [System.NonSerialized]
    public int nextGroupIndex;

    Dictionary<int, WeaponGroup> weaponGroups = new Dictionary<int, WeaponGroup>();
    public Dictionary<int, WeaponGroup> WeaponGroups
    {
        get{
            return weaponGroups;
        }
        set{
            weaponGroups = value;
        }
    }
    

	private float changeClock;
	
    /// <summary>
    /// Delay before nextGroupIndex is shown. Because the check is &gt;= 0, a value of 0 still waits
    /// one tick.
    /// </summary>
    float waitChangeClock;

    void FixedUpdate()
    {
        if (waitChangeClock >= 0)
        {
            waitChangeClock -= Time.deltaTime;
            return;
        }
        // groupIndex starts at -1, so the first pass after the wait shows nextGroupIndex. A stopped
        // timer shows it too: a single group follows itself.
        if (nextGroupIndex != groupIndex || changeClock == -1) ChangeWeaponGroup(nextGroupIndex);

        // If ChangeWeaponGroup(int) found no matching key, changeClock stays -1 and the show call
        // repeats each tick.
        if (changeClock == -1) return;
		
        if (changeClock >= 0)
        {
            changeClock -= Time.deltaTime;
            return;
        }
        // Stopping the timer before scheduling makes the next pass re-show the group, even when
        // the cycle returns to the same index.
        changeClock = -1;
        ChangeWeaponGroup();
    }

    public void AddWeaponGroup(int groupId, WeaponGroup weaponGroup)
    {
        int key;
        // A duplicate groupId is stored under the lowest free key, e.g. keys {0,1} plus another 1
        // goes to key 2, a second 1 after a lone 1 to key 0.
        if(weaponGroups.ContainsKey(groupId)) key = 0;
        else key = groupId;
        while(weaponGroups.ContainsKey(key)) key++;
        weaponGroups.Add(key, weaponGroup);
    }

    void SetNextWeapon(int nextId, float waitTime)
    {
        SetVisiableOfWeaponGroup(groupIndex, false);
        nextGroupIndex = nextId;
        waitChangeClock = waitTime;
    }

    public void ChangeWeaponGroup()
    {
        // Steps to the next key in order and wraps; for example, with 3 groups and current index 2
        // the next is 0. The next group's waitTime becomes the delay.
        var nextId = groupIndex;
        if (weaponGroups.Count == 0) nextId = 0;
        else nextId = (groupIndex + 1) % weaponGroups.Count;
        SetNextWeapon(nextId, weaponGroups[nextId].waitTime);
    }
    /// <summary>
    /// Hides every other group, then shows the matching one and loads its time into changeClock.
    /// </summary>
    public void ChangeWeaponGroup(int groupIndex)
    {
        this.groupIndex = groupIndex;

        WeaponGroup weaponGroup;
        WeaponGroup next = null;

        foreach (var key in weaponGroups.Keys)
        {
            if (!weaponGroups.TryGetValue(key, out weaponGroup))
            {
                continue;
            }
            if (groupIndex == key)
            {
                changeClock = weaponGroup.time;
                next = weaponGroup;
            }
            else
            {
                weaponGroup.SetVisiable(false);
            }
        }
        if (next != null)
        {
            next.SetVisiable(true);
        }
    }

    void SetVisiableOfWeaponGroup(int groupIndex, bool isVisiable)
	{
        WeaponGroup weaponGroup;
        if (!weaponGroups.TryGetValue(groupIndex, out weaponGroup))
        {
            return;
        }
        
        // Only a shown group restarts the change timer; hiding leaves changeClock as it is.
        if(isVisiable)
            changeClock = weaponGroup.time;
        weaponGroup.SetVisiable(isVisiable);
    }

    void EnableCurrentWeaponGroup()
    {
        WeaponGroup weaponGroup;
        if (weaponGroups.TryGetValue(groupIndex, out weaponGroup) && weaponGroup)
            weaponGroup.SetVisiable(true);
    }

    void OnEnable()
    {
        // Re-showing on enable restores the current group hidden by OnDisable.
        EnableCurrentWeaponGroup();
    }

    void OnDisable()
    {
        foreach (var item in weaponGroups.Values)
        {
            item.SetVisiable(false);
        }
    }
}
