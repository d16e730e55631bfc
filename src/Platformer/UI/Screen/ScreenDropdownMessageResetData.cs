/*
 * Asks the player to confirm a data reset with two buttons: the base check button, moved left,
 * confirms, and an added exit button on the right cancels. Confirming shows the reset_data text,
 * then after 0.5 seconds resets tutorials, saves and closes.
 */
using UnityEngine;

public class ScreenDropdownMessageResetData : ScreenDropdownMessageBase 
{
	private ButtonBase _btnNo;
	/// <summary>
	/// Set by either button so that a second press cannot start another close or reset.
	/// </summary>
	private bool _isClosing;
		
	public ScreenDropdownMessageResetData(SCREEN pId, Transform pParent) : 
	base(pId, pParent, "confirm_reset_data", FLOW.RESET_DATA_CLOSE) 
	{
		_btnNo = _addCursorButton(_messageBox.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, 
			string.Empty, 0, 75, -5, 0, 0, -30, 0.75f, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase);
		
		_btnNo.addElement(new Element(ASSET.NONE, SPRITE.pause_exit, "Element", 0, 0, -1, 0, 0, 30));
		_btnNo.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnNoClicked);
		
		_btnClose.pos.x = -75;
		_btnNo.pos.x = 75;
		
		_isClosing = false;
	}
	
	public override void dispose()
	{	
		base.dispose();
		_btnNo = null;
	}
	
	private void _onBtnNoClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN || _isClosing)
		{
			return;
		}
		
		_isClosing = true;
		ConstantsApp.dispatchFlowEvent(_closeEvent);
	}
	
	protected override void _onBtnCloseClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN || _isClosing)
		{
			return;
		}
		
		_isClosing = true;
		
		_textBox.setText("reset_data");
		// The reset and save wait for this timer, so the new text is visible first.
		_tween.timer(0.5f, 0).onComplete(_onResetDataComplete);
	}
	
	private void _onResetDataComplete()
	{
		SaveData.savedGame.resetTutorials();
		SaveData.Save();
		ConstantsApp.dispatchFlowEvent(_closeEvent);
	}
	
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN)
		{
			return;
		}
		
		switch (pInput)
		{
			case INPUT_TYPE.MOUSE:
			{
				switch (pPhase)
				{
					case INPUT_PHASE.DOWN:
					{
						// Any press outside the confirm button cancels at once, including presses
						// on the exit button.
						if (!_btnClose.containsInput)
						{
							ConstantsApp.dispatchFlowEvent(_closeEvent);
						}
						
						break;
					}
				}
				
				break;
			}
		}
	}
}
