// Stand-in for UnityEngine.AnimationCurve and Keyframe: cubic Hermite between keys, clamped outside the key range.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{ this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] k;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// <summary>A copy, sorted by time (as Unity).</summary>
		public Keyframe[] keys
		{
			get => (Keyframe[])k.Clone();
			set { k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(k, (a, b) => a.time.CompareTo(b.time)); }
		}
		public int length => k.Length;
		public Keyframe this[int i] => k[i];

		public float Evaluate(float t)
		{
			if (k.Length == 0) return 0f;
			if (t <= k[0].time) return k[0].value;
			if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < t) i++;
			Keyframe a = k[i - 1], b = k[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
				+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
		// Decision: both tangents of the key become the mean of the slopes to its neighbours; the weight is not used.
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= k.Length || k.Length < 2) return;
			float sl = index > 0 ? Slope(index - 1, index) : Slope(index, index + 1);
			float sr = index < k.Length - 1 ? Slope(index, index + 1) : sl;
			k[index].inTangent = k[index].outTangent = (sl + sr) * 0.5f;
		}
		float Slope(int a, int b) { float dt = k[b].time - k[a].time; return dt == 0f ? 0f : (k[b].value - k[a].value) / dt; }
	}
}
