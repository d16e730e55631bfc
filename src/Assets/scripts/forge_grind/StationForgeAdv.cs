/*
 * Adds a second heat zone to the forge station that glides on its own across the heat meter. It
 * picks random targets and eases toward each one along a cosine curve. enable centres both zones
 * and seeds the first target, and each _doRangeMovement call advances the glide, chaining to a new
 * target once the current one is reached. _doMovement keeps the zone inside the meter, colours it
 * by whether the heat indicator sits within it, and adds progress only while it does. disable
 * snaps both zones back to the meter centre.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

internal class StationForgeAdv : StationForge
{
	/// <summary>
	/// Second zone; it shares the meter with _heatRange but has its own target, timing and colour
	/// state.
	/// </summary>
	protected Element _heatRange2;

	/// <summary>
	/// Target x chosen by _toNextDestination2; the current glide ends here.
	/// </summary>
	protected float _rangeDest2;

	/// <summary>
	/// x at the moment the current glide began; the glide interpolates from this value to
	/// _rangeDest2.
	/// </summary>
	protected float _rangeStartPos2;

	/// <summary>
	/// Value of _rangeTimePassed2 when the current glide began, so elapsed glide time is the
	/// difference of the two.
	/// </summary>
	protected float _rangeStartTime2;

	protected float _rangeDuration2;

	/// <summary>
	/// Running clock for the second zone, advanced only in _doRangeMovement.
	/// </summary>
	protected float _rangeTimePassed2;

	public StationForgeAdv(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool)
	{
		// The zone starts at the meter's horizontal centre, drawn with the green zone sprite.
		this._heatRange2 = this._container.addElement<Element>(new Element(ASSET.NONE, SPRITE.forge_zone_green, "Element", this._heatMeter.pos.x + this._heatMeter.spriteWidth / 2f, 200f, -12f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
		this._heatRange.x = this._heatMeter.pos.x + this._heatMeter.spriteWidth / 2f;
		this._heatRange2.setSortingLayer("Particles", true);
	}

	public override void dispose()
	{
		base.dispose();
		this._heatRange2 = null;
	}

	public override void enable()
	{
		base.enable();
		if (!this._isActive)
		{
			return;
		}
		// Both zones restart from the centre so the first glide begins from a known place.
		this._heatRange.x = this._heatMeter.pos.x + this._heatMeter.spriteWidth / 2f;
		this._heatRange2.x = this._heatMeter.pos.x + this._heatMeter.spriteWidth / 2f;
		this._rangeTimePassed2 = 0f;
		this._rangeDest2 = 0f;
		this._rangeStartPos2 = 0f;
		this._rangeStartTime2 = 0f;
		this._rangeDuration2 = 0f;
		// Stops any tween on this zone under the "def" name so it cannot fight the glide started
		// next.
		this._tween.stop(this._heatRange2, "def");
		this._toNextDestination2();
	}

	protected void _toNextDestination2()
	{
		// A new glide begins from wherever the zone is now, so consecutive glides join without a
		// jump.
		this._rangeStartPos2 = this._heatRange2.x;
		this._rangeStartTime2 = this._rangeTimePassed2;
		float distance;
		do
		{
			// Draws a random x across the meter, then clamps it so the whole zone, half its
			// rendered width on each side, stays inside the meter.
			this._rangeDest2 = this._heatMeter.x + this._heatMeter.spriteWidth * WMCloud.instance.random.getRandomFloat(0f, 1f, string.Empty);
			if (this._rangeDest2 < this._heatMeter.pos.x + this._heatRange2.renderWidth / 2f)
			{
				this._rangeDest2 = this._heatMeter.pos.x + this._heatRange2.renderWidth / 2f;
			}
			else if (this._rangeDest2 > this._heatMeter.pos.x + this._heatMeter.spriteWidth - this._heatRange2.renderWidth / 2f)
			{
				this._rangeDest2 = this._heatMeter.pos.x + this._heatMeter.spriteWidth - this._heatRange2.renderWidth / 2f;
			}
			distance = Mathf.Abs(this._rangeDest2 - this._heatRange2.pos.x);
		}
		while (distance / this._heatMeter.spriteWidth < 0.2f);
		// Duration grows with the share of the meter crossed and shrinks as difficulty rises:
		// crossing half the meter at difficulty 2 takes 0.5 × (8.5 − 2) = 3.25 seconds.
		this._rangeDuration2 = distance / this._heatMeter.spriteWidth * (8.5f - (float)WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY));
	}

	public override void disable()
	{
		base.disable();
		WMTweener tweener = this._tween;
		Element range2 = this._heatRange2;
		// A near-zero duration makes the snap of both zones back to the meter centre effectively
		// immediate.
		float duration = 0.001f;
		Dictionary<string, float> dictionary = new Dictionary<string, float>();
		dictionary.Add("x", this._heatMeter.pos.x + this._heatMeter.spriteWidth / 2f);
		tweener.tween(range2, duration, dictionary, true, EASE.EASE, 0f, string.Empty);
		WMTweener tweener2 = this._tween;
		Element range = this._heatRange;
		float duration2 = 0.001f;
		dictionary = new Dictionary<string, float>();
		dictionary.Add("x", this._heatMeter.pos.x + this._heatMeter.spriteWidth / 2f);
		tweener2.tween(range, duration2, dictionary, true, EASE.EASE, 0f, string.Empty);
	}

	protected override void _stationComplete()
	{
		// Only an active station may finish, so a call arriving after disable is ignored.
		if (!this._isActive)
		{
			return;
		}
		base._stationComplete();
	}

	public override void update(float dt)
	{
		base.update(dt);
	}

	protected override void _doMovement(float dt)
	{
		base._doMovement(dt);
		// Clamps again after the eased step, using the same bounds as target picking.
		if (this._heatRange2.pos.x < this._heatMeter.pos.x + this._heatRange2.renderWidth / 2f)
		{
			this._heatRange2.pos.x = this._heatMeter.pos.x + this._heatRange2.renderWidth / 2f;
		}
		else if (this._heatRange2.pos.x > this._heatMeter.pos.x + this._heatMeter.spriteWidth - this._heatRange2.renderWidth / 2f)
		{
			this._heatRange2.pos.x = this._heatMeter.pos.x + this._heatMeter.spriteWidth - this._heatRange2.renderWidth / 2f;
		}
		// The indicator counts as inside when its distance from the zone centre is at most half
		// the zone's scaled sprite width.
		if ((double)Mathf.Abs(this._heatIndicator.pos.x - this._heatRange2.pos.x) > (double)this._heatRange2.spriteWidth * 0.5 * (double)this._heatRange2.scaleX)
		{
			this._heatRange2.setSprite(SPRITE.forge_zone_red, false);
			foreach (ParticleSystem particleSystem in this._feedbackPosOk.particles)
			{
				particleSystem.enableEmission = false;
			}
			foreach (ParticleSystem particleSystem in this._feedbackPosGood.particles)
			{
				particleSystem.enableEmission = false;
			}
			foreach (ParticleSystem particleSystem in this._feedbackPosPerfect.particles)
			{
				particleSystem.enableEmission = false;
			}
			// Only the first negative particle system is switched on here.
			this._feedbackNeg.particles[0].enableEmission = true;
		}
		else
		{
			this._heatRange2.setSprite(SPRITE.forge_zone_green, false);
			foreach (ParticleSystem particleSystem in this._feedbackPosPerfect.particles)
			{
				particleSystem.enableEmission = true;
			}
			this._feedbackNeg.particles[0].enableEmission = false;
			// Progress grows by elapsed time only while the indicator is inside this zone, and is
			// published in thousandths: 1.2346 seconds becomes 1235.
			this._heatProgress += dt;
			WMCloud.instance.setInt(CLOUD.INT_PROGRESS, Mathf.RoundToInt(this._heatProgress * 1000f));
		}
	}

	protected override void _doRangeMovement(float dt)
	{
		base._doRangeMovement(dt);
		this._rangeTimePassed2 += dt;
		// Cosine ease 0.5 × (1 − cos(π t / duration)) gives 0 at the start, 0.5 halfway and 1 at
		// the end, slowing at both ends.
		float progress = -0.5f * (Mathf.Cos(3.1415925f * (this._rangeTimePassed2 - this._rangeStartTime2) / this._rangeDuration2) - 1f);
		this._heatRange2.pos.x = this._rangeStartPos2 * (1f - progress) + this._rangeDest2 * progress;
		// Once the glide's time is used up, the next target is picked starting from the zone's
		// current x.
		if (this._rangeTimePassed2 > this._rangeDuration2 + this._rangeStartTime2)
		{
			this._toNextDestination2();
		}
	}
}
