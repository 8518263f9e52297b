/*
 * Drops gold from a Limb as damage builds up and runs a repeating timed event. After eventDelay
 * seconds, the linked scripts are disabled, the Lid child slides forward 1.5 units and a lower
 * damage threshold applies. After eventDuration seconds, RemoveEvent reverses all three and the
 * delay restarts. The two clocks use NaN to mean stopped, and only one of them counts at a time.
 */
using UnityEngine;

[RequireComponent(typeof(Limb))]
public class LimbShip : MonoBehaviour
{

    public GameObject shipLimb;
    public float damageEveryGold = 500;
    public float damageEveryGoldOnEvent = 100;
    public float eventDelay = 10;
    public float eventDuration = 5;
    public MonoBehaviour[] linkScripts;

    Limb limb;
    Transform lid;
    Vector3 lidDefPos;
    float eventDelayClock;
    float eventDurationClock;
    float damageCounter;
    float currentDamageEveryGold;

    void OnEnable()
    {
        // An event cut short by a disable ends first, so the linked scripts come back and the lid
        // closes before the clocks restart.
        if (lid && !float.IsNaN(eventDurationClock))
        {
            RemoveEvent();
        }
        limb = GetComponent<Limb>();
        // The lid's local position here is the closed position that both tweens work from.
        lid = shipLimb.transform.FindChild("Lid");
        lidDefPos = lid.localPosition;

        eventDelayClock = eventDelay;
        eventDurationClock = float.NaN;
        SetDamageEveryGold(damageEveryGold);

        // OnDisable removes this subscription again, so each enable leaves exactly one handler.
        limb.OnHurt += OnHurt;
    }

    void OnDisable()
    {
        if (limb)
        {
            limb.OnHurt -= OnHurt;
        }
    }

    void OnHurt(float damage)
    {
        // With a threshold of 500, the first hit finds the counter at 0, drops a gold and sets it
        // to 500. Hits of 200 then bring it to 300, 100 and -100, and the next hit drops a gold
        // and refills it. The damage of a hit that drops gold is not counted.
        if (damageCounter > 0)
        {
            damageCounter -= damage;
        }
        else
        {
            damageCounter = currentDamageEveryGold;
            Item.DropGold(1, 1, transform.position);
        }
    }

    void SetDamageEveryGold(float damageEveryGold)
    {
        // Clamping keeps a partly spent counter within the new threshold: 350 left with a switch
        // to 100 becomes 100.
        damageCounter = Mathf.Min(damageCounter, damageEveryGold);
        currentDamageEveryGold = damageEveryGold;
    }

	void FixedUpdate()
	{
	    // The delay clock runs first, so a duration started this tick is already decremented in
	    // the same step.
	    UpdateEventDelay();
        UpdateEventDuration();
	}

    void UpdateEventDelay()
    {
        if (float.IsNaN(eventDelayClock))
        {
            return;
        }

        if (eventDelayClock > 0)
        {
            eventDelayClock -= Time.deltaTime;
        }
        else
        {
            SetEvent();
            eventDelayClock = float.NaN;
        }
    }

    void SetEvent()
    {
        eventDurationClock = eventDuration;

        foreach (MonoBehaviour link in linkScripts)
        {
            link.enabled = false;
        }

        // Without a lid, the event still disables the linked scripts but skips the tween and keeps
        // the normal threshold.
        if (!lid)
        {
            return;
        }

        // AddMissingComponent reuses the lid's tween, so opening and closing drive the same
        // component.
        TweenPosition tween = NGUITools.AddMissingComponent<TweenPosition>(lid.gameObject);
        tween.from = lidDefPos;
        tween.to = lidDefPos + Vector3.forward * 1.5f;
        tween.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);
        tween.ResetToBeginning();
        tween.enabled = true;

        SetDamageEveryGold(damageEveryGoldOnEvent);
    }

    void RemoveEvent()
    {
        foreach (MonoBehaviour link in linkScripts)
        {
            link.enabled = true;
        }

        eventDurationClock = float.NaN;
        eventDelayClock = eventDelay;

        TweenPosition tween = NGUITools.AddMissingComponent<TweenPosition>(lid.gameObject);
        tween.from = lidDefPos + Vector3.forward * 1.5f;
        tween.to = lidDefPos;
        tween.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);
        tween.ResetToBeginning();
        tween.enabled = true;

        SetDamageEveryGold(damageEveryGold);
    }

    void UpdateEventDuration()
    {
        if (float.IsNaN(eventDurationClock))
        {
            return;
        }

        if (eventDurationClock > 0)
        {
            eventDurationClock -= Time.deltaTime;
        }
        else
        {
            eventDurationClock = float.NaN;
            RemoveEvent();
        }
    }
}
