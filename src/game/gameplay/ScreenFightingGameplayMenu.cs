/*
 * Shows the fighting mode's pause-style menu, where four material counters (coins, bronze, iron
 * and steel) slide up in a staggered row and a stats frame shows the level's time and best combo.
 * _buildScreen places the counters below their shown position and reads the stats once, so later
 * changes to those cloud values are not shown until the screen is built again. _openScreen and
 * _closeScreen slide the counters in and out, and the close also dispatches a time-paused event.
 * Play and help clicks act only while this screen is on top and fully open, and they forward a
 * flow event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenFightingGameplayMenu:ScreenGameplayMenu
{
	private Element[] _materials;
	
	//############
	// Memory
	//############
	
	public ScreenFightingGameplayMenu(SCREEN pId, Transform pParent):base(pId, pParent)
	{
	}
	
	public override void dispose()
	{
		base.dispose();
		
		_materials = null;
	}
	
	//############
	// Build
	//############
	
	protected override float _trayEnterY
	{
		get
		{
			return -60;
		}
	}

	protected override void _buildScreen()
	{
		base._buildScreen();
		
		// The loop below fills exactly four slots; the switch has one case per index.
		_materials = new Element[4];
		
		float spacing = 130;
		// Centres the row on x = 0: with four items and 130 spacing, startX = -(3 * 130 * 0.5) =
		// -195, so the counters sit at -195, -65, 65 and 195.
		float startX = -(_materials.Length - 1) * spacing * 0.5f;
		
		DisplayBase material = null;
		float xPos = 0;
		float yPos = 0;
		
		for (int i = 0; i < 4; i++)
		{
			xPos = startX + spacing * i;
			// Each counter starts 100 above stage centre, the same y that _tweenOutMaterialsTray
			// returns it to, so build and close leave it in the same place.
			yPos = ConstantsApp.STAGE_CENTER_Y + 100;
			
			switch (i)
			{
				case 0:
				{
					material = new DisplayCoins(false, _tween, xPos, yPos, 1);
				}
				break;
				case 1:
				{
					material = new DisplayBronze(false, _tween, xPos, yPos, 1);
				}
				break;
				case 2:
				{
					material = new DisplayIron(false, _tween, xPos, yPos, 1);
				}
				break;
				case 3:
				{
					material = new DisplaySteel(false, _tween, xPos, yPos, 1);
				}
				break;
			}
			
			// The counters go to the element manager rather than the tray, so they move by their
			// own tweens and not with the tray.
			_materials[i] = _elementManager.addElement<DisplayBase>(material);
			material = null;
		}
		
		
		
		Element stats = _tray.addElement<Element>(new Element(ASSET.NONE,
															  SPRITE.award_frame,
															  "Element",
															  12,
															  200,
															  1,
															  0,
															  0,
															  0,
															  0.6f));
		
		Element time = stats.addElement<TextLocalized>(new TextLocalized("time",
															FONT.NONE,
															TextAnchor.MiddleRight,
															0,
															0,
															0,
															30,
															30));
		
		time.addElement<TextElement>(new TextElement(WMCloud.instance.getInt(CLOUD.INT_LEVEL_TIME) + " secs",
															TextAnchor.MiddleLeft,
															0,
															0,
															0,
															FONT.Avenir_White,
															string.Empty,
															25));
		time.scale = 1.2f;
		
		Element combo = stats.addElement<TextLocalized>(new TextLocalized("max_combo",
															FONT.NONE,
															TextAnchor.MiddleRight,
															0,
															0,
															0,
															30,
															-30));
		
		combo.addElement<TextElement>(new TextElement(WMCloud.instance.getInt(CLOUD.INT_LEVEL_COMBO).ToString(),
															TextAnchor.MiddleLeft,
															0,
															0,
															0,
															FONT.Avenir_White,
															string.Empty,
															25));
		combo.scale = 1.2f;
	}
	
	protected override void _openScreen()
	{
		// The screen is marked open at once, without waiting for the counters' tweens, so the play
		// and help guards pass straight away.
		_onOpenComplete();
		
		_tweenInMaterialsTray();
		
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_in, 0.2f, true, false, false, 0.75f);
	}
	
	protected override void _closeScreen()
	{
		base._closeScreen();
		
		_tweenOutMaterialsTray();
		
		// Closing the menu dispatches CALC_TIME_PAUSED.
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.CALC_TIME_PAUSED));
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_out, 0.2f, true, false, false, 0.75f);
	}
	
	//############
	// Animations
	//############
	
	private void _tweenInMaterialsTray()
	{
		// Each counter rises to 70 below stage centre in 0.2 s, with a start delay of 0.05 s per
		// index, so the last of the four starts at 0.15 s and stops at 0.35 s.
		for (int i = 0; i < _materials.Length; i++)
		{
			_tween.tween(_materials[i].pos,
						 0.2f,
						 new Dictionary<string, float>{{"y", ConstantsApp.STAGE_CENTER_Y - 70}},
						 true,
						 EASE.EASE_OUT,
						 i * 0.05f);
		}
	}
	
	private void _tweenOutMaterialsTray()
	{
		// Reverses _tweenInMaterialsTray with ease-in and the same stagger, sending each counter
		// back to its build height.
		for (int i = 0; i < _materials.Length; i++)
		{
			_tween.tween(_materials[i].pos,
						 0.2f,
						 new Dictionary<string, float>{{"y", ConstantsApp.STAGE_CENTER_Y + 100}},
						 true,
						 EASE.EASE_IN,
						 i * 0.05f);
		}
	}
	
	//############
	// Events
	//############
	
	protected override void _onBtnPlayClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		ConstantsApp.dispatchFlowEvent(FLOW.FIGHTING_GAMEPLAY_MENU_CLOSE);
	}
	
	protected override void _onBtnHelpClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		ConstantsApp.dispatchFlowEvent(FLOW.FIGHTING_HELP_OPEN);
	}
}
