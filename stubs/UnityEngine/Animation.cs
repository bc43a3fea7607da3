// Stand-in for Unity's animation types (UnityEngine): clips and states hold their values; a clip "plays" for its length.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal float m_StartTime = float.NegativeInfinity;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float weight { get; set; }
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		internal bool Playing
		{
			get
			{
				if (!enabled) return false;
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
				float left = speed >= 0 ? length - time : time;
				return (Time.time - m_StartTime) * Math.Abs(speed) < left;
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip clip;
		public AnimationCullingType cullingType;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState found = m_States.Find(s => s.name == name);
				if (found == null && gameObject != null && gameObject.m_Blank) { AddClip(new AnimationClip { name = name }, name); found = m_States[m_States.Count - 1]; }	// a blank model holds the clip asked for
				return found;
			}
		}
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
		public bool isPlaying { get { return m_States.Exists(s => s.Playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Playing; }

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}
		public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null && clip != null && clip.name == animation) { AddClip(clip, animation); s = this[animation]; }
			if (s == null) return false;
			// Every other state stops whatever the mode, whereas Unity's StopSameLayer stops only
			// states on the same layer.
			foreach (AnimationState o in m_States) if (o != s) o.enabled = false;
			s.enabled = true; s.weight = 1f; s.m_StartTime = Time.time;
			if (s.speed >= 0 && s.time >= s.length) s.time = 0f;
			return true;
		}
		/// <summary>
		/// fadeLength is ignored and the clip takes over at once, whereas Unity blends over that
		/// time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			if (!isPlaying) Play(animation);
			return this[animation];
		}
		public void Stop() { foreach (AnimationState s in m_States) { s.enabled = false; s.time = 0f; } }
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
		internal string m_Name;
	}
	public struct AnimatorClipInfo
	{
	}

	public class Animator : Behaviour
	{
		string m_State;
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		public void CrossFade(string stateName, float transitionDuration) { m_State = stateName; }
		/// <summary>
		/// normalizedTime is always 1 here, as if the state had finished, whereas Unity reports
		/// actual progress.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = m_State, normalizedTime = 1f }; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
	}

	public class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;
	}
}
