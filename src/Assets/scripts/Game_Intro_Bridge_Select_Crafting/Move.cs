/*
 * Tap target that slides toward the stage centre from the side it spawned on, at one speed for all
 * instances. Each paired TAP_UP or TAP_DOWN move owns a bridge sprite. Its x-scale is set from the
 * gap to the partner and then resized in update as the moves cross the centre. The static
 * _yPosIndex is shared by every instance: unpaired moves pick a new lane, and paired ones reuse
 * the last lane.
 */
using System;
using UnityEngine;

class Move: Element
{
	public static float BG_OFFSET = 0;

	/// <summary>
	/// The static initializer runs once, so a later difficulty change does not alter the speed.
	/// Difficulty 2 gives 420 + 100 = 520 per unit of dt.
	/// </summary>
	private static float _SPEED = 420 + 50 * WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY);
	private const float _FADE_DIST = 50;

	private static int _yPosIndex = 0;

	public MOVE_TYPE	type;
	public Move			pairing;
	private Element		_bridge;
	public bool			isLeft;
	public bool			isPaused;

	public float		bridgeBaseScale;

	public Move(MOVE_TYPE pMoveType, string pLayer = "Particles", Move pPairing = null, SPRITE asset = 0, float px = 0, float py = 0, float pz = 0
	) : base(ASSET.NONE, asset, "", px, py, pz, 0, 0, 0, 1, 0, 0, 0, "Particles", 1) 
	{
		type = pMoveType;
		// px is an offset from the centre, so a negative px makes the move left-side. This class
		// sets isLeft only here.
		pos.x += ConstantsApp.STAGE_CENTER_X + BG_OFFSET;

		isLeft = pos.x < ConstantsApp.STAGE_CENTER_X + BG_OFFSET;

		// SET UP TYPE INFORMATION
		switch (type)
		{
			case MOVE_TYPE.TAP_UP: // BARNACLE AND BAIT
				pairing = pPairing;
				pos.z = -1.5f;
				pz = -1.5f;
				break;
			case MOVE_TYPE.TAP_DOWN: // BAIT
				pairing = pPairing;
				pos.z = -1.6f;
				pz = -1.6f;
				break;
		}

		int toChoose = 0;
		if (pPairing != null)
		{
			toChoose = _yPosIndex;
		}
		else
		{
			// Only switch lanes if on the baited phase.
			do {
				// Rerolls until the lane index differs from the previous one, so consecutive
				// unpaired moves get different indexes.
				toChoose = Mathf.FloorToInt(UnityEngine.Random.Range(0, (float)3));
			} while(toChoose == _yPosIndex);

			_yPosIndex = toChoose;
		}

		switch (toChoose)
		{
			case 0:
				pos.y = ConstantsApp.STAGE_CENTER_Y - 150;
				break;
			case 1:
				pos.y = ConstantsApp.STAGE_CENTER_Y;
				break;
			case 2:
				pos.y = ConstantsApp.STAGE_CENTER_Y + 150;
				break;
		}

		if (pairing != null)
		{
			SetPairing(pairing);
		}
	}

	public void SetPairing(Move pPairing)
	{
		pairing = pPairing;

		if (type == MOVE_TYPE.TAP_UP) // BARNACLE AND BAIT
		{
			if(isLeft)
			{
				_bridge = new Element(ASSET.NONE, SPRITE.quench_button_hold, "Element", 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, "Army", 1); // Pair with RIGHT
				// Width in sprite widths is the gap to the partner, negated on the left side. For
				// example, a 400 gap with a 200-wide sprite gives -2 on the left and 2 on the
				// right. pairing must be non-null here.
				_bridge.scaleX = -1 * (Mathf.Abs(Mathf.Abs(Mathf.Abs(pos.x - pairing.pos.x))) / _bridge.spriteWidth);
			}
			else
			{
				_bridge = new Element(ASSET.NONE, SPRITE.quench_button_hold, "Element", 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, "Army", 1); // Pair with LEFT
				_bridge.scaleX = (Mathf.Abs(Mathf.Abs(Mathf.Abs(pos.x - pairing.pos.x))) / _bridge.spriteWidth);
			}

			addElement(_bridge);
		}
		else if (type == MOVE_TYPE.TAP_DOWN) // BAIT
		{
			if(isLeft)
				_bridge = new Element(ASSET.NONE, SPRITE.quench_button_hold, "Element", 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, "Army", 1); // Pair with LEFT
			else
				_bridge = new Element(ASSET.NONE, SPRITE.quench_button_hold, "Element", 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, "Army", 1); // Pair with RIGHT

			// A TAP_DOWN bridge starts at zero width and is only given width in update once the
			// move passes the centre.
			_bridge.scaleX = 0;
			addElement(_bridge);
		}

		if(_bridge != null)
			bridgeBaseScale = _bridge.scaleX;
	}

	public override void dispose()
	{
		base.dispose();
		_bridge = null;
	}

	public override void update(float dt)
	{
		base.update(dt);

		// MOVE THIS ITEM ACROSS THE SCREEN
		if(!isPaused)
		{
			if (!isLeft)
			{
				pos.x -= _SPEED * dt;

				if (pos.x < ConstantsApp.STAGE_CENTER_X + BG_OFFSET && _bridge != null)
				{
					if(type == MOVE_TYPE.TAP_DOWN)
					{
						// Width follows the distance past the centre, held between 0 and minus the
						// partner's base scale. For example, 100 past with a 200-wide sprite gives
						// -0.5. The clamp reads pairing, so it must be set.
						_bridge.scaleX = -1 * ((ConstantsApp.STAGE_CENTER_X + BG_OFFSET) - pos.x) / _bridge.spriteWidth;

						if(_bridge.scaleX > 0)
							_bridge.scaleX = 0;
						else if(_bridge.scaleX < -pairing.bridgeBaseScale)
							_bridge.scaleX = -pairing.bridgeBaseScale;
					}
				}
				else if (pairing != null && pairing.pos.x < ConstantsApp.STAGE_CENTER_X + BG_OFFSET && _bridge != null && type == MOVE_TYPE.TAP_UP)
				{
					// Once the partner has crossed, this bridge's magnitude shrinks as the move
					// nears the centre.
					_bridge.scaleX = -1 * ((ConstantsApp.STAGE_CENTER_X + BG_OFFSET) - pos.x) / _bridge.spriteWidth;
				}
			}
			else
			{
				pos.x += _SPEED * dt;

				if (pos.x > ConstantsApp.STAGE_CENTER_X + BG_OFFSET && _bridge != null)
				{
					if(type == MOVE_TYPE.TAP_DOWN)
					{
						_bridge.scaleX = (pos.x - (ConstantsApp.STAGE_CENTER_X + BG_OFFSET)) / _bridge.spriteWidth;

						if(_bridge.scaleX > -pairing.bridgeBaseScale)
							_bridge.scaleX = -pairing.bridgeBaseScale;
					}
				}
				else if (pairing != null && pairing.pos.x > ConstantsApp.STAGE_CENTER_X + BG_OFFSET && _bridge != null && type == MOVE_TYPE.TAP_UP)
				{
					_bridge.scaleX = (pos.x - (ConstantsApp.STAGE_CENTER_X + BG_OFFSET)) / _bridge.spriteWidth;
				}
			}
		}
	}
}
