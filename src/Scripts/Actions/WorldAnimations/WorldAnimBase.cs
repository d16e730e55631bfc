using UnityEngine;
using System.Collections.Generic;

// flip-book of the army in the fighting backgrounds: steps through _spriteList on its SpriteRenderer
public class WorldAnimBase : MonoBehaviour
{
	protected const float _FRAME_TIME = 0.0833f; // 12 frames a second
	
	protected SpriteRenderer _sprite;
	protected List<SPRITE> _spriteList;
	protected int _frame;
	protected float _frameTimer;
	
	public WorldAnimBase()
	{
		_spriteList = new List<SPRITE>();
		_frame = 0;
		_frameTimer = 0f;
	}
	
	// each animation fills _spriteList and sets _sprite
	protected virtual void _setSprites()
	{
	}
	
	void Start()
	{
		_spriteList.Clear();
		_setSprites();
		_frame = 0;
		_showFrame();
	}
	
	void Update()
	{
		if(_sprite == null || _spriteList.Count == 0)
		{
			return;
		}
		
		_frameTimer += Time.deltaTime;
		if(_frameTimer < _FRAME_TIME)
		{
			return;
		}
		
		while(_frameTimer >= _FRAME_TIME)
		{
			_frameTimer -= _FRAME_TIME;
			_frame = (_frame + 1) % _spriteList.Count;
		}
		_showFrame();
	}
	
	private void _showFrame()
	{
		if(_sprite != null && _spriteList.Count > 0)
		{
			_sprite.sprite = WMCloud.instance.assets.getSprite(_spriteList[_frame]);
		}
	}
}
