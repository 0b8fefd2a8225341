// Stands in for Unity's AnimationCurve (UnityEngine): Hermite interpolation between keys and the
// wrap modes outside them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
		public int tangentMode;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
			tangentMode = 0;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private List<Keyframe> m_Curve = new List<Keyframe>();
		[SerializeField] private WrapMode m_PreInfinity = WrapMode.ClampForever;
		[SerializeField] private WrapMode m_PostInfinity = WrapMode.ClampForever;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public WrapMode preWrapMode { get { return m_PreInfinity; } set { m_PreInfinity = value; } }
		public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

		// A copy: changing it changes the curve only when it is set back.
		public Keyframe[] keys
		{
			get { return m_Curve.ToArray(); }
			set {
				m_Curve = new List<Keyframe>(value ?? new Keyframe[0]);
				m_Curve.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public Keyframe this[int index] { get { return m_Curve[index]; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, tangent, tangent), new Keyframe(timeEnd, valueEnd, tangent, tangent));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, 0), new Keyframe(timeEnd, valueEnd, 0, 0));
		}

		// Keeps the keys in time order; a key at a time already keyed is refused with -1.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Curve.Count && m_Curve[i].time < key.time) {
				i++;
			}
			if (i < m_Curve.Count && m_Curve[i].time == key.time) {
				return -1;
			}
			m_Curve.Insert(i, key);
			return i;
		}

		// Replaces the key at index and returns where it stands in time order.
		public int MoveKey(int index, Keyframe key)
		{
			m_Curve.RemoveAt(index);
			int i = AddKey(key);
			if (i < 0) {
				m_Curve.Insert(index, key);
				i = index;
			}
			return i;
		}

		public float Evaluate(float time)
		{
			if (m_Curve.Count < 2) {
				return m_Curve.Count == 0 ? 0 : m_Curve[0].value;
			}
			Keyframe first = m_Curve[0];
			Keyframe last = m_Curve[m_Curve.Count - 1];
			float length = last.time - first.time;
			if (time < first.time || time > last.time) {
				WrapMode mode = time < first.time ? m_PreInfinity : m_PostInfinity;
				if (length <= 0 || (mode != WrapMode.Loop && mode != WrapMode.PingPong)) {
					return time < first.time ? first.value : last.value;
				}
				float u = time - first.time;
				if (mode == WrapMode.Loop) {
					u -= (float)Math.Floor(u / length) * length;
				} else {
					u -= (float)Math.Floor(u / (2 * length)) * 2 * length;
					if (u > length) {
						u = 2 * length - u;
					}
				}
				time = first.time + u;
			}
			int k = 1;
			while (k < m_Curve.Count - 1 && m_Curve[k].time < time) {
				k++;
			}
			Keyframe a = m_Curve[k - 1];
			Keyframe b = m_Curve[k];
			float dt = b.time - a.time;
			if (dt <= 0) {
				return b.value;
			}
			float s = (time - a.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			// Plain cubic Hermite with tangents scaled by the segment length; unlike Unity, which
			// holds a segment at its start value when a tangent is infinite and bends weighted
			// keys by their weights, this stub does neither.
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
				+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
