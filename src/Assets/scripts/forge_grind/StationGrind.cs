/*
 * Runs a grinding minigame in which the player holds down and drags the blade sideways across a
 * wheel, while the blade's grind result drives the spark and feedback particles. Drag input
 * becomes velocity in _updateBlade. update applies that velocity with per-frame drag and clamps
 * the blade to the stage. Whenever INT_PROGRESS reaches INT_PROGRESS_MAX, the station either asks
 * for an upward swipe to flip the blade while flips remain, or else finishes and scores by total
 * elapsed time. onInput handles press, release and the flip swipe, and _MultitouchInput tracks one
 * dragging touch that was off the spin button when picked.
 */
using System.Collections.Generic;
using UnityEngine;

internal class StationGrind : Station
{
	private const float _ACCEL_SPEED = 0.1f;

	private const float _DRAG = 0.9f;

	protected GrindBlade _blade;

	private Element _wheelModel;

	private Element _flipArrow;

	private TextLocalized _flipText;

	protected ParticleElement _sparksBad;

	protected ParticleElement _sparksGood;

	protected bool _grinding;

	/// <summary>
	/// True while the station waits for an upward swipe; the blade is not ground and the flip arrow
	/// keeps looping.
	/// </summary>
	protected bool _flipReady;

	private float _pointerX;

	/// <summary>
	/// Flips still required before a full bar finishes the station; it starts at the crafting
	/// difficulty.
	/// </summary>
	protected int _flipsToWin;

	/// <summary>
	/// Seconds since enable, summed in each update that gets past the active check; it drives the
	/// score.
	/// </summary>
	private float _totalTime;

	/// <summary>
	/// Random shake added to the blade this frame, removed at the start of the next update so the
	/// blade does not drift.
	/// </summary>
	private WMPoint _weaponOffset;

	/// <summary>
	/// Horizontal speed added to the blade's x each update, then multiplied by 0.9.
	/// </summary>
	protected float _weaponDragVel;

	protected float _prevMouseX;

	/// <summary>
	/// The one touch used for dragging, held from when it is picked until its UP phase.
	/// </summary>
	protected WMPointer _pointerDrag;

	/// <summary>
	/// Lets update and onInput run while true even when the station is inactive.
	/// </summary>
	protected bool _tutActive;

	public StationGrind(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool, false)
	{
		this._bg = this._container.addElement<Element>(new Element(ASSET.NONE, SPRITE.bg_forge, "Element", this._posOffset.x + ConstantsApp.STAGE_CENTER_X, this._posOffset.y + ConstantsApp.STAGE_CENTER_Y, 0f, 0f, 0f, 0f, ConstantsApp.STAGE_WIDTH / 1024f, 0f, 0f, 0f, "Default", 1f));
		this._wheelModel = this._container.addElement<Element>(new Element(ASSET.grind_wheel_3d, SPRITE.NONE, "Element", this._posOffset.x + 4949f - 4149f, 832f, -515f, 0f, 200f, 0f, 400f, 0f, 0f, 0f, "Default", 1f));
		this._wheelModel.addElement<Element>(new Element(ASSET.NONE, SPRITE.grind_wheel_stand, "Element", 0.04114706f, 0.17f, -0.2751387f, 0f, -200f, 0f, 0.003953133f, 0f, 0f, 0f, "Default", 1f));
		this._wheelModel.addElement<Element>(new Element(ASSET.NONE, SPRITE.grind_wheel_stand, "Element", 0.01579952f, 0.17f, -1.346588f, 0f, -200f, 0f, 0.003953133f, 0f, 0f, 0f, "Default", 1f));
		this._blade = this._container.addElement<GrindBlade>(new GrindBlade(this._tween, this._posOffset.x, this._posOffset.x, 408f, -400f));
		this._weaponOffset = new WMPoint(0f, 0f, 0f);
		this._flipArrow = this._container.addElement<Element>(new Element(ASSET.NONE, SPRITE.grind_swipe_arrow, "Element", ConstantsApp.STAGE_WIDTH - 125f + this._posOffset.x, 401f, -360f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
		this._flipArrow.alpha = 0f;
		this._flipText = this._container.addElement<TextLocalized>(new TextLocalized("flip", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, ConstantsApp.STAGE_WIDTH - 125f + this._posOffset.x, 450f, -300f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, string.Empty));
		this._flipText.alpha = 0f;
		this._sparksBad = this._container.addElement<ParticleElement>(new ParticleElement(ASSET.Crafting_Grind_Sparks_1, SPRITE.NONE, string.Empty, this._posOffset.x + 662f, 460f, -400f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
		this._sparksGood = this._container.addElement<ParticleElement>(new ParticleElement(ASSET.Crafting_Grind_Sparks_2, SPRITE.NONE, string.Empty, this._posOffset.x + 662f, 460f, -400f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
		// The four feedback emitters are moved onto the spark origin so all effects come from the
		// grinding point.
		this._feedbackPosOk.pos.toPoint(this._sparksGood.pos);
		this._feedbackPosGood.pos.toPoint(this._sparksGood.pos);
		this._feedbackPosPerfect.pos.toPoint(this._sparksGood.pos);
		this._feedbackNeg.pos.toPoint(this._sparksGood.pos);
		// Every emitter starts silent; update switches them each frame by grind result.
		foreach (ParticleSystem particleSystem in this._sparksGood.particles)
		{
			particleSystem.enableEmission = false;
		}
		foreach (ParticleSystem particleSystem in this._sparksBad.particles)
		{
			particleSystem.enableEmission = false;
		}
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
		foreach (ParticleSystem particleSystem in this._feedbackNeg.particles)
		{
			particleSystem.enableEmission = false;
		}
		UnityEngine.Debug.Log(this._posOffset.x + " x offset grind");
	}

	public override void dispose()
	{
		base.dispose();
		this._blade = null;
		this._wheelModel = null;
		this._flipArrow = null;
		this._flipText = null;
		this._sparksGood = null;
		this._sparksBad = null;
		this._weaponOffset = null;
		if (this._pointerDrag != null)
		{
			this._pointerDrag.dispose();
			this._pointerDrag = null;
		}
	}

	public override void enable()
	{
		base.enable();
		if (!this._isActive)
		{
			return;
		}
		// The bar fills to 50 before each flip or completion.
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS_MAX, 50);
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);
		// Difficulty d means d flips and so d + 1 full bars; at difficulty 2 the sequence is fill,
		// flip, fill, flip, fill, done.
		this._flipsToWin = WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY);
		this._blade.alpha = 1f;
		this._blade.resetGrindSpots();
		this._blade.introTween();
		this._weaponDragVel = 0f;
		this._scoreUnit = 0f;
		this._totalTime = 0f;
	}

	public override void disable()
	{
		base.disable();
		this._grinding = false;
		WMCloud.instance.sound.stopClip(SOUND.maa_sfx_grinder_loop);
		this._weaponDragVel = 0f;
		this._blade.alpha = 0f;
		this._flipReady = false;
		// Clearing _flipReady ends the prompt loop in _showFlipArrow, and the arrow and text are
		// hidden at once.
		this._tween.stop(this._flipArrow, "def");
		this._flipArrow.alpha = 0f;
		this._flipText.alpha = 0f;
	}

	public override void update(float dt)
	{
		base.update(dt);
		if (!this._isActive && !this._tutActive)
		{
			return;
		}
		// Velocity decays by 10% per frame, not per second, so a velocity of 20 moves the blade 20
		// + 18 + 16.2 + … ≈ 200 in total.
		this._blade.x += this._weaponDragVel;
		this._weaponDragVel *= 0.9f;
		// Keeps the blade's x between _posOffset.x and _posOffset.x + STAGE_WIDTH.
		if (this._blade.x > this._posOffset.x + ConstantsApp.STAGE_WIDTH)
		{
			this._blade.x = this._posOffset.x + ConstantsApp.STAGE_WIDTH;
		}
		else if (this._blade.x < this._posOffset.x)
		{
			this._blade.x = this._posOffset.x;
		}
		this._totalTime += dt;
		// Undoes last frame's shake before a new one is chosen.
		this._blade.pos.subtractPoint(this._weaponOffset);
		this._weaponOffset.to(0f, 0f, 0f);
		GrindSparksType grindSparksType = GrindSparksType.NONE;
		// While a flip is pending the blade is not ground at all; when not grinding, it is still
		// called with zero time.
		if (!this._flipReady)
		{
			if (this._grinding)
			{
				grindSparksType = this._blade.grind(dt);
			}
			else
			{
				grindSparksType = this._blade.grind(0f);
			}
		}
		if (this._grinding)
		{
			// Blue result turns on the bad sparks and negative feedback and turns every positive
			// effect off.
			if (grindSparksType == GrindSparksType.BLUE)
			{
				foreach (ParticleSystem particleSystem in this._sparksGood.particles)
				{
					particleSystem.enableEmission = false;
				}
				foreach (ParticleSystem particleSystem in this._sparksBad.particles)
				{
					particleSystem.enableEmission = true;
				}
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
				foreach (ParticleSystem particleSystem in this._feedbackNeg.particles)
				{
					particleSystem.enableEmission = true;
				}
			}
			else if (grindSparksType == GrindSparksType.YELLOW)
			{
				// Yellow turns on the good sparks and perfect feedback and turns off the bad
				// sparks and negative feedback; the Ok and Good emitters are left as they were.
				foreach (ParticleSystem particleSystem in this._sparksGood.particles)
				{
					particleSystem.enableEmission = true;
				}
				foreach (ParticleSystem particleSystem in this._sparksBad.particles)
				{
					particleSystem.enableEmission = false;
				}
				foreach (ParticleSystem particleSystem in this._feedbackPosPerfect.particles)
				{
					particleSystem.enableEmission = true;
				}
				foreach (ParticleSystem particleSystem in this._feedbackNeg.particles)
				{
					particleSystem.enableEmission = false;
				}
			}
			else
			{
				// Any other result silences every emitter.
				foreach (ParticleSystem particleSystem in this._sparksBad.particles)
				{
					particleSystem.enableEmission = false;
				}
				foreach (ParticleSystem particleSystem in this._sparksGood.particles)
				{
					particleSystem.enableEmission = false;
				}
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
				foreach (ParticleSystem particleSystem in this._feedbackNeg.particles)
				{
					particleSystem.enableEmission = false;
				}
			}
			if (grindSparksType == GrindSparksType.YELLOW)
			{
				// Yellow also shakes the blade by up to 5 in x and y; a random 0.8 gives −5 + 8 =
				// 3.
				this._weaponOffset.x = -5f + WMCloud.instance.random.getRandomFloat(0f, 1f, string.Empty) * 10f;
				this._weaponOffset.y = -5f + WMCloud.instance.random.getRandomFloat(0f, 1f, string.Empty) * 10f;
			}
			this._blade.pos.addPoint(this._weaponOffset);
		}
		else
		{
			// When not grinding, all emitters are turned off.
			foreach (ParticleSystem particleSystem in this._sparksBad.particles)
			{
				particleSystem.enableEmission = false;
			}
			foreach (ParticleSystem particleSystem in this._sparksGood.particles)
			{
				particleSystem.enableEmission = false;
			}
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
			foreach (ParticleSystem particleSystem in this._feedbackNeg.particles)
			{
				particleSystem.enableEmission = false;
			}
		}
		if (!this._flipReady)
		{
			// A full bar with flips remaining uses up one flip, waits for the swipe and empties
			// the bar.
			if (WMCloud.instance.getInt(CLOUD.INT_PROGRESS) >= WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX) && this._flipsToWin > 0)
			{
				UnityEngine.Debug.Log(string.Concat(new object[]
				{
					"FLIP IT! ",
					WMCloud.instance.getInt(CLOUD.INT_PROGRESS),
					" ",
					WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX),
					" ",
					this._flipsToWin
				}));
				this._flipsToWin--;
				this._flipReady = true;
				this._showFlipArrow();
				WMCloud.instance.setInt(CLOUD.INT_PROGRESS, 0);
			}
			else if (WMCloud.instance.getInt(CLOUD.INT_PROGRESS) >= WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX))
			{
				// A full bar with no flips left finishes the station, and grind(0) is called once
				// more afterwards.
				UnityEngine.Debug.Log(string.Concat(new object[]
				{
					"DONE IT! ",
					WMCloud.instance.getInt(CLOUD.INT_PROGRESS),
					" ",
					WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX),
					" ",
					this._flipsToWin
				}));
				this._stationComplete();
				this._blade.grind(0f);
			}
		}
		// Drag input is read after this frame's movement, so a new velocity takes effect on the
		// next update.
		this._MultitouchInput();
	}

	private void _MultitouchInput()
	{
		// Picks a touch whose point is off the spin button; if several qualify, the last one
		// enumerated wins.
		if (this._pointerDrag == null)
		{
			foreach (string current in WMCloud.instance.input.multiTouch.Keys)
			{
				if (!ScreenCraftingHud.SpinButtonContainsPoint(WMCloud.instance.input.multiTouch[current]))
				{
					this._pointerDrag = WMCloud.instance.input.multiTouch[current];
				}
			}
		}
		if (this._pointerDrag != null)
		{
			switch (this._pointerDrag.phase)
			{
			case INPUT_PHASE.DOWN:
				break;
			case INPUT_PHASE.MOVE:
				// The previous x is stored after _updateBlade, so the velocity change uses the
				// movement since the last MOVE phase.
				this._pointerX = this._pointerDrag.currentPos.x;
				this._updateBlade();
				this._prevMouseX = this._pointerX;
				break;
			case INPUT_PHASE.UP:
				// Releasing frees the slot so another touch can be picked on the next frame.
				this._pointerDrag = null;
				break;
			default:
				return;
			}
		}
	}

	private void _showFlipArrow()
	{
		// Acts as the loop guard: the arrow animation reschedules itself through this method and
		// stops once _flipReady is cleared.
		if (!this._flipReady)
		{
			return;
		}
		// The arrow drops from 630 to 450 while fading in, then to 270 while fading out, taking
		// 0.3 s for each leg.
		this._flipArrow.y = 630f;
		this._flipArrow.alpha = 0f;
		this._flipText.alpha = 0f;
		this._tween.tween(this._flipArrow, 0.3f, new Dictionary<string, float>
		{
			{
				"y",
				450f
			},
			{
				"alpha",
				1f
			}
		}, true, EASE.EASE_IN, 0f, string.Empty);
		// The completion callback re-enters this method, looping the prompt while the flip is
		// pending.
		this._tween.tween(this._flipArrow, 0.3f, new Dictionary<string, float>
		{
			{
				"y",
				270f
			},
			{
				"alpha",
				0f
			}
		}, false, EASE.EASE_OUT, 0f, string.Empty).onComplete(new WMTweenDef.TweenCompleteDelegate(this._showFlipArrow));
		this._tween.tween(this._flipText, 0.3f, new Dictionary<string, float>
		{
			{
				"alpha",
				1f
			}
		}, true, EASE.EASE_IN, 0f, string.Empty);
		this._tween.tween(this._flipText, 0.3f, new Dictionary<string, float>
		{
			{
				"alpha",
				0f
			}
		}, false, EASE.EASE_OUT, 0f, string.Empty);
		// The grinder sound stays off while the station waits for the flip.
		WMCloud.instance.sound.stopClip(SOUND.maa_sfx_grinder_loop);
	}

	private void _doFlip()
	{
		this._blade.flip();
		WMCloud.instance.sound.playClip(SOUND.sword_whoosh14, 0.35f, false, false, false, 1.2f);
		// Clearing the flag lets grinding resume and ends the arrow loop at its next completion.
		this._flipReady = false;
	}

	protected void _doOutroFlip()
	{
		this._blade.outroTween();
		this._flipReady = false;
	}

	protected override void _addEventListeners()
	{
		base._addEventListeners();
	}

	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
	}

	protected override void _stationComplete()
	{
		if (!this._isActive)
		{
			return;
		}
		// Base points use integer division: difficulty 2 gives 450 + 30 = 480, and difficulty 4
		// gives 450 + 15 = 465.
		float num = (float)(450 + 60 / WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY));
		// This equals 40 + num × difficulty / totalTime; at difficulty 2 over 20 s it is 40 + 480
		// / 10 = 88.
		this._score = 40f + num / (this._totalTime / (float)WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY));
		UnityEngine.Debug.Log(string.Concat(new object[]
		{
			"Grind score: ",
			this._score,
			" time: ",
			this._totalTime
		}));
		// The reported unit is seconds left of a 30 s allowance, so 20 s gives 10.
		this._scoreUnit = 30f - this._totalTime;
		this._scoreUnitType = SCORE_UNIT_TYPE.SECONDS_REMAINING;
		// Thresholds fall as difficulty rises; at difficulty 2 the low, medium and high values are
		// 7.5, 11.25 and 15 seconds remaining.
		WMCloud.instance.setFloat(CLOUD.FLOAT_LOW_UNIT_REQ, 30f - 7.5f * (float)(WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY) + 1));
		WMCloud.instance.setFloat(CLOUD.FLOAT_MED_UNIT_REQ, 30f - 6.25f * (float)(WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY) + 1));
		WMCloud.instance.setFloat(CLOUD.FLOAT_HIGH_UNIT_REQ, 30f - 5f * (float)(WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY) + 1));
		WMCloud.instance.sound.stopClip(SOUND.maa_sfx_grinder_loop);
		base._stationComplete();
	}

	protected override void _createTutorial()
	{
	}

	public override void onInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		base.onInput(pInput, pPhase, pPointer);
		if (!this._isActive && !this._tutActive)
		{
			return;
		}
		// Every input posts the last two drag x values as crafting debug text.
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.SET_CRAFTING_DEBUG_TEXT, new WMDictionary<string, object>
		{
			{
				"text",
				this._prevMouseX + " " + this._pointerX
			}
		}));
		// Input over the spin button is ignored, except the release of the drag touch, so lifting
		// that finger over the button still stops grinding.
		if (ScreenCraftingHud.SpinButtonContainsPoint(pPointer) && (pPhase != INPUT_PHASE.UP || pPointer != this._pointerDrag))
		{
			return;
		}
		if (pInput == INPUT_TYPE.MOUSE)
		{
			switch (pPhase)
			{
			case INPUT_PHASE.DOWN:
				this._grinding = true;
				if (!this._flipReady)
				{
					// The loop sound is held back while a flip is pending.
					WMCloud.instance.sound.playClip(SOUND.maa_sfx_grinder_loop, 0.35f, true, true, false, 1.1f);
				}
				break;
			case INPUT_PHASE.MOVE:
				break;
			case INPUT_PHASE.UP:
				this._grinding = false;
				WMCloud.instance.sound.stopClip(SOUND.maa_sfx_grinder_loop);
				break;
			}
		}
		// A flip needs an upward swipe reported during a move, while the press is held and a flip
		// is pending; the flip also stops grinding until the next press.
		if (pPointer.swipe != POINTER_SWIPE.NONE)
		{
			if (pPointer.swipe == POINTER_SWIPE.UP)
			{
				if (pPhase == INPUT_PHASE.MOVE)
				{
					if (this._grinding && this._flipReady)
					{
						this._doFlip();
						this._grinding = false;
					}
				}
			}
		}
	}

	private void _updateBlade()
	{
		// Drag steers the blade only when it is idle and being ground.
		if (this._blade.getBladeState() != GrindBladeState.IDLE)
		{
			return;
		}
		if (!this._grinding)
		{
			return;
		}
		// Each move adds a tenth of the pointer's x change, capped at ±200 first, so a 300 move
		// adds 20.
		this._weaponDragVel += Mathf.Clamp(this._pointerX - this._prevMouseX, -200f, 200f) * 0.1f;
	}
}
