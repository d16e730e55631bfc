using UnityEngine;
using System.Collections.Generic;

/**
 * Used to represent the main rendering unit (like, example like clips and scenes).
 * 
 * @version 2.0
 */
public class Element {

	// Position
	protected WMPoint _pos; // X,Y,Z
	protected WMPoint _velocity;
	protected WMPoint _origin; // 0-1. Affects how the asset is being rendered (found in the sprite ready mesh transform)

	protected GameObject _root;	// the main unity3d object that holds the graphics and the element operations
	protected Transform _rootTransform;

	protected Collider[] _colliders;
	protected List<Element> _children;
	protected SpriteRenderer _sprite = null;
	protected Element _parent;

	// Masking
	protected SpriteMask _spriteMask;
	protected SpriteRenderer[] _spriteMaskChildren;

	// Color
	protected Color _color;

	// TRANSFORM
	private float _scaleX, _scaleY, _scaleZ;
	private float _rotationX, _rotationY, _rotationZ;
	private float _alpha;
	private float _r, _g, _b;
	private float _offsetX, _offsetY, _offsetZ; // only used to display - (set when there is position/multipliedAlpha changes)

	// SPRITE
	private float _baseScaleX, _baseScaleY, _baseScaleZ; // the original scale of the image (update it whenever a new image is applied)
	private float _spriteWidth, _spriteHeight;
	protected float _multipliedAlpha; // `_alpha * childrenElementAlpha * childrenElementAlpha...` etc


	// VISIBILITY
	private bool _visible;
	protected bool _dirty;

	// DELETE
	protected bool _doDelete;

	// RENDERING ORDER
	protected int _depth;
	protected string _sortingLayer;

	/**
	 * Constructor
	 */
	public Element(ASSET asset = 0, SPRITE sprite = 0, string id = "Element", float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1, float scaleX = 0, float scaleY = 0, float scaleZ = 0, string layer = "Default", float alpha=1){
		// instantiation
		_pos = new WMPoint(0, 0, 0);
		_velocity = new WMPoint(0, 0, 0);
		_origin = new WMPoint(0, 0, 0);
		_children = new List<Element>();

		// init values
		_root = null;
		_doDelete = false;
		_visible = _dirty = true; // force dirty at first
		_depth = 0;
		_sortingLayer = layer;
		// -1 marks "not yet rendered"; render() replaces it with alpha times the parent's
		// multipliedAlpha.
		_multipliedAlpha = -1;

		// Construction order is important to establish sprite's pivot value (_origin)
		_buildAsset(asset, id, sprite);

		// _root must be set by _buildAsset, because every call below dereferences it.
		_pos.x = x; _pos.y = y; _pos.z = z;
		_rotationX = rotX; _rotationY = rotY; _rotationZ = rotZ;
		_scaleX = _scaleY = _scaleZ = scale;
		_offsetX = _offsetY = _offsetZ = 0;

		// --- Color
		_parent = null;
		_color = new Color(1, 1, 1, alpha);

		// Mask renderers are collected once here. Renderers added under the root later are not
		// recolored.
		_spriteMask = _root.GetComponent<SpriteMask>();
		if(_spriteMask != null){
			_spriteMaskChildren = _root.GetComponentsInChildren<SpriteRenderer>();
		}
				
		_r = _g = _b = 1;
		_alpha = alpha;
		
		// Set scale
		if(scaleX != 0) _scaleX = scaleX;
		// A zero per-axis scale means "keep the uniform scale". Any other value overrides it,
		// including negatives for mirroring.
		if(scaleY != 0) _scaleY = scaleY;
		if(scaleZ != 0) _scaleZ = scaleZ;

		// colliders
		_colliders = _root.GetComponentsInChildren<Collider>();

		_rootTransform = _root.transform;
		
		// This is a virtual call from the constructor, so subclass overrides run before the
		// subclass constructor body.
		_addEventListeners();
	}

	// ASSET
	protected virtual void _buildAsset(ASSET pAsset = 0, string pId = "", SPRITE pSprite = 0){
		if(pAsset == 0 && pSprite != 0) pAsset = ASSET.BasicSprite; // we don't support sprite outside asset instances yet
		// create new gameobject or instantiate new one from asset type
		if(pAsset != 0){
			_root = WMCloud.instance.assets.getAsset(pAsset);
		}else{
			_root = new GameObject((pId != "") ? pId : "EmptyObject");
		}

		// check for renderer
		_sprite = _root.GetComponent<SpriteRenderer>();
		// setSprite dereferences _sprite when pSprite is nonzero, so an asset used with a sprite
		// needs a SpriteRenderer on its root.
		setSprite(pSprite, true); // take the name of the asset if it's our root

		// update sprite data
		_spriteWidth = 0;
		_spriteHeight = 0;
		if(_sprite != null){
			// Bounds are measured once here, in world units. Later setSprite calls leave width,
			// height and origin unchanged.
			_spriteWidth = _sprite.bounds.size.x;
			_spriteHeight = _sprite.bounds.size.y;
		
			if(_sprite.sprite != null){
				// The pivot is in pixels, so dividing by the rect size gives a 0-1 origin.
				// Example: pivot (32, 16) on a 64x64 rect gives origin (0.5, 0.25).
				_origin.x = _sprite.sprite.pivot.x / _sprite.sprite.rect.width;
				_origin.y = _sprite.sprite.pivot.y / _sprite.sprite.rect.height;
			}
		
			_sprite.sortingLayerName = _sortingLayer;
			
		}
	}

	/// <summary>
	/// Disposes the whole subtree depth first. Afterwards position and children are null, so the
	/// element must not be updated or rendered again.
	/// </summary>
	public virtual void dispose(){
		_removeEventListeners();

		_pos 	 = null;
		_velocity 	 = null;
		_origin  = null;

		if(_children != null){
			foreach(Element e in _children){
				e.dispose();
			}
		}

		_children = null;
		_parent 	 = null;
		_sprite 	 = null;

		_rootTransform 	 = null;
		_colliders 		 = null;
		_spriteMask		 = null;
		_spriteMaskChildren = null;

		if(_root != null){
			_destroyRoot();
		}


	}

	// Properties
	public GameObject root{ get { return _root; } }
	public Transform rootTransform { get { return _rootTransform; } }
	/// <summary>
	/// x, y, z and pos do not touch _dirty. render() writes the position only when _dirty or
	/// pos.dirty is set.
	/// </summary>
	public WMPoint pos{ get { return _pos; } set{ _pos = value; }}
	public WMPoint velocity{ get { return _velocity; } set { _velocity = value; } }
	public bool doDelete{ get { return _doDelete; } set { _doDelete = value; } }
	public float x { get{ return _pos.x; } set{ _pos.x = value; } }
	public float y { get{ return _pos.y; } set{ _pos.y = value; } }
	public float z { get{ return _pos.z; } set{ _pos.z = value; } }

	public WMPoint origin{ get { return _origin; } set { _origin = value; } }

	public float scaleX { get{ return _scaleX; } set { _dirty = true; _scaleX = value; } }
	public float scaleY { get{ return _scaleY; } set { _dirty = true; _scaleY = value; } }
	public float scaleZ { get{ return _scaleZ; } set { _dirty = true; _scaleZ = value; } }
	public virtual float scale { 
		get{ return _scaleX; } 
		set { 
			_dirty = true; 
			// The sign of each axis is kept so mirroring survives a uniform rescale. Example: with
			// _scaleX = -2 and _scaleY = 2, setting scale = 3 gives _scaleX = -3 and _scaleY = 3.
			// The getter returns only X, so it can be negative.
			_scaleX = value * (_scaleX<0 ? -1 : 1); 
			_scaleY = value * (_scaleY<0 ? -1 : 1); 
			_scaleZ = value * (_scaleZ<0 ? -1 : 1); 
		} 
	}

	public float rotationX { get{ return _rotationX; } set { _dirty = true; _rotationX = value; } }
	public float rotationY { get{ return _rotationY; } set { _dirty = true; _rotationY = value; } }
	public float rotationZ { get{ return _rotationZ; } set { _dirty = true; _rotationZ = value; } }
	public float rotation { get{ return _rotationZ; } set { _dirty = true; _rotationZ = value; } }

	public float alpha { get{ return _alpha; } set { _dirty = true; _color.a = _alpha = value; } }
	public float multipliedAlpha { get { return _multipliedAlpha; } }
	public float red { get{ return _r; } set { _dirty = true; _color.r = _r = value; } }
	public float green { get{ return _g; } set { _dirty = true; _color.g = _g = value; } }
	public float blue { get{ return _b; } set { _dirty = true; _color.b = _b = value; } }

	public float offsetX { get{ return _offsetX; } set{ _dirty = true; _offsetX = value; } }
	public float offsetY { get{ return _offsetY; } set{ _dirty = true; _offsetY = value; } }
	public float offsetZ { get{ return _offsetZ; } set{ _dirty = true; _offsetZ = value; } }

	public float spriteWidth { get{ return _spriteWidth; } }
	public float spriteHeight { get{ return _spriteHeight; } }

	public float renderWidth { get{ return _spriteWidth * _scaleX; } }
	public float renderHeight { get{ return _spriteHeight * _scaleY; } }

	public bool visible { get{ return _visible; } set { _dirty = true; _visible = value; } }
	public bool dirty { get{ return _dirty; } set{ _dirty = value; } }
	public SpriteMask spriteMask { get { return _spriteMask; }}
	public bool isVisible { get { return _sprite.isVisible; }}

	/// <summary>
	/// Stored only; the renderer's sortingOrder is set through setRenderDepth.
	/// </summary>
	public int depth { get{ return _depth; } set{ _depth = value; } }

	// Sorting layer
	public virtual string setSortingLayer(string pLayer, bool setChildrenToo = true){
		if(_sprite != null){
			_sprite.sortingLayerName = pLayer;
		}
		_sortingLayer = pLayer;

		if(setChildrenToo){
			foreach(Element e in _children){
				// Children are called with the default argument, so the layer reaches the whole
				// subtree.
				e.setSortingLayer(pLayer);
			}
		}

		return pLayer;
	}
	
	public int getRenderDepth(){
		if(_sprite == null) return 0;
		return _sprite.sortingOrder;
	}

	public virtual int setRenderDepth(int pDepth){
		if(_sprite != null){
			_sprite.sortingOrder = pDepth;
		}

		return pDepth;
	}

	public bool contains(float pX, float pY) {
		Debug.Log("CONTAINS: "+pY + ", "+ (_rootTransform.localPosition.y - _origin.y * renderHeight + renderHeight));

		// Box test in parent-local space, with y flipped back to the element's downward axis. The
		// box is renderWidth by renderHeight, shifted from the transform position by origin times
		// size.
		if(pX >= _rootTransform.localPosition.x - _origin.x * renderWidth
			 && pY <= -(_rootTransform.localPosition.y - _origin.y * renderHeight)
			 && pX <= _rootTransform.localPosition.x - _origin.x * renderWidth + renderWidth
			 && pY >= -(_rootTransform.localPosition.y - _origin.y * renderHeight + renderHeight))
		{
			return true;
		}

		return false;
	}

	public SpriteRenderer sprite { get{ return _sprite; } }

	public Element setSprite(SPRITE pSprite, bool pTakeName=false){
		if(pSprite != 0){
			_sprite.sprite = WMCloud.instance.assets.getSprite(pSprite);

			if(pTakeName){
				_root.name = _sprite.sprite.name;
			}

		}

		return this;
	}

	public Material spriteMaterial {
		get{ return _sprite.material; }
		set{ _sprite.material = value; }
	}


	protected virtual void _addEventListeners(){}
	protected virtual void _removeEventListeners(){}

	protected virtual void _destroyRoot(){
		// try destroy and then set to null
		_root.SetActive(false);
		_root = null;
	}

	// Render loop
	public virtual void update(float dt){
		int __size = _children.Count;
		while(__size-- > 0) {
			// Iterates backwards so that removing index __size does not shift children not yet
			// visited. Removed children are also disposed.
			_children[__size].update(dt);
			
			// check flag to delete
			if(_children[__size].doDelete){
				removeElementAtIndex(__size);
			}
			
		}
	}
	
	public virtual T addElement<T>(T pElement) where T : Element{
		_children.Add(pElement);
		
		pElement.rootTransform.parent = _rootTransform;

		pElement.root.layer = _root.layer;
		pElement.parent = this; // allow children to know the parent
		
		// Set to his new parents layer if our parent has it different from Default
		// This will avoid needing to change all display elements to a different layer
		// when the child has its default layer as not visible
		// Example: a child has default layer 'Default' and his parent is in 'Map Mask', by moving
		// the parent to 'Default' the child will also only show because it's using the same layer as
		// his parent's
		
		if(_sortingLayer != "Default"){
			pElement.setSortingLayer(_sortingLayer);
		}

		// Forces the first render to write the transform even if nothing changed since
		// construction.
		pElement.dirty = true;
		
		// Rendering right away places and colors the child before the next frame, with this
		// element's alpha already multiplied in.
		pElement.render();
		
		return pElement;
	}

	public Element removeElement(Element pElement, bool pDispose=true){
		int __size = _children.Count;
			
		while(__size-- > 0){
			if(_children[__size] == pElement){
				// Does not stop at the first match. Every occurrence is removed, walking backwards
				// so indexes stay valid.
				removeElementAtIndex(__size, pDispose);
			}
			
		}
		
		return pElement;
	}
	
	public Element removeElementAtIndex(int pIndex, bool pDispose = true){
		Element __e = _children[pIndex];
			
		_children.RemoveAt(pIndex);
		
		// Pass pDispose false to keep the child alive for re-adding elsewhere.
		if(pDispose){
			__e.dispose();
		}
		
		return __e;
	}
	
	
	protected void _updatePosFromVelocity(float dt){
		_pos.x += _velocity.x * dt;
		_pos.y += _velocity.y * dt;
		_pos.z += _velocity.z * dt;
	}

	public virtual void render(){
		// Visual transform updates
		if(_dirty || _pos.dirty){
			_dirty = false;
			// Element space has y growing downward, so y is negated when written to the engine
			// transform below.
			_pos.dirty = false;

			// add specific element offset
			_rootTransform.localPosition = new Vector3(pos.x + offsetX, -(pos.y + offsetY), pos.z + offsetZ);
			
			// Like y, the angles are negated when converting from element space to engine space.
			_rootTransform.localRotation = Quaternion.Euler(new Vector3(-rotationX, -rotationY, -rotationZ));
			
			_rootTransform.localScale = new Vector3(scaleX, scaleY, scaleZ);

			_postRender();
		}

		// check parent alpha
		_multipliedAlpha = alpha;
		if(_parent != null){
			// The parent renders before its children, so this reads the value it already updated
			// this frame. Example: parent 0.5 and child 0.5 give 0.25.
			_multipliedAlpha *= _parent.multipliedAlpha;
		}

		_applyColor();

		// render children as well
		foreach (Element e in _children) {
			e.render();
		}

		// update object visibility
		if (_root != null)  _root.SetActive(visible);
	}

	/** For custom operations after element has rendered */
	protected virtual void _postRender(){}

	protected virtual void _applyColor(){
		// update sprite color
		if(_sprite != null){
			// Alpha comes from _multipliedAlpha, not _color.a, so a faded parent fades every
			// descendant.
			_sprite.color = new Color(_color.r, _color.g, _color.b, _multipliedAlpha);
		}
		// Need to change color as well if element is using spriteMask
		if (_spriteMask != null)  {
			for(int i = 0; i< _spriteMaskChildren.Length; i++){
				_spriteMaskChildren[i].color = new Color(_color.r, _color.g, _color.b, _multipliedAlpha);
			}
		}	
	}

	public void renderChildren(){
		int __size = _children.Count;
		while(__size-- > 0) {
			_children[__size].render();
			_children[__size].renderChildren();
		}
	}

	public virtual Element setColor(float r = 1, float g = 1, float b = 1, float a = 1){

		red = r;
		green = g;
		blue = b;
		alpha = a;
		
		return this;
	}

	/**
	 * Helper funtion to help set the color in int format (255 to 0) instead of float (1 to 0)
	 */
	public Element setColorInt(int r = 255, int g = 255, int b = 255, int a = 255){
		// Example: 128 gives about 0.502.
		return setColor(r/255f, g/255f, b/255f, a/255f);
	}

	public Element parent { 
		get {			
			return _parent;
		}
		set {
			_parent = value;
		}
	}

}
