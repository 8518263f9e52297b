// Stands in for the iTween plug-in: MoveTo / RotateTo add an iTween component to the target that moves it (to a
// "position" or along a "path", by arc length) or turns it (to "rotation" Euler angles) on scaled time
// (Time.deltaTime in Update), then destroys itself and sends "oncomplete" by name to the target.
// Destroying the component cancels the tween; one added blank (not by MoveTo/RotateTo) destroys itself at once.
// A new MoveTo (RotateTo) replaces a running one on the same object.
// Keys: position, path, rotation, time (default 1 s), speed (units per second, instead of time), delay,
// easetype (EaseType or its name; default linear), oncomplete, orienttopath. Positions and angles are world space.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic }

	bool launched;
	bool rotating;
	bool running;
	bool done;
	float time = 1f;
	float speed;
	float delay;
	float elapsed;
	EaseType ease = EaseType.linear;
	string onComplete;
	bool orientToPath;
	Vector3 target;
	Vector3 fromAngles;
	Vector3[] path;
	float[] lengths;
	float total;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	// Each call eases the object a step toward a (possibly moving) position: the step covers deltaTime / time of
	// the remaining distance.
	public static void MoveUpdate(GameObject target, Vector3 position, float time)
	{
		Transform t = target.transform;
		float k = time > 0f ? Mathf.Clamp01(Time.deltaTime / time) : 1f;
		t.position = t.position + (position - t.position) * k;
	}

	static void Launch(GameObject go, Hashtable args, bool rotating)
	{
		foreach (iTween old in go.GetComponents<iTween>())
		{
			if (old.rotating == rotating && !old.done)
			{
				old.done = true;
				Destroy(old);
			}
		}
		iTween tw = go.AddComponent<iTween>();
		tw.launched = true;
		tw.rotating = rotating;
		if (args.Contains("time")) tw.time = Convert.ToSingle(args["time"]);
		if (args.Contains("speed")) tw.speed = Convert.ToSingle(args["speed"]);
		if (args.Contains("delay")) tw.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("oncomplete")) tw.onComplete = (string)args["oncomplete"];
		if (args.Contains("orienttopath")) tw.orientToPath = Convert.ToBoolean(args["orienttopath"]);
		if (args.Contains("position")) tw.target = (Vector3)args["position"];
		if (args.Contains("rotation")) tw.target = (Vector3)args["rotation"];
		if (args.Contains("path")) tw.path = (Vector3[])((Vector3[])args["path"]).Clone();
		object e = args["easetype"];
		if (e is EaseType) tw.ease = (EaseType)e;
		else if (e is string) tw.ease = (EaseType)Enum.Parse(typeof(EaseType), (string)e, true);
	}

	// Start values are read when the tween begins, after its delay.
	void Begin()
	{
		running = true;
		if (rotating)
		{
			fromAngles = transform.eulerAngles;
			if (speed > 0f) time = Vector3.Distance(fromAngles, target) / speed;
			return;
		}
		if (path == null || path.Length == 0) path = new Vector3[] { transform.position, target };
		lengths = new float[path.Length];
		for (int i = 1; i < path.Length; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(path[i - 1], path[i]);
		total = lengths[path.Length - 1];
		if (speed > 0f) time = total / speed;
	}

	void Update()
	{
		if (done) return;
		if (!launched) { done = true; Destroy(this); return; }
		float dt = Time.deltaTime;
		if (!running)
		{
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f) return;
				dt = -delay;
			}
			Begin();
		}
		elapsed += dt;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(Ease(t));
		if (t < 1f) return;
		done = true;
		Destroy(this);
		if (onComplete != null) gameObject.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
	}

	void Apply(float e)
	{
		if (rotating)
		{
			transform.eulerAngles = fromAngles + (target - fromAngles) * e;
			return;
		}
		float d = e * total;
		int i = 1;
		while (i < path.Length - 1 && lengths[i] < d) i++;
		Vector3 pos = path[path.Length - 1];
		if (path.Length > 1)
		{
			float seg = lengths[i] - lengths[i - 1];
			pos = seg > 0f ? path[i - 1] + (path[i] - path[i - 1]) * ((d - lengths[i - 1]) / seg) : path[i];
		}
		Vector3 dir = pos - transform.position;
		if (orientToPath && dir != Vector3.zero) transform.rotation = Quaternion.LookRotation(dir);
		transform.position = pos;
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic: return t * t * t;
			default: return t;
		}
	}
}
