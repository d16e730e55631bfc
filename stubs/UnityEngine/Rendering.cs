// Stand-in for the Unity engine: renderers, sprites, materials, particles and the orthographic camera. Art is not here:
// a sprite is a blank placeholder of a fixed size, particles keep only their settings and play state.
namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Shader : Object { }
	public class Font : Object { }
	public class RuntimeAnimatorController : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}

	/// <summary>A placeholder sprite: 64 x 64 world units (or the size its sheet's description gives) with its pivot in the middle.</summary>
	public class Sprite : Object
	{
		public const float SIZE = 64;
		internal Vector2 size = new Vector2(SIZE, SIZE);
		public Rect rect { get { return new Rect(0, 0, size.x, size.y); } }
		public Vector2 pivot { get { return new Vector2(size.x / 2, size.y / 2); } }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0)); } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder, sortingLayerID;
		private Material _material;
		public Material material { get { if (_material == null) _material = new Material(); return _material; } set { _material = value; } }
		/// <summary>
		/// Only the enabled flag and active state count here; in Unity, isVisible tells whether any
		/// camera renders the renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		/// <summary>
		/// This stub gives a zero-size box at the position, while Unity gives the world box around
		/// the drawn geometry.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal override Component cloneFor(GameObject pOwner)
		{
			Renderer _copy = (Renderer)base.cloneFor(pOwner);
			if (_material != null) _copy._material = (Material)Object.Instantiate(_material);
			return _copy;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds {
			get {
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				Vector3 _scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(sprite.size.x * _scale.x), Mathf.Abs(sprite.size.y * _scale.y), 0));
			}
		}
	}

	public class SpriteMask : Renderer
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public enum ParticleSystemSimulationSpace { Local, World }

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startSpeed = 1, startSize = 1;
		public bool loop = true, enableEmission = true;
		public float emissionRate = 10;
		public float time;
		public ParticleSystemSimulationSpace simulationSpace;
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { particleCount = 0; }
		public void Emit(int pCount) { particleCount += pCount; }
	}

	/// <summary>An orthographic camera: orthographicSize is half the view's height in world units.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public bool orthographic = true;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		private float unitsPerPixel { get { return orthographicSize * 2 / Screen.height; } }

		/// <summary>
		/// The camera's rotation and the orthographic flag are ignored here, so points map as for
		/// an unrotated orthographic view, unlike Unity, which applies both.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 pScreen)
		{
			Vector3 _eye = transform.position;
			return new Vector3(_eye.x + (pScreen.x - Screen.width / 2f) * unitsPerPixel, _eye.y + (pScreen.y - Screen.height / 2f) * unitsPerPixel, _eye.z + pScreen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 pWorld)
		{
			Vector3 _eye = transform.position;
			return new Vector3((pWorld.x - _eye.x) / unitsPerPixel + Screen.width / 2f, (pWorld.y - _eye.y) / unitsPerPixel + Screen.height / 2f, pWorld.z - _eye.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 pViewport)
		{
			return ScreenToWorldPoint(new Vector3(pViewport.x * Screen.width, pViewport.y * Screen.height, pViewport.z));
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUIStyleState { public Color textColor; }

	public static class GUI
	{
		/// <summary>
		/// This stub draws nothing, while Unity draws the text when this is called during OnGUI.
		/// </summary>
		public static void Label(Rect pPosition, string pText, GUIStyle pStyle) { }
	}
}
