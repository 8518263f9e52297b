/*
 * Static helpers for Unity hierarchies and values. They walk parents or children for components,
 * create and reset child objects, and destroy children. Others replace components, build preset
 * animation curves and compute angle differences. The AddChild and Reset overloads are extension
 * methods that funnel into one AddChild and one Reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class Tools {

	public enum AnimCurveName {
		In0Out0,			// 平滑曲线
		In0In2Out0,			// S曲线
		In2Out0,			// 斜线(加速)
		In0Out2,			// 斜线(减速)
		SpringOneIn,		// 浅回弹
		SpringOneOut, 		// 浅回弹
		SpringTwoOut,		// 深回弹
	}
	
public static T GetComponentInFathers<T> (Transform transform) where T : Component {
		Transform father = transform;
		T component = null;
		// Checks this transform first and then climbs through its parents, returning the nearest
		// match, or null past the root.
		while (component == null && father != null) {
			component = father.GetComponent<T>();
			father = father.parent;
		}
		return component;
	}

	/// <summary>
	/// Get All T in children
	///</summary>
	public static T[] GetComponentsInChildrenToArray<T> (Transform transform) where T:Component {
		// Collects components from the transform and every descendant. A transform skipped in one
		// pass of the for loop stays in the list and is handled in the next while pass.
		List<T> ListT = new List<T> ();
		List<Transform> trans = new List<Transform> ();
		trans.Add(transform);
		while (trans.Count>0) {
			for (int i = 0; i < trans.Count; ++i) {
				Transform tran = trans[i];
				ListT.AddRange(new List<T>(tran.GetComponents<T> ()));
				for (int j = 0; j < tran.childCount; ++j) {
					trans.Add(tran.GetChild(j));
				}
				trans.Remove(tran);
			}
		}
		return ListT.ToArray ();
	}

	/// <summary>
	/// Same walk as GetComponentsInChildrenToArray, returning the List itself.
	/// </summary>
	public static List<T> GetComponentsInChildren<T> (Transform transform) where T:Component {
		List<T> ListT = new List<T> ();
		List<Transform> trans = new List<Transform> ();
		trans.Add(transform);
		while (trans.Count>0) {
			for (int i = 0; i < trans.Count; ++i) {
				Transform tran = trans[i];
				ListT.AddRange(new List<T>(tran.GetComponents<T> ()));
				for (int j = 0; j < tran.childCount; ++j) {
					trans.Add(tran.GetChild(j));
				}
				trans.Remove(tran);
			}
		}
		return ListT;
	}

	
	/// <summary>
	/// Create a child node.
	/// </summary>
	/// <returns>The child.</returns>
	/// <param name="name">Name.</param>
	public static GameObject AddChild (this GameObject gameObject, string name) {
		return AddChild (gameObject, name, gameObject.transform);
	}
	
	public static GameObject AddChild (this MonoBehaviour monoBehaviour, string name) {
		return AddChild (monoBehaviour, name, monoBehaviour.transform);
	}

	public static GameObject AddChild (this MonoBehaviour monoBehaviour, string name, Transform father) {
		return AddChild (monoBehaviour.gameObject, name, father);
	}
	
	public static GameObject AddChild (this GameObject gameObject, string name, Transform father) {
		// The new object is created at the scene root, then Reset parents it and zeroes its local
		// transform.
		GameObject child = new GameObject ();
		child.name = name;
		
		Reset (child.transform,  father);
		return child;
	}

	/// <summary>
	/// reset the position, angle, scale of a gameObject to default (0, 0, 0; 0, 0, 0; 1, 1, 1)
	/// </summary>
	/// <param name="go">Go.</param>
	public static void Reset (this Transform go) {
		// Keeps the current parent and only resets the local values.
		Reset(go, go.parent);
	}
	
	public static void Reset (this Transform go, Transform father) {
		go.parent = father;
		go.localPosition = Vector3.zero;
		go.localEulerAngles = Vector3.zero;
		go.localScale = Vector3.one;
	}

	// destory all chirldrens
	public static void DestoryChirldrens (Transform father) {
		if (!father) {
			return;
		}
		// Destroy is deferred to the end of the frame, so childCount stays the same during the
		// loop and every child is visited.
		for (int i = 0; i < father.childCount; i++) {
			GameObject child = father.GetChild (i).gameObject;
			GameObject.Destroy (child);
		}
	}

	// destory all chirldrens
	public static void DestoryChirldrens (GameObject father) {
		if (!father) {
			return;
		}
		for (int i = 0; i < father.transform.childCount; i++) {
			GameObject child = father.transform.GetChild (i).gameObject;
			// Same as the Transform overload, but each child is destroyed after 0.1 seconds.
			GameObject.Destroy (child, 0.1F);
		}
	}

	public static Vector3 Vector3xVector3(Vector3 mul1, Vector3 mul2) {
		// Component-wise product, e.g. (1,2,3) by (4,5,6) gives (4,10,18).
		return new Vector3(mul1.x * mul2.x, mul1.y * mul2.y, mul1.z * mul2.z);
	}
	
	public static T AddComponent<T>(GameObject obj) where T : Component{
		T component = obj.GetComponent<T> ();
		if(component){
			// Destroyed at once, so the new component replaces the old one even for types that
			// allow only one per object.
			GameObject.DestroyImmediate(component);
		}
		component = obj.AddComponent<T> ();
		return component;
	}
	
	public static T AddComponent<T>(Transform transform) where T : Component{
		return AddComponent<T> (transform.gameObject);
	}

	public static void CallAllCompenent<T> (GameObject target, Action<T> someThing) where T : Component {
		T[] tLIst = target.GetComponentsInChildren<T>();
		// An empty result is only logged; the action is then never called.
		if (tLIst.Length == 0) {
			Debug.Log ("CallAllCompenent Miss T!");
		}
		for (int i = 0; i < tLIst.Length; ++i) {
			someThing(tLIst[i]);
		}
	}

	public static AnimationCurve CreateAnimCurve(AnimCurveName curveName) {
		switch (curveName) {
		// Keyframe arguments are time, value, in tangent and out tangent; each preset runs from
		// time 0 to 1.
		case AnimCurveName.In0Out0:
			return new AnimationCurve(new Keyframe[] {
				new Keyframe(0.0f, 0.0f, 0f, 0f),
				new Keyframe(1.0f, 1.0f, 0f, 0f)
			});
		case AnimCurveName.In0In2Out0:
			return new AnimationCurve(new Keyframe[] {
				new Keyframe(0.0f, 0.0f, 0f, 0f),
				new Keyframe(0.25f, 0.25f, 2f, 2f),
				new Keyframe(1.0f, 1.0f, 0f, 0f)
			});
		case AnimCurveName.In2Out0:
			return new AnimationCurve(new Keyframe[] {
				new Keyframe(0.0f, 0.0f, 0f, 2f),
				new Keyframe(1.0f, 1.0f, 0f, 0f)
			});
		case AnimCurveName.In0Out2:
			return new AnimationCurve(new Keyframe[] {
				new Keyframe(0.0f, 0.0f, 0f, 0f),
				new Keyframe(1.0f, 1.0f, 2f, 0f)
			});
		// The spring presets overshoot to 1.25 before settling; SpringOneOut starts at 1 and ends
		// at 0.
		case AnimCurveName.SpringOneIn:
			return new AnimationCurve(new Keyframe[] {
				new Keyframe(0.0f, 0.0f, 0f, 0f),
				new Keyframe(0.75f, 1.25f, 0f, 0f),
				new Keyframe(1.0f, 1.0f, 0f, 0f)
			});
		case AnimCurveName.SpringOneOut:
			return new AnimationCurve(new Keyframe[] {
				new Keyframe(0.0f, 1.0f, 0f, 0f),
				new Keyframe(0.25f, 1.25f, 0f, 0f),
				new Keyframe(1.0f, 0.0f, 0f, 0f)
			});
		case AnimCurveName.SpringTwoOut:
			return new AnimationCurve(new Keyframe[] {
				new Keyframe(0.0f, 0.0f, 0f, 0f),
				new Keyframe(0.4f, 1.25f, 0f, 0f),
				new Keyframe(0.7f, 0.85f, 0f, 0f),
				new Keyframe(0.9f, 1.075f, 0f, 0f),
				new Keyframe(1.0f, 1.0f, 0f, 0f)
			});
		default:
			// An unknown name gives a curve with no keys.
			return new AnimationCurve();
		}
	}

	/// <summary>
	/// Returns the signed shortest turn from from to to, between -180 and 180. Example: from 10 to
	/// 350 gives 340, which wraps to -20.
	/// </summary>
	public static float FromToAngle (float from, float to) {
		if (from == to) {
			return 0;
		}
		float angle = to - from;
		if (Mathf.Abs (angle) > 180) {
			// The wrap turns the other way round: -190 becomes 170, 190 becomes -170.
			angle -= Mathf.Sign (angle) * 360;
		}
		return angle;
	}

	/// <summary>
	/// Returns to, shifted by whole turns, so it lies at or past from in the given direction: dir
	/// true gives a value no less than from, false no greater. Example: from 350, to 10, dir true
	/// gives 370.
	/// </summary>
	public static float FromToAngle (float from, float to, bool dir) {
		if (dir) {
			while (to < from) {
				to += 360;
			}
		} else {
			while (to > from) {
				to -= 360;
			}
		}
		return to;
	}
}
