/*
 * Shows a loading screen that caches every sound clip and draws a background, a looping six-frame
 * hammer animation, a loading label, a randomly chosen fact text and a DisplayLoader.
 * _beginAnimation drives the hammer by advancing one frame and rescheduling itself through a tween
 * timer every _fps seconds.
 */
using System;
using UnityEngine;
 
public class ScreenLoading : ScreenBase
	{
		//============================================================
		// PROPERTIES
		//============================================================	  
		private Element _tray;
		private Element _testAnimation;

		private int _animationIndex;
		private float _fps;

		/// <summary>
		/// Frames of the hammer animation, filled in _buildScreen and stepped through by
		/// _beginAnimation.
		/// </summary>
		private SPRITE[] _loadingPNGSequence = new SPRITE[6];

		//============================================================
		// CONSTRUCTOR
		//============================================================	  
		public ScreenLoading(SCREEN pId, Transform pParent) : base(pId, pParent) {}
		
		//============================================================
		// DISPOSE
		//============================================================
		public override void dispose()
		{
			base.dispose();
			
			_tray = null;
			_testAnimation = null;
			_loadingPNGSequence = null;
		}
		
		//============================================================
		// BUILD SCREEN
		//============================================================
		protected override void _buildScreen()
		{
			// Caches a clip for every value of the SOUND enum before the screen is drawn.
			WMCloud.instance.sound.cacheClips((SOUND[])Enum.GetValues(typeof(SOUND)));
			
			_tray = _elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0f, 0f, -200f));
			_tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.armory_bg, "Element", 0f,0f,-1f, 0, 0f,0f, ConstantsApp.STAGE_WIDTH / 1024 * 1.2f, 0f));


			_tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.hammer_loader_fireglow, "Element", 0f, -75f, -2));

			_loadingPNGSequence[0] = SPRITE.hammer_loader_1;
			_loadingPNGSequence[1] = SPRITE.hammer_loader_2;
			_loadingPNGSequence[2] = SPRITE.hammer_loader_3;
			_loadingPNGSequence[3] = SPRITE.hammer_loader_4;
			_loadingPNGSequence[4] = SPRITE.hammer_loader_5;
			_loadingPNGSequence[5] = SPRITE.hammer_loader_6;
			

			_testAnimation = _tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.hammer_loader_1, "Element", 0, -20f, -5));
			_animationIndex = 0;
			
			_fps = 0.0833f; // between ~0.02 sec and ~0.08 per frame sounds ok. (12fps to 50fps respectively).
			_beginAnimation();

			_tray.addElement<TextLocalized>(new TextLocalized("loading", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, -250, -1));
			_tray.addElement<TextLocalized>(new TextLocalized("maa_fact_" + WMCloud.instance.random.getRandomInt(1,19), FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 700, 0, 0, -7));


			_tray.addElement<DisplayLoader>(new DisplayLoader(_tween, 0f, ConstantsApp.STAGE_CENTER_Y - 140));

			_tray.setSortingLayer(WMLayer.LAYER_PLAYER, true);
		}



		/// <summary>
		/// Advances the index before drawing, so the first call shows hammer_loader_2 after the
		/// element was created with hammer_loader_1. The index wraps from 5 back to 0, and each
		/// call schedules the next one after _fps seconds, so the loop runs on its own.
		/// </summary>
		protected void _beginAnimation()
		{
			_animationIndex++;

			if (_animationIndex >= _loadingPNGSequence.Length)
			{
				_animationIndex = 0;
			}
			_testAnimation.setSprite(_loadingPNGSequence[_animationIndex]);

			_tween.timer(_fps).onComplete(_beginAnimation);
		}
	}
