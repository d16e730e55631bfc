/*
 * A tappable target for a hammer-timing minigame: a cover sprite plus rings that rotate and shrink
 * each update until tapped or until they drop below 0.3 scale. enable() must run first; it
 * activates the circle, adds the first ring, tints it from red toward green and fades the circle
 * in. Each tap or miss removes the front ring, briefly shows a hidden label, and dispatches a
 * HAMMER_TAP event; nextRing adds more rings while _ringCount counts down. In adv mode a circle
 * can become a no-tap target with its own sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class TapCircle: Element
{
	private WMTweener _tween;
	private WMRect _hitbox;
	private TextLocalized _helper;
	private List<Element> _rings;
	private bool _isActive;
	private Element _cover;

	private int _ringCount;

	/// <summary>
	/// Seconds during which tapped and missed both return early; set to 0.2 by missed and counted
	/// down in update.
	/// </summary>
	private float _immunity;

	/// <summary>
	/// A ring loses 1.2 scale every _shrinkTime seconds, so in adv mode it shrinks 1.2 in 0.85 s.
	/// </summary>
	private float _shrinkTime;

	private bool _dontTap;

	private bool _adv;

	public float shrinkTime { get { return _shrinkTime; } }

	public bool isPaused;

	public TapCircle(int pRingCount, WMTweener pTween, SPRITE pAsset = 0, float x = 0, float y = 0, float z = -1, bool adv = false, bool forceNoHit = false) : base(ASSET.NONE, pAsset, "", x, y, z) 
	{
		_ringCount = pRingCount;

		setSortingLayer("Particles", true);

		_adv = adv;

		if(_adv)
		{
			// Random.Range with ints excludes the max, so this is a one-in-four chance.
			if(forceNoHit || UnityEngine.Random.Range(0, 4) == 0)
			{
				_dontTap = true;
				pAsset = SPRITE.hammer_hit_no;
			}
		}

		_cover = addElement(new Element(ASSET.NONE, pAsset, "Element", 0f, 0f, -2, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
		_tween = pTween;
		// A 148 by 148 square centred on the position at construction; nothing here moves it
		// afterwards.
		_hitbox = new WMRect(pos.x - 74, pos.y - 74, 148, 148); 
		_helper = addElement(new TextLocalized("miss", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 0, -4, 0)); // not visible
		_helper.alpha = 0f;
		_rings = new List<Element>();
		_isActive = false;
		alpha = 0;

		_immunity = 0;

		isPaused = false;
	}

	public bool dontTap { get { return _dontTap; } }
	public override void dispose()
	{
		base.dispose();
		_tween = null;
		_hitbox = null;
		_helper = null;
		_rings = null;
		_cover = null;
	}

	public override void update(float dt)
	{
		base.update(dt);
	
		// May go negative; only a value above zero blocks input.
		_immunity -= dt;

		// START SHRINKING RINGS
		if (_isActive)
		{
			// ITERATE THROUGH RINGS
			foreach (Element ring in _rings)
			{
				if (!ReferenceEquals(ring, null) && !isPaused)
				{
					// CORE SHRINKING FUNCTION USES THIS TO DECREMENT SCALE
					ring.rotationZ += 2;

					if(ring.scale > 0)
					{               
						//                 inverse of scale over time of life cycle
						ring.scale -= (1.2f / _shrinkTime *(dt));

						// KILLS RING ONCE TO SMALL
						if (ring.scale < .3f)
						{
							ring.scale = 0f;

							// missed removes this ring from _rings, and changing the list
							// mid-foreach would throw, so the loop must break.
							missed();

							// break from foreach to stop multiple rings from trying
							// to miss at the same time.
							break;
						}
					}
				}
			}
		}
	}

	public WMRect hitbox
	{
		get { return _hitbox; }
	}

	public bool isActive
	{
		get { return _isActive; }
	}


	public int ringCount
	{
		get { return _ringCount; }
	}

	private void _addRing()
	{
		// Counts rings still to come; nothing here stops it going below zero.
		_ringCount--;
		Element ring = new Element(ASSET.NONE, SPRITE.glow_round, "Element", 0f, 0f, -1f, 0f, 0f, WMCloud.instance.random.getRandomFloat(0f, 361f, ""), 1.5f, 0f, 0f, 0f, "Default", 1f);
		addElement(ring);
		_rings.Add(ring);
	}

	private void _onRingTapped()
	{
		tapped();
	}

	public void enable()
	{
		_isActive = true;
		
		if(_adv)
			_shrinkTime = .85f;
		else
			_shrinkTime = 1f;

		_addRing();
		_rings[0].red = 1f;
		_rings[0].green = 0f;
		_rings[0].blue = 0f;

		// Only the front ring is coloured. With _shrinkTime 1 the red fade runs 0.3 s and the
		// green rise 0.2 s.
		_tween.tween(_rings[0], _shrinkTime / 2f - .2f, new Dictionary<string,float>() { {"red", 0f} }, true, EASE.LINEAR, .4f, "clr"); // RED FADE BY SHRINK TIME / 2
		_tween.tween(_rings[0], _shrinkTime / 2f - .3f, new Dictionary<string,float>() { {"green", 1f} }, true, EASE.LINEAR, _shrinkTime / 2f, "clr2"); // GREEN CHANGE AFTER SHRINK TIME / 2
		_tween.tween(this, 0.2f, new Dictionary<string,float>() { {"alpha", 1f} }, true, EASE.LINEAR).onComplete (
			delegate {
				if (_tween != null)
				{
					_tween.tween(this, 0.1f, new Dictionary<string, float>() { { "scale", 1.25f } }, true, EASE.LINEAR);
				}
			}
		);
	}

	public void nextRing()
	{
		_addRing();
	}

	public int tapped()
	{
		// Returns 0 when no hit counts: inactive, no ring, or within the post-miss immunity.
		if (!_isActive || _rings.Count < 1 || ReferenceEquals(_rings[0], null) || _immunity > 0)
			return 0;

		Element ring = _rings[0];

		bool isPerfectHit = false;

		// A no-tap circle still removes the ring and returns 1.
		if (_dontTap)
			WMCloud.instance.sound.playClip(SOUND.scrape1_high, 0.5f, true, false, false, 0.9f + UnityEngine.Random.value * 0.2f);
		else if (Mathf.Abs(0.3f - ring.scale) < .35f)
		{
			WMCloud.instance.modifyInt(CLOUD.INT_PROGRESS, 1);
			_helper.setText("perfect");
			WMCloud.instance.sound.playClip(SOUND.Ilmarinen_hammer, 0.5f, true, false, false, 0.9f + UnityEngine.Random.value * 0.2f);
			isPerfectHit = true;
		}
		else
		{
			WMCloud.instance.modifyInt(CLOUD.INT_PROGRESS, 1);
			_helper.setText("good");
			WMCloud.instance.sound.playClip(SOUND.sword_small_clang07, 0.5f, true, false, false, 0.5f + UnityEngine.Random.value * 0.3f);
		}

		_tween.stopObject(ring);

		// just set up for deletion incase DisplayObjectContainer is getting sent straight from the stage
		// rather than being added under another container
		ring.doDelete = true;

		// Kept before removal so the event carries the scale at the moment of the tap.
		float runningScale = ring.scale;

		// remove from list
		_rings.RemoveAt(0);

		_helper.alpha = 1f;
		
		_tween.tween(_helper, 0.5f, new Dictionary<string,float>() { {"alpha", 0f} }, true, EASE.EASE_IN);

		WMCloud.instance.dispatcher.dispatchEvent(
			WMEvent.EventWithKeysAndObjects(
				EVENT.HAMMER_TAP, 
				new WMDictionary<string, object>() { 
					{"hit", true}, 
					{"dontTap", _dontTap},
					{"ringScale", runningScale} 
				}
			)
		);

		// On the last ring the circle is deleted at once, with no fade-out as in missed.
		if (_rings.Count == 0) // TWEEN OUT
		{
			_isActive = false;
			doDelete = true;
		}
		else
		{
			_tween.tween(_cover, .15f, new Dictionary<string,float>() { {"scale", 2f} }, true, EASE.LINEAR).onComplete( delegate { 
				// The circle may have been disposed, deleted or emptied during the 0.15 s grow
				// tween.
				if(_cover != null && _tween != null && !doDelete && _isActive)
					_tween.tween(_cover, .2f, new Dictionary<string,float>() { {"scale", 1f} }, true, EASE.LINEAR); 
			}); // TWEEN OUT
		}
		
		// 2 rewards a perfect hit, 1 any other counted tap.
		if (isPerfectHit)
			// SPECIAL PERFECT HIT REWARD
			return 2;
		else
			// HIT REWARD
			return 1;
	}

	public void missed()
	{
		if (!_isActive || _rings.Count < 1 || ReferenceEquals(_rings[0], null) || _immunity > 0)
			return;

		Element ring = _rings[0];

		_helper.setText("miss");
		// Blocks a tap or another miss for 0.2 s after this one.
		_immunity = .2f;

		_tween.stopObject(ring);

		// just set up for deletion incase DisplayObjectContainer is getting sent straight from the stage
		// rather than being added under another container
		ring.doDelete = true;

		// remove from list
		_rings.RemoveAt(0);

		// No-tap circles show no miss label.
		if (!_dontTap)
		{
			_helper.alpha = 1f;
			_tween.tween(_helper, 0.5f, new Dictionary<string,float>() { {"alpha", 0f} }, true, EASE.EASE_IN);
		}

		WMCloud.instance.dispatcher.dispatchEvent(
			WMEvent.EventWithKeysAndObjects(
				EVENT.HAMMER_TAP, 
				new WMDictionary<string, object>() { 
					{"hit", false}, 
					{"dontTap", _dontTap},
					{"ringScale", 0f} 
				}
			)
		);

		if (_rings.Count == 0) // TWEEN OUT
		{
			// _isActive stays true until the fade ends, but the empty list makes tapped and missed
			// return early meanwhile.
			_tween.tween(this, 0.2f, new Dictionary<string,float>() { {"alpha", 0f}, {"scale", 0f} }, true, EASE.LINEAR).onComplete(
				delegate { 
					_isActive = false;
					doDelete = true;
				}
			);
		}
	}
}
