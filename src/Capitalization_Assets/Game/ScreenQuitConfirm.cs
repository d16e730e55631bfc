/*
 * Asks the player to confirm quitting, with check and X buttons on one frame that opens and closes
 * without animation. The check button dispatches QUIT_GAME, stops the music and battle ambience,
 * and plays the lose sting of the world stored under CLOUD.INT_WORLD at volume 0.4. The X button
 * dispatches QUIT_CONFIRM_CLOSE. Both handlers return early unless the screen is on top and open.
 */
using UnityEngine;

public class ScreenQuitConfirm : ScreenBase
{
	
	private Element _tray;
	private ButtonBase _btnYes;
	private ButtonBase _btnNo;

	public ScreenQuitConfirm(SCREEN pId, Transform pParent) : base(pId, pParent)
	{
	}
	
	public override void dispose()
	{
		_tray = null;
		_btnYes = null;
		_btnNo = null;
		
		base.dispose();
	}
	
	protected override void _buildScreen ()
	{
		_tray = _elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_level_start_frame));
		_tray.addElement<TextLocalized>(new TextLocalized("quit_confirm_header", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, -70));
		
		_btnYes = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", -120, 40, -1, 0, 0, -30, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
		_btnYes.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnYesClicked);
		_btnYes.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_icon_check, "Element", 0, 0, -2, 0, 0, 30));
		
		_btnNo = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", 120, 40, -1, 0, 0, -30, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
		_btnNo.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnNoClicked);
		_btnNo.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_icon_x, "Element", 0, 0, -2, 0, 0, 30));
		
		// Both buttons join the cursor list with the same offset, the check button first.
		// _initializeCursorIndex runs only after both are added.
		if(_btnYes != null)
			_addCursorButton(_btnYes, true, -130, 0);
		if(_btnNo != null)
			_addCursorButton(_btnNo, true, -130, 0);
		
		_initializeCursorIndex();
	}
	
	protected override void _openScreen()
	{
		_onOpenComplete();
	}
	
	protected override void _closeScreen()
	{
		_onCloseComplete();
	}
	
	public override void update (float dt)
	{
		base.update (dt);
	}
	
	private void _onBtnYesClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;

		// The flow event is dispatched first, and the sound changes follow within the same call.
		ConstantsApp.dispatchFlowEvent(FLOW.QUIT_GAME);
		
		WMCloud.instance.sound.stopMusic();
		WMCloud.instance.sound.stopClip(SOUND.maa_sfx_battleambiance_4);
		WMCloud.instance.sound.playClip(Database.instance.getWorldStingLose(WMCloud.instance.getInt(CLOUD.INT_WORLD)), 0.4f);
	}
	
	private void _onBtnNoClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;

		ConstantsApp.dispatchFlowEvent(FLOW.QUIT_CONFIRM_CLOSE);
	}
}
