// Stand-in for the Unity engine: box colliders, rigidbodies and a real ray-box test against the enabled colliders of a layer mask.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 pOrigin, Vector3 pDirection) { origin = pOrigin; direction = pDirection.normalized; }
		public Vector3 GetPoint(float pDistance) { return origin + direction * pDistance; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>Slab test of the ray against this collider's world bounds.</summary>
		public bool Raycast(Ray pRay, out RaycastHit pHit, float pMaxDistance)
		{
			pHit = new RaycastHit();
			Bounds _bounds = bounds;
			float _near = float.NegativeInfinity, _far = float.PositiveInfinity;
			float[] _origin = { pRay.origin.x, pRay.origin.y, pRay.origin.z };
			float[] _direction = { pRay.direction.x, pRay.direction.y, pRay.direction.z };
			float[] _min = { _bounds.min.x, _bounds.min.y, _bounds.min.z };
			float[] _max = { _bounds.max.x, _bounds.max.y, _bounds.max.z };
			for (int i = 0; i < 3; i++) {
				if (Mathf.Abs(_direction[i]) < 1e-7f) {
					if (_origin[i] < _min[i] || _origin[i] > _max[i]) return false;
					continue;
				}
				float _t1 = (_min[i] - _origin[i]) / _direction[i], _t2 = (_max[i] - _origin[i]) / _direction[i];
				_near = Mathf.Max(_near, Mathf.Min(_t1, _t2));
				_far = Mathf.Min(_far, Mathf.Max(_t1, _t2));
			}
			if (_near > _far || _far < 0) return false;
			// A ray that starts inside the box hits at distance 0 here; Unity does not report
			// colliders that contain the ray's origin.
			float _distance = Mathf.Max(_near, 0);
			if (_distance > pMaxDistance) return false;
			// The hit's normal stays zero in this stub; Unity fills in the surface normal.
			pHit.collider = this;
			pHit.distance = _distance;
			pHit.point = pRay.GetPoint(_distance);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>World bounds: the box around the transformed box's eight corners; a disabled collider's are empty, as in Unity.</summary>
		public override Bounds bounds {
			get {
				if (!enabled) return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 _min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), _max = -_min;
				for (int i = 0; i < 8; i++) {
					Vector3 _corner = transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
					_min = new Vector3(Mathf.Min(_min.x, _corner.x), Mathf.Min(_min.y, _corner.y), Mathf.Min(_min.z, _corner.z));
					_max = new Vector3(Mathf.Max(_max.x, _corner.x), Mathf.Max(_max.y, _corner.y), Mathf.Max(_max.z, _corner.z));
				}
				return new Bounds((_min + _max) * 0.5f, _max - _min);
			}
		}
	}

	/// <summary>
	/// Nothing simulates bodies here: velocity and useGravity never move the object, unlike Unity.
	/// </summary>
	public class Rigidbody : Component
	{
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
	}

	public static class Physics
	{
		/// <summary>
		/// Every layer, Ignore Raycast included; Unity's default mask leaves that layer out.
		/// </summary>
		public const int DefaultRaycastLayers = ~0;

		public static bool Raycast(Vector3 pOrigin, Vector3 pDirection, out RaycastHit pHit, float pMaxDistance = Mathf.Infinity, int pLayerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(pOrigin, pDirection), out pHit, pMaxDistance, pLayerMask);
		}

		public static bool Raycast(Ray pRay, out RaycastHit pHit, float pMaxDistance = Mathf.Infinity, int pLayerMask = DefaultRaycastLayers)
		{
			pHit = new RaycastHit();
			bool _found = false;
			foreach (GameObject _object in Scene.objects.ToArray()) {
				if (!_object.activeInHierarchy || (pLayerMask & (1 << _object.layer)) == 0) continue;
				foreach (Component _component in _object.components) {
					Collider _collider = _component as Collider;
					RaycastHit _hit;
					if (_collider == null || !_collider.enabled || !_collider.Raycast(pRay, out _hit, pMaxDistance)) continue;
					if (!_found || _hit.distance < pHit.distance) { pHit = _hit; _found = true; }
				}
			}
			return _found;
		}
	}

	/// <summary>The project's layers: Unity's built-in ones, and "HUD" at 8, the layer the UI's buttons are ray-cast on.</summary>
	public static class LayerMask
	{
		private static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "HUD" };

		public static int NameToLayer(string pName) { return System.Array.IndexOf(_names, pName); }
	}
}
