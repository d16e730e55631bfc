/*
 * Animates a weapon element with an up-and-down bob and a matching tilt, and applies a one-shot
 * spin to its first child transform. The constructor records the resting Y position and X
 * rotation. Each update offsets both from those origins by the same cosine wave, so changing
 * originY moves the rest point. Spin is applied once per update and then cleared, so a caller must
 * set it every frame it wants rotation.
 */
using UnityEngine;

public class BobbingWeapon : Element
{
	
	private Transform _childTransform;
	
	private float _bobAmount;
	
	private float _weaponBob;
	
	private float _spin = 0;
	
	private float _originY;
	
	private float _originRot;
	
	public BobbingWeapon(ASSET asset = ASSET.NONE, SPRITE sprite = SPRITE.NONE, string id = "", float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1,
	float scaleX = 0, float scaleY = 0, float scaleZ = 0, string layer = "Default", float alpha = 1)
		: base(asset, sprite, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ)
	{
		// The root transform must already have a child when this runs, or GetChild fails.
		_childTransform = this.rootTransform.GetChild(0);
		_bobAmount = 4;
		_weaponBob = 0;
		_spin = 0;
		_originY = _pos.y;
		_originRot = this.rotationX;
	}
	
	override public void dispose()
	{
		_childTransform = null;
		
		base.dispose();
	}
	
	public float bobAmount
	{
		get
		{
			return _bobAmount;
		}
		set
		{
			_bobAmount = value;
		}
	}
	
	public float spin
	{
		get
		{
			return _spin;
		}
		set
		{
			_spin = value;
		}
	}
	
	public float originY
	{
		get
		{
			return _originY;
		}
		set
		{
			_originY = value;
		}
	}
	
	override public void update(float dt)
	{
		base.update(dt);
		
		if (alpha <= 0)
			return;
		
		if (_bobAmount > 0)
		{
			// The phase advances 2 radians per second and wraps at 2π, so one full bob takes about
			// 3.14 seconds.
			_weaponBob = (_weaponBob + dt * 2f) % (Mathf.PI*2f);
			
			// With the default bobAmount of 4, Y swings ±12 around originY and the X rotation
			// swings ±4 around its origin.
			_pos.y = _originY + Mathf.Cos(_weaponBob) * (3f * bobAmount);
			this.rotationX = _originRot + (Mathf.Cos(_weaponBob) * bobAmount);
		}
		
		_childTransform.Rotate(new Vector3(0,0,_spin));
		_spin = 0;
	}
}
