// Stand-in for the Unity engine: Animator and Animation keep the state played, its speed and whether they are enabled. Clips are art and are not here.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public string stringParameter = "";
		public string functionName = "";
	}

	public class Animator : Behaviour
	{
		public float speed = 1;
		public RuntimeAnimatorController runtimeAnimatorController;
		public string stateName { get; private set; }
		public float normalizedTime { get; private set; }
		private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

		public bool isPlaying { get { return enabled && !string.IsNullOrEmpty(stateName); } }

		public void Play(string pState, int pLayer = -1, float pNormalizedTime = 0) { stateName = pState; normalizedTime = pNormalizedTime; }
		public void Stop() { stateName = null; }
		public void SetFloat(string pName, float pValue) { _floats[pName] = pValue; }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public string clipName { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string pClip) { clipName = pClip; isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}
}
