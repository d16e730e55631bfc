// Stand-in for the Unity engine: GameObject, with its components, children and the placeholder behaviour for missing art.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		private readonly List<Component> _components = new List<Component>();
		private bool _activeSelf = true;
		internal bool keptOnLoad;

		/// <summary>True for missing art (a prefab that is not here) and its clones: any component or child asked of it is made blank.</summary>
		public bool isPlaceholder;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string pName, params Type[] pComponents)
		{
			name = pName;
			transform = new Transform();
			attach(transform);
			Scene.objects.Add(this);
			foreach (Type _type in pComponents) AddComponent(_type);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only the flag changes in this stub; Unity also sends OnEnable or OnDisable to the
		/// object's behaviours.
		/// </summary>
		public void SetActive(bool pValue) { _activeSelf = pValue; }

		private void attach(Component pComponent)
		{
			pComponent.gameObject = this;
			_components.Add(pComponent);
		}

		public Component AddComponent(Type pType)
		{
			Component _component = (Component)Activator.CreateInstance(pType, true);
			attach(_component);
			// Awake runs at once here even on an inactive object; Unity waits until the object is
			// active and also sends OnEnable.
			if (_component is MonoBehaviour) EngineLoop.awake((MonoBehaviour)_component);
			return _component;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type pType)
		{
			foreach (Component _component in _components) if (pType.IsInstanceOfType(_component)) return _component;
			if (isPlaceholder && !pType.IsAbstract && typeof(Component).IsAssignableFrom(pType)) return AddComponent(pType);
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> _found = new List<T>();
			foreach (Component _component in _components) if (_component is T) _found.Add((T)(object)_component);
			return _found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] _found = GetComponentsInChildren<T>();
			if (_found.Length > 0) return _found[0];
			return GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
		{
			List<T> _found = new List<T>();
			collect(_found, pIncludeInactive);
			if (_found.Count == 0 && isPlaceholder && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !typeof(Collider).IsAssignableFrom(typeof(T))) _found.Add((T)(object)AddComponent(typeof(T)));
			return _found.ToArray();
		}

		private void collect<T>(List<T> pFound, bool pIncludeInactive)
		{
			if (!pIncludeInactive && !_activeSelf) return;
			foreach (Component _component in _components) if (_component is T) pFound.Add((T)(object)_component);
			foreach (Transform _child in transform.children) _child.gameObject.collect(pFound, pIncludeInactive);
		}

		internal IEnumerable<Component> components { get { return _components; } }

		internal void removeComponent(Component pComponent)
		{
			_components.Remove(pComponent);
			pComponent.destroyed = true;
		}

		internal GameObject clone(Transform pParent)
		{
			GameObject _copy = new GameObject(pParent == null ? name + "(Clone)" : name);
			_copy.isPlaceholder = isPlaceholder;
			_copy.layer = layer;
			_copy.tag = tag;
			_copy._activeSelf = _activeSelf;
			_copy.transform.copyFrom(transform);
			foreach (Component _component in _components) {
				if (_component is Transform) continue;
				Component _clone = _component.cloneFor(_copy);
				// Copies are attached directly, so no Awake runs on a clone, unlike Unity's
				// Instantiate, which awakes the active copy's behaviours.
				_copy.attach(_clone);
			}
			foreach (Transform _child in transform.children.ToArray()) _child.gameObject.clone(_copy.transform);
			if (pParent != null) _copy.transform.SetParent(pParent, false);
			return _copy;
		}

		internal void destroyHierarchy()
		{
			foreach (Transform _child in transform.children.ToArray()) _child.gameObject.destroyHierarchy();
			transform.SetParent(null);
			destroyed = true;
			foreach (Component _component in _components) _component.destroyed = true;
			Scene.objects.Remove(this);
		}

		public static GameObject Find(string pName)
		{
			foreach (GameObject _object in Scene.objects.ToArray()) {
				// Only an exact name matches here; Unity also accepts a path of parent and child
				// names split by slashes.
				if (_object.activeInHierarchy && _object.name == pName) return _object;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string pTag)
		{
			// An undefined tag gives an empty array here, unlike Unity, which throws.
			return Scene.objects.FindAll(pObject => pObject.activeInHierarchy && pObject.tag == pTag).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		/// <summary>As in Unity, a component's name is its object's.</summary>
		public override string name { get { return gameObject == null ? base.name : gameObject.name; } set { if (gameObject == null) base.name = value; else gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type pType) { return gameObject.GetComponent(pType); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false) { return gameObject.GetComponentsInChildren<T>(pIncludeInactive); }

		/// <summary>A copy of this component for a cloned object (fields copied as they are, as Unity's serialisation does).</summary>
		internal virtual Component cloneFor(GameObject pOwner)
		{
			// Reference fields keep pointing at the original's objects; Unity remaps references
			// within the copied hierarchy to their copies.
			Component _copy = (Component)MemberwiseClone();
			_copy.gameObject = pOwner;
			return _copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	/// <summary>Unity calls Awake, Start, Update and the application messages by name; the stand-in's EngineLoop does the same.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void Invoke(string pMethod, float pDelay) { EngineLoop.invokeLater(this, pMethod, pDelay); }
	}
}
