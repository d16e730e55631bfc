/*
 * Shows the control help dropdown: a replacement layout with its own frame, chains and close
 * button, plus a help panel chosen by the saved control scheme. The base text is still created but
 * hidden, and the base open and close animations run with chain sounds added.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenDropdownMessageControlHelp : ScreenDropdownMessageBase 
{
	public ScreenDropdownMessageControlHelp(SCREEN pId, Transform pParent) : 
	base(pId, pParent, "buttons", FLOW.HELP_CLOSE) 
	{
		_textBox.alpha = 0;
	}

	/// <summary>
	/// Rebuilds everything instead of calling base, so it must still assign _trans, _messageBox and
	/// _btnClose, which the base open, close and input code use.
	/// </summary>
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
	
	    _messageBox = _tray.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_frame, "Element", 0, -ConstantsApp.STAGE_CENTER_Y - 200, -5)) as Element;
	    // Chains sit 35 units inside each edge of the frame sprite's bounds, mirrored left and
	    // right.
	    _messageBox.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", 
	    	-_messageBox.sprite.bounds.size.x * 0.5f + 35, 0, 0, 0, 0, 80, -1.35f));
	    _messageBox.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", 
	    	_messageBox.sprite.bounds.size.x * 0.5f - 35, 0, 0, 0, 0, -80, 1.35f));
	    
	    _btnClose = _addCursorButton(_messageBox.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, 140, 150, -5, 0, 0, -30, 0.75f, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase);
	    _btnClose.addElement(new Element(ASSET.NONE, SPRITE.button_icon_check, "Element", 0, 0, -1, 0, 0, 30));
	    _btnClose.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnCloseClicked);
	
	    _tray.setSortingLayer("UITop");
	    
		// Scheme 0 adds button help and 1 adds swipe help; any other value adds no panel.
		switch (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME))
		{
			case 0:
			{
				_messageBox.addElement<DisplayButtonHelp>(new DisplayButtonHelp(_tween, 0, 0, -6));
				break;
			}
			case 1:
			{
				_messageBox.addElement<DisplaySwipeHelp>(new DisplaySwipeHelp(_tween, 0, 0, -6));
				break;
			}
		}
	}
	
	private void _addSwipeHelp()
	{
	}

	protected override void _openScreen()
	{
		base._openScreen();
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_in, 0.1f, true, false, false, 1f);
	}
	
	protected override void _closeScreen()
	{
		base._closeScreen();
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_out, 0.1f, true, false, false, 1f);
	}
}
