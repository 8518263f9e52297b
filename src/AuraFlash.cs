/*
 * Runs three phases after each enable, spin-and-grow, tint pulse, then fade, each on its own Index
 * timer; state advances once the current timer's IsBusy returns true.
 */
using UnityEngine;

public class AuraFlash : MonoBehaviour {
	public float enableTime;
	public float stayTime;
	public float disableTime;

	Index enableIndex;
	Index stayIndex;
	Index disableIndex;
	int state;

	void OnEnable() {
		state = 0;
		enableIndex = new Index(0f, enableTime);
		stayIndex = new Index(0f, stayTime);
		disableIndex = new Index(0f, disableTime);
	}

	void FixedUpdate() {
		switch(state) {
		case 0:
			float progress = enableIndex.LackTime();
			// Rotation and scale share progress: at 0.5 the object turns 180 degrees and scales to
			// 1.5.
			transform.eulerAngles = Vector3.up * progress * 360f;
			transform.localScale = Vector3.one * progress * 3f;
			if(enableIndex.IsBusy()) {
				state = 1;
			}
			enableIndex.ToChange(Time.deltaTime);
			break;
		case 1:
			progress = stayIndex.LackTime();
			// Brightness spans 0.5 to 1 as progress runs 0 to 1.
			Color color = Color.white * (progress * 0.5f + 0.5f);
			renderer.material.SetColor("_TintColor", color);
			if(stayIndex.IsBusy()) {
				state = 2;
			}
			stayIndex.ToChange(Time.deltaTime);
			break;
		case 2:
			// The fade-out phase has no following state. The object is never hidden here; OnEnable
			// starts again from the grow phase.
			renderer.material.SetColor("_TintColor", Color.white * disableIndex.SurplusTime());
			disableIndex.ToChange(Time.deltaTime);
			break;
		}
	}
}
