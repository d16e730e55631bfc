/*
 * Spin-button variant of the grinding station: it asks for a spin button shortly after creation
 * and drives RotateWheel.rotSpeed. The speed resets to 1000 on enable, disable and dispose, falls
 * by 250 per second in each update, and each spin click adds 250, so with no clicks it reaches 0
 * after 4 seconds. Only one flip is needed whatever the difficulty.
 */
using System.Runtime.CompilerServices;

internal class StationGrindAdv : StationGrind
{
	public StationGrindAdv(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool)
	{
		// The short timer sends the spin-button request just after construction.
		this._tween.timer(0.01f, 0f).onComplete(delegate()
		{
			WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CRAFTING_ADD_SPIN_BUTTON, null));
		});
	}

	public override void dispose()
	{
		base.dispose();
		RotateWheel.rotSpeed = 1000f;
	}

	public override void enable()
	{
		base.enable();
		if (!this._isActive)
		{
			return;
		}
		// Replaces the difficulty-based flip count set by base.enable.
		this._flipsToWin = 1;
		RotateWheel.rotSpeed = 1000f;
	}

	public override void disable()
	{
		base.disable();
		RotateWheel.rotSpeed = 1000f;
	}

	public override void update(float dt)
	{
		base.update(dt);
		// Runs whether or not the station is active, because base.update's early return does not
		// stop this line.
		RotateWheel.rotSpeed -= dt * 250f;
	}

	protected override void _addEventListeners()
	{
		base._addEventListeners();
		WMCloud.instance.dispatcher.addEventListener(EVENT.CRAFTING_CLICK_SPIN_BUTTON, new WMEventDispatcher.EventDelegate(this._onSpinClick));
	}

	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		WMCloud.instance.dispatcher.removeEventListener(EVENT.CRAFTING_CLICK_SPIN_BUTTON, new WMEventDispatcher.EventDelegate(this._onSpinClick));
	}

	protected override void _stationComplete()
	{
		if (!this._isActive)
		{
			return;
		}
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
	}

	protected void _onSpinClick(WMEvent pEvent)
	{
		RotateWheel.rotSpeed += 250f;
	}
}
