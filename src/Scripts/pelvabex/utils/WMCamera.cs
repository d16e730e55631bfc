using UnityEngine;

/**
 * A world's camera: the scene's camera object of the given name (made when the scene has none),
 * placed each update from pos in game space (y down), as Elements are.
 */
public class WMCamera
{
	private WMPoint _pos;
	private Camera _worldCamera;

	public WMCamera(string pName)
	{
		GameObject holder = GameObject.Find(pName);
		if (holder == null)
		{
			holder = new GameObject(pName);
		}

		_worldCamera = holder.GetComponent<Camera>();
		if (_worldCamera == null)
		{
			_worldCamera = holder.AddComponent<Camera>();
		}

		Vector3 position = holder.transform.position;
		_pos = new WMPoint(position.x, -position.y, position.z);
	}

	public void dispose()
	{
		_pos = null;
		_worldCamera = null;
	}

	public WMPoint pos { get { return _pos; } }
	public Camera worldCamera { get { return _worldCamera; } }

	public void update(float dt)
	{
		if (_pos.dirty)
		{
			_pos.dirty = false;
			_worldCamera.transform.position = new Vector3(_pos.x, -_pos.y, _pos.z);
		}
	}

	// Fights are seen in perspective (the engine's default field of view): moving the camera back zooms out
	public void setForWorldFighting()
	{
		_worldCamera.orthographic = false;
	}

	// The crafting stations and the story pages are flat: one world unit a stage pixel
	public void setForWorldCrafting()
	{
		_setFlat();
	}

	public void setForWorldStory()
	{
		_setFlat();
	}

	private void _setFlat()
	{
		_worldCamera.orthographic = true;
		_worldCamera.orthographicSize = ConstantsApp.STAGE_HEIGHT / 2f;
	}
}
