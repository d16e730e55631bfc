// Stand-in for the Unity engine: the player's frame loop. Unity calls Awake, Start, Update and the application messages
// of every MonoBehaviour by name; this does the same by reflection, advances Time and completes level loads.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private const BindingFlags _FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private static readonly List<KeyValuePair<float, Action>> _invokes = new List<KeyValuePair<float, Action>>();

		/// <summary>Calls pMethod on pTarget by name when it has it, with pArgument when the method takes one parameter.</summary>
		public static bool call(object pTarget, string pMethod, object pArgument = null)
		{
			for (Type _type = pTarget.GetType(); _type != null && _type != typeof(MonoBehaviour); _type = _type.BaseType) {
				foreach (MethodInfo _method in _type.GetMethods(_FLAGS | BindingFlags.DeclaredOnly)) {
					if (_method.Name != pMethod) continue;
					ParameterInfo[] _parameters = _method.GetParameters();
					if (_parameters.Length == 0) _method.Invoke(pTarget, null);
					else if (_parameters.Length == 1) {
						object _argument = pArgument ?? (_parameters[0].HasDefaultValue ? _parameters[0].DefaultValue : null);
						if (_argument is AnimationEvent && _parameters[0].ParameterType == typeof(string)) _argument = ((AnimationEvent)_argument).stringParameter;
						_method.Invoke(pTarget, new object[] { _argument });
					}
					else continue;
					return true;
				}
			}
			return false;
		}

		internal static void awake(MonoBehaviour pBehaviour) { call(pBehaviour, "Awake"); }

		internal static void invokeLater(MonoBehaviour pBehaviour, string pMethod, float pDelay)
		{
			_invokes.Add(new KeyValuePair<float, Action>(Time.time + pDelay, () => { if (pBehaviour) call(pBehaviour, pMethod); }));
		}

		private static List<MonoBehaviour> activeBehaviours()
		{
			List<MonoBehaviour> _found = new List<MonoBehaviour>();
			foreach (GameObject _object in Scene.objects.ToArray()) {
				if (!_object.activeInHierarchy) continue;
				foreach (Component _component in new List<Component>(_object.components)) {
					MonoBehaviour _behaviour = _component as MonoBehaviour;
					if (_behaviour != null && _behaviour.enabled && !_behaviour.destroyed) _found.Add(_behaviour);
				}
			}
			return _found;
		}

		internal static void completeLoad()
		{
			AsyncOperation _load = Application.pendingLoad;
			if (_load == null) return;
			Application.pendingLoad = null;
			foreach (GameObject _object in Scene.objects.ToArray()) {
				if (_object.transform.parent == null && !_object.keptOnLoad && !_object.destroyed) _object.destroyHierarchy();
			}
			Application.loadedLevelName = _load.levelName;
			_load.isDone = true;
		}

		/// <summary>One frame of pDeltaTime real seconds: a pending level load completes, Start runs once, then Update, then due Invokes.</summary>
		public static void runFrame(float pDeltaTime)
		{
			completeLoad();
			Time.unscaledDeltaTime = pDeltaTime;
			Time.deltaTime = pDeltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += pDeltaTime;
			Time.frameCount++;

			foreach (MonoBehaviour _behaviour in activeBehaviours()) {
				if (_behaviour.started) continue;
				_behaviour.started = true;
				call(_behaviour, "Start");
			}
			foreach (MonoBehaviour _behaviour in activeBehaviours()) call(_behaviour, "Update");

			foreach (KeyValuePair<float, Action> _invoke in _invokes.ToArray()) {
				if (_invoke.Key > Time.time) continue;
				_invokes.Remove(_invoke);
				_invoke.Value();
			}
			Input.endFrame();
		}

		/// <summary>Sends an application message (OnApplicationFocus, OnApplicationPause, OnApplicationQuit) to every active MonoBehaviour.</summary>
		public static void sendApplicationMessage(string pMessage, object pArgument = null)
		{
			foreach (MonoBehaviour _behaviour in activeBehaviours()) call(_behaviour, pMessage, pArgument);
		}

		/// <summary>Delivers an animation event, as a clip's keyframe would, to the MonoBehaviours of each active object whose Animator is playing.</summary>
		public static int animationEvent(string pMethod, string pText)
		{
			int _delivered = 0;
			foreach (GameObject _object in Scene.objects.ToArray()) {
				if (!_object.activeInHierarchy) continue;
				Animator _animator = null;
				foreach (Component _component in _object.components) if (_component is Animator) _animator = (Animator)_component;
				if (_animator == null || !_animator.isPlaying) continue;
				foreach (Component _component in new List<Component>(_object.components)) {
					if (_component is MonoBehaviour && call(_component, pMethod, new AnimationEvent { functionName = pMethod, stringParameter = pText ?? "" })) _delivered++;
				}
			}
			return _delivered;
		}

		/// <summary>Forgets the whole scene and the clock (for a fresh start in the same process).</summary>
		public static void reset()
		{
			foreach (GameObject _object in Scene.objects.ToArray()) _object.destroyHierarchy();
			_invokes.Clear();
			Application.pendingLoad = null;
			Application.loadedLevelName = "init";
			Time.timeScale = 1;
			Time.time = Time.realtimeSinceStartup = 0;
			Input.endFrame();
		}
	}
}
