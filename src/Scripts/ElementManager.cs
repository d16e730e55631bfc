/*
 * Keeps top-level Elements in a slot array under one container GameObject that survives scene
 * loads, and drives their per-frame update and render. addElement fills the lowest empty slot,
 * growing the array in steps of 50 when every slot is taken, then parents the element's root under
 * the container on the manager's layer. update walks the slots from last to first, disposing and
 * clearing any element flagged doDelete and rendering the rest. removeElement and removeElementAt
 * only clear the slot, leaving the element undisposed and its GameObject still under the
 * container.
 */
using UnityEngine;

public class ElementManager {

	private Element[] _elements;
	private string _id;

	// rendering
	private GameObject _container;
	private Transform _containerTransform;
	private int _defaultLayer;

	/** Constructor */
	public ElementManager (string pId, int pDefaultLayer = 0){
		_id = pId;

		_container = new GameObject("ElementManager " + _id);
		// Because the container persists across scene loads, dispose must destroy it explicitly.
		GameObject.DontDestroyOnLoad(_container);

		_container.layer = pDefaultLayer;
		
		_containerTransform = _container.transform;
		
		_defaultLayer = pDefaultLayer;

		_elements = new Element[100];

	}

	public void dispose(){
		
		for(int i = 0; i < _elements.Length; i++){
			if(_elements[i] == null) continue;

			_elements[i].dispose();
		}

		_elements = null;

		GameObject.Destroy(_container);
		_container = null;
		_containerTransform = null;
		
		_id = null;
	}

	// PROPERTIES
	public GameObject root { get { return _container; } }
	public Transform rootTransform { get { return _containerTransform; } }

	/** RENDER LOOP */
	public void update(float dt) {
		int __size = _elements.Length;
			
		while(__size-- > 0){
			// Empty slots are expected here, because removal and deletion leave holes instead of
			// compacting the array.
			if(_elements[__size] == null){
				continue;
			}

			_elements[__size].update(dt);

			// Remove from the display list if it has been flagged as doDispose
			if(_elements[__size].doDelete){
				// A deleted element is disposed and nulled in the same pass, so it is never
				// rendered again.
				_elements[__size].dispose();

				_elements[__size] = null;
			}else{
				_elements[__size].render();
			}

		}

	}

	// ELEMENTS
	public T addElement<T>(T pElement) where T : Element{

		int __free = _getFreeElementIndex();
		
		// A full array makes the index equal Length, so growing first makes that index valid.
		if(__free >= _elements.Length){
			enlargeArrayTo(_elements.Length + 50);
		}
		
		_elements[__free] = pElement;
		pElement.root.layer = _defaultLayer;
		pElement.root.transform.parent = _container.transform;
		
		pElement.render();
		
		return pElement;
	}
	
	public void enlargeArrayTo(int pMinAmount){
		// Rounds up to the next multiple of 50 strictly above the request: 100 + 50 = 150 gives (3
		// + 1) * 50 = 200.
		pMinAmount = (Mathf.FloorToInt(pMinAmount / 50f) + 1) * 50;

		if(_elements.Length >= pMinAmount) return;
		
		Element[] __old = _elements;
		
		_elements = new Element[pMinAmount];
		
		for(int i = 0; i < __old.Length; i++){
			_elements[i] = __old[i];
		}
		
		__old = null;
		
		Debug.Log("[ElementManager](_enlargeArray) Enlarged array to " + _elements.Length);
	}
	
	private int _getFreeElementIndex(){
		for(int i = 0; i < _elements.Length; i++){
			if(_elements[i] == null){
				return i;
			}
		} 
		
		// Length signals that no slot is free.
		return _elements.Length;
	}
	
	public Element removeElement(Element pElement){
		int len = _elements.Length;
			
		while(len-- > 0){
			if (_elements[len] == pElement) {
				removeElementAt(len);
			}

		}

		return pElement;
	}

	public Element removeElementAt(int pIndex){
		Element __e = _elements[pIndex];

		_elements[pIndex] = null;

		return __e;
	}

	public void Hide(){
		_container.SetActive(false);
	}

	public void Show(){
		_container.SetActive(true);
	}
}
