// Stand-in for the Unity engine: Object, the base of everything in a scene, with Instantiate, Destroy and DontDestroyOnLoad.
using System;

namespace UnityEngine
{
	public class Object
	{
		private string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static implicit operator bool(Object pObject) { return !ReferenceEquals(pObject, null) && !pObject.destroyed; }

		public static bool operator ==(Object pA, Object pB)
		{
			bool _aNull = ReferenceEquals(pA, null) || pA.destroyed;
			bool _bNull = ReferenceEquals(pB, null) || pB.destroyed;
			if (_aNull || _bNull) return _aNull && _bNull;
			return ReferenceEquals(pA, pB);
		}

		public static bool operator !=(Object pA, Object pB) { return !(pA == pB); }
		public override bool Equals(object pOther) { return pOther is Object && this == (Object)pOther; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T pOriginal) where T : Object { return (T)Instantiate((Object)pOriginal); }
		public static Object Instantiate(Object pOriginal, Vector3 pPosition, Quaternion pRotation)
		{
			Object _clone = Instantiate(pOriginal);
			Transform _transform = _clone is GameObject ? ((GameObject)_clone).transform : (_clone as Component)?.transform;
			if (_transform != null) { _transform.position = pPosition; _transform.rotation = pRotation; }
			return _clone;
		}

		public static Object Instantiate(Object pOriginal)
		{
			if (pOriginal is GameObject) return ((GameObject)pOriginal).clone(null);
			if (pOriginal is Component) return ((Component)pOriginal).gameObject.clone(null).GetComponent(pOriginal.GetType());
			Object _copy = (Object)pOriginal.MemberwiseClone();
			_copy.name = pOriginal.name + "(Clone)";
			return _copy;
		}

		public static void Destroy(Object pObject, float pDelay = 0)
		{
			if (ReferenceEquals(pObject, null)) return;
			// Destruction is immediate in this stub and pDelay is ignored; Unity destroys after
			// the current frame or the delay, and sends OnDestroy.
			if (pObject is GameObject) ((GameObject)pObject).destroyHierarchy();
			else if (pObject is Component) ((Component)pObject).gameObject.removeComponent((Component)pObject);
			else pObject.destroyed = true;
		}


		public static void DontDestroyOnLoad(Object pObject)
		{
			GameObject _object = pObject is GameObject ? (GameObject)pObject : (pObject as Component)?.gameObject;
			if (_object != null) _object.transform.root.gameObject.keptOnLoad = true;
		}
	}

	/// <summary>The objects of the loaded scene (the stand-in's own bookkeeping).</summary>
	public static class Scene
	{
		public static readonly System.Collections.Generic.List<GameObject> objects = new System.Collections.Generic.List<GameObject>();
	}
}
