/*
 * Pools reusable elements by type. CacheManager owns one ElementCache per registered type, all
 * parented under a persistent root GameObject, and routes each request by its type argument. Each
 * ElementCache keeps returned elements in a stack-like array, and every element it creates is
 * given its returnFunction to come back through. processFill can be called repeatedly to
 * pre-create elements in bounded batches.
 */
using UnityEngine;

public class CacheManager
{
	private System.Collections.Generic.Dictionary<System.Type, ElementCache> _caches;

	private GameObject _cacheRoot;
	private Transform _cacheRootTransform;

	public CacheManager( string pId )
	{
		_caches = new System.Collections.Generic.Dictionary<System.Type, ElementCache>();

		_cacheRoot = new GameObject( pId + "_CacheRoot" ) ;
		// The root survives scene loads, so pooled objects parented under it persist until
		// dispose.
		Object.DontDestroyOnLoad( _cacheRoot );
		_cacheRootTransform = _cacheRoot.transform;
	}

	public void dispose()
	{
		foreach( ElementCache entry in _caches.Values )
		{
			entry.dispose();
		}
		_caches = null;

		Object.Destroy( _cacheRoot );
		_cacheRoot = null;
		_cacheRootTransform = null;
	}

	public void addCache<T>( string pId, int pCacheSize, int pCacheInit, int pResizeStep ) where T : ICacheableElement
	{
		// Dictionary.Add throws if a cache for T already exists, and requestElement throws for a
		// type that was never added.
		_caches.Add( typeof(T), new ElementCache( _cacheRootTransform, typeof(T), pId, pCacheSize, pCacheInit, pResizeStep ) );
	}

	/// <summary>
	/// Stops at the first cache that is not yet full and returns false, so later caches wait for a
	/// later call. True means every cache reached its initial fill.
	/// </summary>
	public bool processFill( int pAmt )
	{
		foreach (ElementCache cache in _caches.Values)
		{
			if (false == cache.fillCache(pAmt))
				return false;
		}

		return true;
	}

	public T requestElement<T>() where T : class, ICacheableElement, new()
	{
		return _caches[typeof(T)].requestElement<T>();
	}
}

public class ElementCache
{
	private GameObject _cacheContainer;
	private Transform _cacheTransform;

	private ICacheableElement[] _cache;
	/// <summary>
	/// Count of stored elements. Slots are filled from index 1 upward, so slot 0 stays empty.
	/// </summary>
	private int _cacheIndex;
	private int _initFill;
	private int _resizeStep;
	private string _id;

	private System.Type _type;

	public ElementCache( Transform pCacheRoot, System.Type pType, string pId, int pCacheSize, int pCacheInit, int pResizeStep = 20 )
	{
		_cacheContainer = new GameObject( pId );
		_cacheContainer.transform.parent = pCacheRoot;

		_id = pId;
		_cacheTransform = _cacheContainer.transform;
		_cache = new ICacheableElement[ pCacheSize ];
		_cacheIndex = 0;
		_initFill = pCacheInit;
		_resizeStep = pResizeStep;
		_type = pType;
	}

	public void dispose()
	{
		Object.Destroy( _cacheContainer );
		_cacheContainer = null;
		_cacheTransform = null;
	}

	public bool fillCache(int pAmt)
	{
		// Only returnFunction raises _cacheIndex, so the loop ends once enough created elements
		// have come back. A positive pAmt caps creations per call: with pAmt 3 and nothing
		// returned yet, three are created and false is returned. Zero or less means no cap.
		while (_cacheIndex < _initFill)
		{
			ICacheableElement _e = System.Activator.CreateInstance( _type ) as ICacheableElement;
			_e.setReturnFunction(returnFunction);
			_e.dispose();
			_e = null;

			if (pAmt > 0)
			{
				if (--pAmt <= 0)
					return false;
			}
		}

		return true;
	}

	public void returnFunction(ICacheableElement pReturn)
	{
		_cacheIndex++;
		// With a size of 10 and a step of 20, the tenth return grows the array to 30.
		if (_cacheIndex >= _cache.Length)
		{
			System.Array.Resize( ref _cache, ( _cache.Length + _resizeStep ) );
			Debug.Log("[ElementCache](returnFunction) Resized " + _id +  " Cache to " + _cache.Length);
		}

		_cache[_cacheIndex] = pReturn;
		pReturn.rootTransform.parent = _cacheTransform;
	}

	public T requestElement<T>() where T : class, ICacheableElement, new()
	{
		T _newElement;
		if (_cacheIndex > 0)
		{
			// Pops the top stored entry. If none is stored, a new T is created and bound to this
			// cache.
			_newElement = _cache[_cacheIndex] as T;
			_cache[_cacheIndex] = null;
			_cacheIndex--;
		}
		else // Create
		{
			_newElement = System.Activator.CreateInstance<T>();
			_newElement.setReturnFunction(returnFunction);
		}

		return _newElement;
	}
}
