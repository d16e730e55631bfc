/*
 * Overlay screen that shows a fading "tap anywhere continue" prompt placed from the stage's Y
 * centre, and forwards input to the base screen only while it is on top.
 */
using UnityEngine;

public class ScreenStoryHud : ScreenBase
{
	private TextLocalized _tapContinue;

	public ScreenStoryHud (SCREEN pId, Transform pParent): base(pId, pParent)
	{

	}

	public override void dispose ()
	{
		_tapContinue = null;
		base.dispose();
	}

	protected override void _buildScreen()
	{
		_initializeCursorIndex();

		_tapContinue = _elementManager.addElement(new TextLocalized("tap_anywhere_continue", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, ConstantsApp.STAGE_CENTER_Y - 20f, -1f));
		WMTweenUtils.recursiveFadeOut(_tapContinue, _tween, 0.6f);
	}
	
	protected override void _openScreen()
	{
		_onOpenComplete();
	}

	public override void update(float dt) 
	{
		base.update(dt);
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Unlike the splash screen, the open state is not checked here, and only being on top
		// matters.
		if(!_isOnTop)
		{
			return;
		}
 		
		base._onEventInput(pInput, pPhase, pPointer);
	}
}
