// Stand-in for the Unity engine: Transform, the parent/child tree with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform _parent;

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }

		public void SetParent(Transform pParent) { SetParent(pParent, true); }

		public void SetParent(Transform pParent, bool pWorldPositionStays)
		{
			Vector3 _position = position;
			Quaternion _rotation = rotation;
			if (_parent != null) _parent.children.Remove(this);
			_parent = pParent;
			if (_parent != null) _parent.children.Add(this);
			// Only position and rotation are kept here, while Unity also changes localScale to
			// keep the world scale.
			if (pWorldPositionStays) { position = _position; rotation = _rotation; }
		}

		/// <summary>A placeholder (missing art) holds a blank child at any index asked of it.</summary>
		public Transform GetChild(int pIndex)
		{
			// Unity throws for an index past the last child, while this stub adds blank children
			// to a placeholder.
			while (gameObject.isPlaceholder && children.Count <= pIndex) {
				GameObject _blank = new GameObject("Child" + children.Count) { isPlaceholder = true };
				_blank.transform.SetParent(this, false);
			}
			return children[pIndex];
		}

		public Transform Find(string pName)
		{
			Transform _current = this;
			foreach (string _part in pName.Split('/')) {
				Transform _next = _current.children.Find(pChild => pChild.name == _part);
				// Unity's Find returns null for a missing name, while this stub builds blank
				// children for a placeholder.
				if (_next == null && gameObject.isPlaceholder) {
					GameObject _blank = new GameObject(_part);
					_blank.isPlaceholder = true;
					_blank.transform.SetParent(_current, false);
					_next = _blank.transform;
				}
				if (_next == null) return null;
				_current = _next;
			}
			return _current;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 pLocal) { return position + rotation * Vector3.Scale(lossyScale, pLocal); }

		public Vector3 InverseTransformPoint(Vector3 pWorld)
		{
			Vector3 _scale = lossyScale;
			Vector3 _local = Quaternion.Inverse(rotation) * (pWorld - position);
			return new Vector3(_scale.x == 0 ? 0 : _local.x / _scale.x, _scale.y == 0 ? 0 : _local.y / _scale.y, _scale.z == 0 ? 0 : _local.z / _scale.z);
		}

		public void Rotate(Vector3 pEulerAngles) { localRotation = localRotation * Quaternion.Euler(pEulerAngles); }
		public void Rotate(float pX, float pY, float pZ) { Rotate(new Vector3(pX, pY, pZ)); }

		public void Rotate(Vector3 pEulerAngles, Space pRelativeTo)
		{
			if (pRelativeTo == Space.Self) Rotate(pEulerAngles);
			else rotation = Quaternion.Euler(pEulerAngles) * rotation;
		}

		internal void copyFrom(Transform pOther)
		{
			localPosition = pOther.localPosition;
			localRotation = pOther.localRotation;
			localScale = pOther.localScale;
		}
	}
}
