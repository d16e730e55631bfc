/*
 * Runs a modal dropdown: a dimming overlay fades to half alpha, and a chained message box drops in
 * with a random swing, then rises away on close. The constructor adds the localized text to
 * _messageBox, so the box must already exist when it runs. Input never closes the screen itself;
 * it only dispatches the flow event given to the constructor, and only while the screen is on top
 * and OPEN.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenDropdownMessageBase : ScreenBase
{
		protected static float _FADE_TIME 				= 0.15f;
	    protected static float _TWEEN_TIME 				= 0.25f;
	    protected static float _CHAIN_HEIGHT 			= 420;
	    protected static float _CHAIN_SPACING 			= 200;
	
	    protected Element _tray;
	    protected Element _trans;
	    protected ButtonBase _btnClose;
	    protected Element _messageBox;
	
	    protected TextLocalized _textBox;
		/// <summary>
		/// Set by the first handled input and cleared in update, so at most one input is acted on
		/// between updates.
		/// </summary>
		private bool _gotInput;
		protected FLOW _closeEvent;

	    public ScreenDropdownMessageBase(SCREEN pId, Transform pParent, string pMessageText, FLOW pCloseEvent) : base(pId, pParent)
	    {
	        _textBox = _messageBox.addElement(new TextLocalized(pMessageText, FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 450, 0, -5)) as TextLocalized;
	        _closeEvent = pCloseEvent;
	    }

		public override void dispose()
		{
			_tray = null;
			_btnClose = null;
			_messageBox = null;
			_trans = null;
			_textBox = null;
			
			base.dispose();
		}

	    protected override void _buildScreen()
	    {
	        _trans = _elementManager.addElement(new TransitionBase()) as TransitionBase;
	        _trans.alpha = 0;
	        _trans.render();
	
	        _tween.tween(_trans, _FADE_TIME, new Dictionary<string, float> 
	        { 
	        	{ "alpha", 0.5f } 
	        });
	
	        _tray = _elementManager.addElement(new Element()) as Element;
	        
	        // Starts at y = -STAGE_CENTER_Y - 200, the same position _closeScreen sends it back
	        // to, and is scaled by STAGE_WIDTH / 1024.
	        _messageBox = _tray.addElement(new Element(ASSET.NONE, SPRITE.level_select_current_weapon_frame, "Element", 0, -ConstantsApp.STAGE_CENTER_Y - 200, -5, 0, 0, 0, ConstantsApp.STAGE_WIDTH / 1024f)) as Element;
	        _messageBox.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", -_CHAIN_SPACING, -_CHAIN_HEIGHT, 1, 0, 0, 90));
	        _messageBox.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", _CHAIN_SPACING, -_CHAIN_HEIGHT, 1, 0, 0, 90));
	
	        _btnClose = _addCursorButton(_messageBox.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, 0, 75, -5, 0, 0, -30, 0.75f, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase);
	        _btnClose.addElement(new Element(ASSET.NONE, SPRITE.button_icon_check, "Element", 0, 0, -1, 0, 0, 30));
	        _btnClose.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnCloseClicked);
	
	        _tray.setSortingLayer("UITop");
	    }

	    protected override void _openScreen()
	    {
	        // Tilt of 5 to 15 degrees, negated when the random int is 0, so the box can swing from
	        // either side.
	        float rotation = WMCloud.instance.random.getRandomFloat(5, 15);
	        if (WMCloud.instance.random.getRandomInt(0, 1) == 0)
	        {
	            rotation *= -1;
	        }
	        
	        _messageBox.rotation = rotation;
	
	        // Drop to y 0, bounce to -100 while swinging to minus half the tilt, then settle at 0
	        // with no tilt; a tilt of 12 goes 12, -6, 0. Only the settle tween calls
	        // _onOpenComplete.
	        _tween.tween(_messageBox, 0.2f, new Dictionary<string, float> 
	        { 
	        	{ "y", 0 }
	        }, true, EASE.EASE_IN);
	
	        _tween.tween(_messageBox, 0.2f, new Dictionary<string, float> 
	        { 
	        	{ "y", -100 },
	        	{ "rotation", -rotation * 0.5f }
	        }, false, EASE.EASE_OUT);
	
	        _tween.tween(_messageBox, 0.2f, new Dictionary<string, float> 
	        { 
	        	{ "y", 0 },
	        	{ "rotation", 0 }
	        }, false, EASE.EASE_IN).onComplete(() => _onOpenComplete());
	    }

	    protected override void _closeScreen()
	    {
	        // Tweens pos rather than the element: a 50-unit nudge, then the return to the start
	        // height, whose end calls _onCloseComplete while the overlay fades to 0.
	        _tween.tween(_messageBox.pos, 0.1f, new Dictionary<string, float> 
	        { 
	        	{ "y", _messageBox.pos.y + 50 }
	        }, true, EASE.EASE_IN);
	        
	        _tween.tween(_messageBox.pos, _TWEEN_TIME, new Dictionary<string, float> 
	        { 
	        	{ "y", -ConstantsApp.STAGE_CENTER_Y - 200 }
	        }, false, EASE.EASE_IN).onComplete(() => _onCloseComplete());
	
	        _tween.tween(_trans, _FADE_TIME, new Dictionary<string, float> 
	        { 
	        	{ "alpha", 0 } 
	        });
	    }

		public override void update(float dt)
		{
			base.update(dt);
			_gotInput = false;
		}
	
		protected virtual void _onBtnCloseClicked(WMEvent pEvent)
		{
			if (!_isOnTop || _state != SCREEN_STATE.OPEN)
			{
				return;
			}
	
			ConstantsApp.dispatchFlowEvent(_closeEvent);
		}
	
		protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
		{
			if (!_isOnTop || _state != SCREEN_STATE.OPEN)
			{
				return;
			}
	
			if (_gotInput)
			{
				return;
			}
	
			// Set before the input type is checked, so a non-mouse input also uses up this
			// update's single slot.
			_gotInput = true;
	
			switch (pInput)
			{
				case INPUT_TYPE.MOUSE:
				{
					switch (pPhase)
					{
						case INPUT_PHASE.DOWN:
						{
							ConstantsApp.dispatchFlowEvent(_closeEvent);
							
							break;
						}
					}
	
					break;
				}
			}
		}
}
