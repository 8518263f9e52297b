using UnityEngine;
using System;

/// <summary>
/// Frame animation over a texture sheet of columns x rows cells (frame 0 top left, row by row) on
/// its renderer. On enable it waits waitTime, then shows frame after frame, frame i for delays[i]
/// (the last entry for the rest), then hides itself for the effect pool and raises onFrameEnd.
/// </summary>
public class Slide : MonoBehaviour {

	public int columns = 4;
	public int rows = 4;
	public int frameCount = 16;
	public float waitTime;
	public float[] delays = new float[] { 0.05f };

	public Action onFirstUpdate;
	public Action onWaitFinish;
	public Action onFrameEnd;

	bool isFirst;
	float clock;
	int frame;		// -1 while waiting

	void OnEnable () {
		isFirst = true;
		clock = waitTime;
		frame = -1;
		InitTextureScale ();
		SetFrame (0);
	}

	/// <summary>
	/// Shows one cell of the sheet.
	/// </summary>
	public void InitTextureScale () {
		if (renderer) {
			renderer.material.mainTextureScale = new Vector2 (1f / columns, 1f / rows);
		}
	}

	void SetFrame (int i) {
		if (renderer) {
			renderer.material.mainTextureOffset = new Vector2 ((float) (i % columns) / columns, 1f - (float) (i / columns + 1) / rows);
		}
	}

	void OnEvent (Action action) {
		if (action != null) {
			action ();
		}
	}

	void Update () {
		if (isFirst) {
			isFirst = false;
			OnEvent (onFirstUpdate);
		}
		clock -= Time.deltaTime;
		if (clock > 0) {
			return;
		}
		if (frame < 0) {
			OnEvent (onWaitFinish);
		}
		frame++;
		if (frame >= frameCount) {
			// Cleared first, so a reuse that sets no new one does not repeat it; hidden first, so
			// the action may take this object from the pool again.
			Action end = onFrameEnd;
			onFrameEnd = null;
			gameObject.SetActiveRecursively (false);
			OnEvent (end);
			return;
		}
		SetFrame (frame);
		clock += delays[Mathf.Min (frame, delays.Length - 1)];
	}
}
