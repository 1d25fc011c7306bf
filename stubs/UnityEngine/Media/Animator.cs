// Stand-in for UnityEngine.Animator (Unity engine replacement, audio, animation and particles): keeps its
// parameters by name and the last state asked for; nothing animates. Without a controller to consume them,
// triggers stay set until it is disabled. As in Unity, disabling the Animator resets parameters and state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		float m_Speed = 1f;

		// Runtime state, not serialized in Unity: a clone starts with none.
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		[NonSerialized] readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		[NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
		[NonSerialized] readonly Dictionary<string, int> triggerCounts = new Dictionary<string, int>();
		[NonSerialized] string stateName;
		[NonSerialized] int stateLayer;
		[NonSerialized] float stateNormalizedTime;
		[NonSerialized] float stateTransitionDuration;

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(name, out value) ? value : triggers.Contains(name);
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public void SetTrigger(string name)
		{
			triggers.Add(name);
			int count;
			triggerCounts.TryGetValue(name, out count);
			triggerCounts[name] = count + 1;
		}

		/// <summary>Stand-in only: how many times SetTrigger was called with this name (kept when the Animator is disabled).</summary>
		public int TriggerCount(string name)
		{
			int count;
			return triggerCounts.TryGetValue(name, out count) ? count : 0;
		}

		// normalizedTime negative infinity: carry on if the state is already playing, else start at 0.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			EnterState(stateName, layer, normalizedTime, 0f);
		}

		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			EnterState(stateName, layer, normalizedTime, transitionDuration);
		}

		/// <summary>Stand-in only: the state last asked for by Play or CrossFade (null if none).</summary>
		public string playedStateName
		{
			get { return stateName; }
		}

		/// <summary>Stand-in only: the normalized time the last state was started at.</summary>
		public float playedStateNormalizedTime
		{
			get { return stateNormalizedTime; }
		}

		void EnterState(string name, int layer, float normalizedTime, float transition)
		{
			bool same = name == stateName;
			stateName = name;
			stateLayer = layer < 0 ? 0 : layer;
			stateTransitionDuration = transition;
			if (!float.IsNegativeInfinity(normalizedTime))
			{
				stateNormalizedTime = normalizedTime;
			}
			else if (!same)
			{
				stateNormalizedTime = 0f;
			}
		}

		internal override void EngineEnabled(bool enabled)
		{
			if (!enabled)
			{
				bools.Clear();
				floats.Clear();
				ints.Clear();
				triggers.Clear();
				stateName = null;
				stateLayer = 0;
				stateNormalizedTime = 0f;
				stateTransitionDuration = 0f;
			}
		}
	}
}
