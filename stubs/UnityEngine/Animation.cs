// A plain stand-in for the Unity engine's scripting API: legacy animation (Animation, AnimationState,
// AnimationClip with localPosition curves, AnimationCurve).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		private List<AnimationState> lStates = new List<AnimationState>();
		private List<string> lQueued = new List<string>();
		private AnimationState asPlaying;

		public AnimationClip clip { get; set; }
		public AnimationState this[string name] { get { return lStates.Find(asState => asState.szName == name); } }
		public bool isPlaying { get { return (object)asPlaying != null; } }

		public void AddClip(AnimationClip clip, string newName)
		{
			lStates.RemoveAll(asState => asState.szName == newName);
			lStates.Add(new AnimationState(clip, newName));
		}

		// Plays the default clip, or the first one added when there is none.
		public bool Play()
		{
			if ((object)clip == null)
			{
				return lStates.Count > 0 && Play(lStates[0].szName);
			}
			AnimationState asDefault = lStates.Find(asState => ReferenceEquals(asState.acClip, clip));
			if ((object)asDefault == null)
			{
				AddClip(clip, clip.name);
				asDefault = this[clip.name];
			}
			return Play(asDefault.szName);
		}

		// An animation already playing goes on; otherwise it starts from its beginning.
		public bool Play(string animation)
		{
			AnimationState asState = this[animation];
			if ((object)asState == null)
			{
				return false;
			}
			lQueued.Clear();
			if (!ReferenceEquals(asState, asPlaying))
			{
				asState.fTime = 0;
				asPlaying = asState;
			}
			return true;
		}

		/// <summary>
		/// PlayQueued returns the named state itself here, whereas Unity plays a queued copy of the
		/// state and returns that copy.
		/// </summary>
		public AnimationState PlayQueued(string animation)
		{
			AnimationState asState = this[animation];
			if ((object)asState != null)
			{
				if (isPlaying)
				{
					lQueued.Add(animation);
				}
				else
				{
					Play(animation);
				}
			}
			return asState;
		}

		public void Stop()
		{
			asPlaying = null;
			lQueued.Clear();
		}

		internal override void Advance(float fDelta)
		{
			if (!isPlaying || !enabled)
			{
				return;
			}
			asPlaying.fTime += fDelta;
			float fLength = asPlaying.acClip.length;
			if (asPlaying.wrapMode == WrapMode.Loop)
			{
				Sample(asPlaying.acClip, fLength > 0 ? asPlaying.fTime % fLength : 0);
				return;
			}
			if (asPlaying.fTime < fLength)
			{
				Sample(asPlaying.acClip, asPlaying.fTime);
				return;
			}
			Sample(asPlaying.acClip, fLength);
			asPlaying = null;
			if (lQueued.Count > 0)
			{
				string szNext = lQueued[0];
				lQueued.RemoveAt(0);
				asPlaying = this[szNext];
				asPlaying.fTime = 0;
			}
		}

		private void Sample(AnimationClip acClip, float fTime)
		{
			foreach (AnimationClip.Binding bBinding in acClip.lBindings)
			{
				Transform tTarget = transform.FindPath(bBinding.szPath);
				if ((object)tTarget == null)
				{
					continue;
				}
				Vector3 v3Local = tTarget.localPosition;
				float fValue = bBinding.acCurve.Evaluate(fTime);
				switch (bBinding.szProperty)
				{
					case "localPosition.x": v3Local.x = fValue; break;
					case "localPosition.y": v3Local.y = fValue; break;
					case "localPosition.z": v3Local.z = fValue; break;
				}
				tTarget.localPosition = v3Local;
			}
		}

		internal override void ResetCopy()
		{
			lStates = lStates.ConvertAll(asState => new AnimationState(asState.acClip, asState.szName) { wrapMode = asState.wrapMode });
			lQueued = new List<string>();
			asPlaying = null;
		}
	}

	public class AnimationState
	{
		internal AnimationClip acClip;
		internal string szName;
		internal float fTime;

		internal AnimationState(AnimationClip acClip, string szName)
		{
			this.acClip = acClip;
			this.szName = szName;
			wrapMode = WrapMode.Once;
		}

		public WrapMode wrapMode { get; set; }
	}

	public class AnimationClip : Object
	{
		internal class Binding
		{
			public string szPath;
			public string szProperty;
			public AnimationCurve acCurve;
		}

		internal List<Binding> lBindings = new List<Binding>();

		// The time of the last key over all curves.
		public float length
		{
			get
			{
				float fLength = 0;
				foreach (Binding bBinding in lBindings)
				{
					fLength = Math.Max(fLength, bBinding.acCurve.LastTime);
				}
				return fLength;
			}
		}

		// Only Transform "localPosition.x", ".y" and ".z" curves move anything.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			lBindings.RemoveAll(bBinding => bBinding.szPath == relativePath && bBinding.szProperty == propertyName);
			lBindings.Add(new Binding { szPath = relativePath, szProperty = propertyName, acCurve = curve });
		}
	}

	public class AnimationCurve
	{
		private float[] aTimes = new float[0];
		private float[] aValues = new float[0];

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve { aTimes = new[] { timeStart, timeEnd }, aValues = new[] { valueStart, valueEnd } };
		}

		internal float LastTime { get { return aTimes.Length > 0 ? aTimes[aTimes.Length - 1] : 0; } }

		// Straight lines between keys, held flat before the first key and after the last.
		public float Evaluate(float time)
		{
			if (aTimes.Length == 0)
			{
				return 0;
			}
			if (time <= aTimes[0])
			{
				return aValues[0];
			}
			for (int i = 1; i < aTimes.Length; ++i)
			{
				if (time <= aTimes[i])
				{
					float fSpan = aTimes[i] - aTimes[i - 1];
					float fT = fSpan > 0 ? (time - aTimes[i - 1]) / fSpan : 1;
					return aValues[i - 1] + (aValues[i] - aValues[i - 1]) * fT;
				}
			}
			return aValues[aValues.Length - 1];
		}
	}
}
