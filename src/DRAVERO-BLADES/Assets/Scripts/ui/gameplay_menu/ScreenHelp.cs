/*
 * Builds a full-screen help page: a stage-scaled background, a title and a single close button. It
 * opens and closes at once with no animation. Clicking close sends HELP_CLOSE, but only while this
 * screen is on top and OPEN.
 */
using UnityEngine;


public class ScreenHelp : ScreenBase
{
	protected Element _tray			= null;
	protected ButtonBase _btnClose	= null;


	public ScreenHelp(SCREEN pId, Transform pParent) : base(pId, pParent) {}


	public override void dispose()
	{
		_tray		= null;
		_btnClose	= null;
		base.dispose();
	}

	//
	//  BUILDING MENU!
	//

	protected override void _buildScreen()
	{
		// An empty tray acts as the root for the background, title and button.
		_tray = _elementManager.addElement(new Element(
			ASSET.NONE,
			
			SPRITE.NONE,
			"Element",
			0, 0, 0,
			0, 0, 0,
			1, 0, 0, 0));

		_tray.addElement(new Element(
			ASSET.NONE,
			
			SPRITE.armory_bg,
			"Element",
			0, 0, 0,
			0, 0, 0,
			ConstantsApp.STAGE_WIDTH / 1024, 0, 0, 0));

		// Title
		_tray.addElement(new TextLocalized("help", FONT.NONE, TextAnchor.MiddleCenter, 0, 0,
			0, 0, -225, -1,
			0, 0, 0, 1));
		
		// Buttons
		// - close
		_btnClose = _tray.addElement(new ButtonBase(
			_tween,
			SPRITE.button_hexagon_small_blank,
			"",
			-ConstantsApp.STAGE_CENTER_X +  70, -ConstantsApp.STAGE_CENTER_Y +  70, -1,
			0, 0, 0,
			1, 0, 0, 0,
			false,
			SOUND.metal_sword_hone3));
		_btnClose.addElement(new Element(
			ASSET.NONE,
			SPRITE.button_icon_back,
			"Element",
			0, 0, -1,
			0, 0, 0,
			1, 0, 0, 0));
		_btnClose.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnCloseClicked);
		if (_btnClose != null)
		{
			_addCursorButton(_btnClose);
		}

		// Called after the close button is registered, so the cursor has a button to start on.
		_initializeCursorIndex();
	}


	/// <summary>
	/// Opening and closing complete at once, with no tween.
	/// </summary>
	protected override void _openScreen()
	{
		_onOpenComplete();
	}


	protected override void _closeScreen()
	{
		_onCloseComplete();
	}


	//
	//  GENERAL FUNCTIONS
	//

	public override void update (float dt)
	{
		base.update (dt);
	}


	//
	//  UI CALLBACKS
	//

	protected virtual void _onBtnCloseClicked(WMEvent pEvent)
	{
		// The same guard as the pause menu ignores clicks unless this screen is on top and OPEN.
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		ConstantsApp.dispatchFlowEvent(FLOW.HELP_CLOSE);
	}
}
