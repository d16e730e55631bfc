/*
 * Runs an in-game shop screen that lists five purchasable offers in a horizontally scrollable
 * strip and buys them through the Soomla store. _buildScreen starts the background billing service
 * and lays out the strip. It also marks offers already owned and hooks the store's purchase and
 * balance events to this screen's handlers. A click calls _buySpecialIAP, which starts a purchase
 * and sets _flagPurchased; onItemPurchased then updates buttons, the saved attack count or
 * unlocked weapons, and dispatches the item-purchase flow when the flag is set. Dragging moves the
 * strip directly, and the sampled drag steps become a release velocity that update applies with
 * deceleration while fading offers outside the three visible slots.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla;
using Soomla.Store;

public class ScreenIAP : ScreenBase
	{
		/// <summary>
		/// Speed lost per second by the release velocity in update, so a fling of 350 stops after
		/// one second.
		/// </summary>
		private static float   _DECELERATION = 350;
		/// <summary>
		/// Minimum seconds between drag samples stored in _last10dys, so the ten samples span at
		/// least half a second of movement.
		/// </summary>
		private static float   _DY_CHECK_TIME = 0.05f;
		/// <summary>
		/// Width of one background frame tile and the step between tiles; twelve tiles cover 12 *
		/// 138 = 1656 units, starting at the left edge of the stage.
		/// </summary>
		private static float    _TILE_WIDTH = 138;
		

		/// <summary>
		/// Distance between neighbouring offers; the three visible slots sit at x = -375, 0 and
		/// 375, and update fades anything beyond them.
		/// </summary>
		private static float    _ITEM_SPACING = 375;
		private static int      _NUM_TILES = 12;
		private static int      _NUM_SPECIAL_PURCHASES = 5;
		

		private Element _tray;
		private Element _moveableContent;
		private Element _achievementText;

		private TextElement _numBattalionAttacks;

		private float     _distanceDragged;

		private float     _movementVelocity;
		private float     _lastDyCheckTime;
		private float     _prevX;

		/// <summary>
		/// Ring buffer of the last ten drag steps sampled while the pointer is down; on release
		/// their sum times two becomes the fling velocity.
		/// </summary>
		private float[]  _last10dys;
		private int      _dyIndex;
		private bool      _pointerDown;

		/// <summary>
		/// Set by _buySpecialIAP and consumed by onItemPurchased, which dispatches the
		/// item-purchase flow only while this is set.
		/// </summary>
		private bool _flagPurchased;


		/// <summary>
		/// These three lists are index-aligned: entry i of each belongs to offer i, and
		/// onItemPurchased addresses buttons 3 and 4 by these indices.
		/// </summary>
		private List<DisplayPurchaseableItem> _specialOptions;
		private List<ButtonBase> _iapButtons;
		private List<TextLocalized> _iapButtonText;
		
		//============================================================
		// CONSTRUCTOR
		//============================================================	
		public ScreenIAP(SCREEN pId, Transform pParent) : base(pId, pParent) {}
		
		//============================================================
		// DISPOSE
		//============================================================	
		public override void dispose()
		{
			_tray = null;
			_moveableContent = null;
			_achievementText = null;
			_numBattalionAttacks = null;

			_specialOptions.Clear();
			_specialOptions = null;
			_iapButtons.Clear();
			_iapButtons = null;
			_iapButtonText.Clear();
			_iapButtonText = null;

			base.dispose();
		}

		//============================================================
		// BUILD SCREEN
		//============================================================
		protected override void _buildScreen()
		{
			ConstantsEvent.fadeScreenIn();	


			Debug.Log("[ScreenIAP] store started..");
			// Paired with StopIabServiceInBg in _closeScreen.
			SoomlaStore.StartIabServiceInBg();
			_prevX = 0f;
			_flagPurchased = false;
			

			_tray = _elementManager.addElement<Element>(new Element());

			_tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.armory_bg, "Element", 0f,0f,0f, 0, 0f,0f, ConstantsApp.STAGE_WIDTH / 1024 * 1.2f, 0f));
			
			// BUTTON - QUIT
			ButtonBase btn;

			_addCursorButton(btn = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X + 85f, -ConstantsApp.STAGE_CENTER_Y + 85f, clickNoise: SOUND.metal_sword_hone3)), false, -130, 0);
			btn.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_icon_home));
			btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnQuitClicked);

			_tray.addElement<TextLocalized>(new TextLocalized("shop", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, ConstantsApp.STAGE_CENTER_X - 150, -ConstantsApp.STAGE_CENTER_Y +75, -50));

			for (int i = 0; i < _NUM_TILES; i++)
			{
				// Tile i is centred half a tile plus i tiles from the left edge, e.g. tile 0 at
				// -STAGE_CENTER_X + 69 and tile 1 at -STAGE_CENTER_X + 207.
				_tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.iap_frame_tile, "Element", -ConstantsApp.STAGE_CENTER_X + _TILE_WIDTH / 2 + (_TILE_WIDTH * i), 25f, -2f));
			}

			_moveableContent = _tray.addElement<Element>(new Element());

			_specialOptions = new List<DisplayPurchaseableItem>();


			int tempIndex = 0;

			_iapButtons = new List<ButtonBase>();
			_iapButtonText = new List<TextLocalized>();

			for (int i = 0; i < _NUM_SPECIAL_PURCHASES; i++)
			{

				// Each offer starts off to the right at STAGE_CENTER_X + i * 375 and is tweened
				// into place at the end of _buildScreen.
				_specialOptions.Add(_moveableContent.addElement<DisplayPurchaseableItem>(new DisplayPurchaseableItem(_tween, ConstantsApp.STAGE_CENTER_X + i * _ITEM_SPACING, 15, -15, i)));
				Element special = _specialOptions[i].addElement<Element>(new Element(ASSET.NONE, SPRITE.iap_item_frame_bg_1, "Element", 0f, 0f, 1f));

				special.addElement<TextLocalized>(new TextLocalized("special_title_a" + i, FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0, -125, -1));
				special.addElement<TextLocalized>(new TextLocalized("special_title_b" + i, FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0, 125, -1));

				// tempIndex cycles 0, 1, 2, so tints repeat blue, green, red: offers 3 and 4 are
				// blue and green again.
				switch(tempIndex)
				{
					case 0:
					_colorTint(special, 0f, 0f, 1f); // BLUE
					break;

					case 1:
					_colorTint(special, 0f, 1f, 0f); // GREEN
					break;

					case 2:
					_colorTint(special, 1f, 0f, 0f); // RED
					break;
				}

				tempIndex ++;
				if (tempIndex > 2)
				{
					tempIndex = 0;
				}



				btn = _specialOptions[i].addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.iap_button_price, string.Empty, 0f, 250f, clickNoise: SOUND.metal_sword_hone3));
				TextLocalized buttonText = btn.addElement<TextLocalized>(new TextLocalized("special_price_" + i, FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0, 5, -1));
				// The button stores its offer index cast to IAP; _onBuyClicked reads it back, so
				// offer order must match the IAP values handled in _buySpecialIAP.
				btn.addDispatchData("button_id", (IAP) i);


				// Owned goods get a label in place of the price and a disabled button kept at full
				// alpha. Offers 0 to 2 all depend on the infinite pack: once it is owned, 0 and 1
				// show the max label and 2 shows bought.
				switch(i)
				{
					case 0:
					case 1:
					case 2: // Check if already purchased infinite attacks. if yes, set as purchased.

					if (StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) > 0)
					{
						switch(i)
						{
							case 0:
							case 1:
							buttonText.setText("special_price_max");
							break;

							case 2:
							buttonText.setText("special_price_bought");
							break;
						}
						if (btn != null) { btn.disable(); btn.alpha = 1f; }
					}
					break;

					case 3: // check if already bought whisker

					if (StoreInventory.GetItemBalance(ConstantsApp.IAP_WHISKER) > 0)
					{
						buttonText.setText("special_price_bought");
						if (btn != null) { btn.disable(); btn.alpha = 1f; }
					}
					break;

					case 4: // check if already bought dark lord

					if (StoreInventory.GetItemBalance(ConstantsApp.IAP_DARK_LORD) > 0)
					{
						buttonText.setText("special_price_bought");
						if (btn != null) { btn.disable(); btn.alpha = 1f; }
					}
					break;
				}
				_iapButtons.Add(btn);
				_iapButtonText.Add(buttonText);

				btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBuyClicked);
			}

			// Plain assignment replaces any handler already set on these store events instead of
			// adding to it.
			StoreEvents.OnItemPurchaseStarted = onItemPurchaseStarted;
			StoreEvents.OnItemPurchased = onItemPurchased;
			StoreEvents.OnGoodBalanceChanged = onGoodBalanceChanged;


			// The counter shows x plus the saved attack count. With the infinite pack owned, it is
			// replaced below by an 8 turned 90 degrees, which reads as an infinity sign.
			_numBattalionAttacks = _tray.addElement<TextElement>(new TextElement("x" + SaveData.savedGame.numNukes, TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, 50, -ConstantsApp.STAGE_CENTER_Y +115, -50));
			_tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_special_battalion, "Element", -15f,-ConstantsApp.STAGE_CENTER_Y +80, scale: 0.7f));

			if (StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) > 0)
			{
				_numBattalionAttacks.setText("8");
				_numBattalionAttacks.rotationZ = -90;
			}




			// Slides offers to x = -375 + 375 * j over 0.5 s: offers 0 to 2 land in the visible
			// slots at -375, 0 and 375 and fade in, while 3 and 4 land at 750 and 1125 with alpha
			// 0.
			for (int j = 0; j < _specialOptions.Count; j++)
			{
				float tempAlpha = 1f;
				if (j > 2)
				{
					tempAlpha = 0f;
				}
				_tween.tween(_specialOptions[j], 0.5f, new Dictionary<string, float> {{"x", (-_ITEM_SPACING + (_ITEM_SPACING*j))}, {"alpha", tempAlpha}}, false, EASE.EASE_BUMP_OUT, 0);
			}





			_movementVelocity = 0;

			_last10dys = new float[10];
			_dyIndex = 0;
			_pointerDown = false;


			_tray.setSortingLayer(WMLayer.LAYER_UI_TOP, true);



			_initializeCursorIndex();
		}


		public void onItemPurchaseStarted(PurchasableVirtualItem pvi)
		{
			Debug.Log("[ScreenIAP] item purchase started");
		}

		/// <summary>
		/// Only the battalion attack good is handled, and only while no infinite pack is owned. The
		/// store balance then becomes the saved attack count and is saved through SaveData.Save,
		/// and the counter is refreshed if the screen still holds it.
		/// </summary>
		public void onGoodBalanceChanged(VirtualGood virtualGood, int balance, int amountAdded)
		{
			if (virtualGood.ItemId == ConstantsApp.BATTALION_ATTACKS)
			{
				if (StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) == 0)
				{
					if (_numBattalionAttacks != null)
					{
						_numBattalionAttacks.setText("x" + balance);	
						_numBattalionAttacks.rotationZ = 0;
					}
					
					SaveData.savedGame.numNukes = balance;
					SaveData.Save();
				}

			}
		}

		public void onItemPurchased(PurchasableVirtualItem pvi, string payload)
		{
			Debug.Log("[ScreenIAP] item purchase successful: " + pvi.Name);

			// The infinite pack counts only if the store now reports a positive balance, and the
			// block is skipped once dispose has cleared the counter or button list.
			if (pvi.ItemId == ConstantsApp.BATTALION_ATTACKS_INFINITE && StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE) > 0 && _numBattalionAttacks != null && _iapButtons != null)
			{
				_numBattalionAttacks.setText("8");
				_numBattalionAttacks.rotationZ = -90;

				for (int i = 0; i < _iapButtons.Count; i++)
				{
					// Buttons 0 and 1 get the max label and button 2 gets bought; the default
					// continue skips the disable step for the weapon buttons.
					switch(i)
					{
						case 0:
						case 1:
						_iapButtonText[i].setText("special_price_max");
						break;

						case 2:
						_iapButtonText[i].setText("special_price_bought");
						break;

						default:
						continue;
					}
					_iapButtons[i].disable();
					_iapButtons[i].alpha = 1f;

				}
			}

						
			// Following items are purchased by IAP buttons in bottom half of screen: 
			switch (pvi.ItemId)
			{
				// Pack sizes are added to the saved count and the counter shows the number alone,
				// e.g. 7 saved plus a five pack shows 12.
				case ConstantsApp.BATTALION_ATTACKS_5:
				SaveData.savedGame.numNukes += 5;
				_numBattalionAttacks.setText("" + SaveData.savedGame.numNukes);
				break;
				
				case ConstantsApp.BATTALION_ATTACKS_12:
				SaveData.savedGame.numNukes += 12;
				_numBattalionAttacks.setText("" + SaveData.savedGame.numNukes);
				break;
				
				case ConstantsApp.BATTALION_ATTACKS_INFINITE:   // Handled previously.. Left here for consistency
				break;

				// Weapons:
				case ConstantsApp.IAP_WHISKER:
				// Weapon purchases disable their own button by fixed index and unlock the matching
				// weapon in the save data.
				_iapButtonText[3].setText("special_price_bought");
				_iapButtons[3].disable();
				_iapButtons[3].alpha = 1f;
				SaveData.savedGame.unlockWeapon(WEAPON.SPEAR_WHISKER);
				break;
				
				case ConstantsApp.IAP_DARK_LORD:
				_iapButtonText[4].setText("special_price_bought");
				_iapButtons[4].disable();
				_iapButtons[4].alpha = 1f;
				SaveData.savedGame.unlockWeapon(WEAPON.AXE_SAURON);
				break;
				
			}

			// Only purchases started from this screen's buttons raise the flow event; the flag is
			// cleared first, so one click dispatches it once.
			if (_flagPurchased)
			{
				_flagPurchased = false;
				ConstantsApp.dispatchFlowEvent(FLOW.ITEM_PURCHASE_OPEN);
			}
		}



		
		private void _onBuyClicked(WMEvent pEvent)
		{
			// Clicks are ignored unless this screen is on top and fully open.
			if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;

			_buySpecialIAP((IAP)pEvent.data["button_id"]);
		}

		private void _buySpecialIAP(IAP pButtonId)
		{
			// An id with no case here starts no purchase but still sets _flagPurchased and saves
			// the store info.
			switch (pButtonId)
			{
				case IAP.FIVE_PACK:
				StoreInventory.BuyItem(ConstantsApp.BATTALION_ATTACKS_5);
				break;

				case IAP.TWELVE_PACK:
				StoreInventory.BuyItem(ConstantsApp.BATTALION_ATTACKS_12);

				break;

				case IAP.INFINITE_PACK:
				// Clear any existing infinite balance before buying it.
				StoreInventory.TakeItem(ConstantsApp.BATTALION_ATTACKS_INFINITE, StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_INFINITE));
				StoreInventory.BuyItem(ConstantsApp.BATTALION_ATTACKS_INFINITE);
				break;

				case IAP.WHISKER:
					StoreInventory.BuyItem(ConstantsApp.IAP_WHISKER);
					break;

				case IAP.DARK_LORD:
					StoreInventory.BuyItem(ConstantsApp.IAP_DARK_LORD);
					break;
				
			}
			_flagPurchased = true;

			StoreInfo.Save();
		}


		
		//============================================================
		// OPEN SCREEN
		//============================================================
		protected override void _openScreen()
		{
			_onOpenComplete();
		}
		
		//============================================================
		// CLOSE SCREEN
		//============================================================
		protected override void _closeScreen()
		{
			SoomlaStore.StopIabServiceInBg();
			
			_onCloseComplete();
		}
		
		//============================================================
		// UPDATE SCREEN
		//============================================================
		public override void update(float dt)
		{
			base.update(dt);  
			
			// Each frame the release velocity moves the strip by velocity * dt and decays by 350 *
			// dt toward zero, clamped so it never changes sign; e.g. 100 with dt 0.1 moves 10 and
			// leaves 65.
			if (_movementVelocity > 0f)
			{
				_processDragging(_movementVelocity * dt);
				
				_movementVelocity -= _DECELERATION * dt;
				if (_movementVelocity < 0f) _movementVelocity = 0f;
			}
			
			
			
			// Same decay, mirrored for leftward movement.
			if (_movementVelocity < 0f)
			{
				_processDragging(_movementVelocity * dt);
				
				_movementVelocity += _DECELERATION * dt;
				if (_movementVelocity > 0f) _movementVelocity = 0f;
			}



			
			// Items outside the visible window -375..375 fade linearly to alpha 0 one spacing
			// beyond it, e.g. x = -562.5 gives 2 - 1.5 = 0.5 and x = 750 gives 2 - 2 = 0.
			for (int i = 0; i < _specialOptions.Count; i++)
			{
				if (_specialOptions[i].pos.x < -_ITEM_SPACING)
				{
					 _specialOptions[i].alpha = 2f - (_specialOptions[i].pos.x / -_ITEM_SPACING);
				}
				else if (_specialOptions[i].pos.x >(-_ITEM_SPACING + (_ITEM_SPACING * 2)))
				{
					_specialOptions[i].alpha = 2f - (_specialOptions[i].pos.x / (-_ITEM_SPACING + (_ITEM_SPACING * 2)));
				}
				else
				{
					_specialOptions[i].alpha = 1f;
				}
			}
		}
		
		//============================================================
		// HANDLE MOVEMENT
		//============================================================
		private void _processDragging(float dX)
		{
			// No dragging while a tween is running on _moveableContent's position.
			if (_tween.hasTween(_moveableContent.pos)) return;
			
			// Left limit: if the first item would move right past -375, all items snap to their
			// rest slots -375 + 375 * i and the fling stops.
			if (_specialOptions[0].pos.x + dX > (-_ITEM_SPACING))
			{
				for (int i = 0; i < _specialOptions.Count; i++)
				{
					_specialOptions[i].pos.x = -_ITEM_SPACING + (_ITEM_SPACING * i);
				}
				
				dX = 0f;

				_movementVelocity = 0;
				return;
			}
			
			
			// Right limit: if the last item would fall left of 375, items snap so the last one
			// sits at 375; with five items, i - 2 gives x = -1125, -750, -375, 0 and 375.
			if (_specialOptions[_specialOptions.Count-1].pos.x + dX < (-_ITEM_SPACING + (_ITEM_SPACING * 2)))
			{
				for (int i = 0; i < _specialOptions.Count; i++)
				{
					_specialOptions[i].pos.x = -_ITEM_SPACING + (_ITEM_SPACING * (i-2));
				}

				dX = 0f;
				_movementVelocity = 0;
				return;
			}




			for (int i = 0; i < _specialOptions.Count; i++)
			{
				_specialOptions[i].pos.x = _specialOptions[i].pos.x + dX;
			}
			
			// While dragging, a step is recorded at most once per _DY_CHECK_TIME, overwriting the
			// oldest of the ten slots.
			if (_pointerDown && Time.time > _lastDyCheckTime + _DY_CHECK_TIME)
			{
				_last10dys[_dyIndex] = dX;
				_dyIndex += 1;
				_lastDyCheckTime = Time.time;
				if (_dyIndex >= 10) _dyIndex = 0;
			}
		}
		
		//============================================================
		// EVENT HANDLER - BUTTON_CLICK
		//============================================================	
		private void _onBtnQuitClicked(WMEvent pEvent)
		{
			ConstantsEvent.fadeScreenIn();
			
			ConstantsApp.dispatchFlowEvent(FLOW.IAP_CLOSE);
		}
		
		//============================================================
		// ACHIEVEMENT TEXT
		//		Alpha out the old and in the new
		//============================================================
		private void _alphaTextOut()
		{
			// Fades _achievementText out over 0.25 s; _alphaTextIn below fades it back in over the
			// same time.
			_tween.tween(_achievementText, 0.25f, new Dictionary<string, float> {{"alpha", 0}}, true, EASE.EASE_OUT);
		}
		
		private void _alphaTextIn()
		{
			_tween.tween(_achievementText, 0.25f, new Dictionary<string, float> {{"alpha", 1}}, true, EASE.EASE_IN);
		}
		
		//============================================================
		// INPUT HANDLER
		//============================================================
		protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
		{
			// Input is ignored unless the screen is on top and open, and only mouse input drives
			// the strip.
			if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
			
			base._onEventInput(pInput, pPhase, pPointer);
			
			switch (pInput)
			{
				case INPUT_TYPE.MOUSE:

				switch(pPhase)
				{
					case INPUT_PHASE.DOWN:
					
					// A press starts a fresh drag: samples, velocity and distance reset, and the
					// pointer's x at z = 0 becomes the reference for the first move.
					_pointerDown = true;
					_distanceDragged = 0f;
					_last10dys = new float[10];
					_dyIndex = 0;
					_movementVelocity = 0;
					_prevX = pPointer.viewportAtZ(0).x;
					
					break;
					
					case INPUT_PHASE.UP:
					// Release turns the sampled steps into a fling, e.g. ten samples of 4 give 40
					// * 2 = 80 units per second in update.
					for (int i = 0; i < 10; i ++) _movementVelocity += _last10dys[i] * 2f;
					_pointerDown = false;
					
					break;
					
					case INPUT_PHASE.MOVE:
					if (_pointerDown)
					{
						_distanceDragged += pPointer.deltaPos.length;
						// Moves the strip by the change in the pointer's x at z = 0 since the last
						// event, then makes the current x the new reference.
						_processDragging(pPointer.viewportAtZ(0).x - _prevX);
						_prevX = pPointer.viewportAtZ(0).x;
					}
					
					break;
				}
				
				break;
			}
		}
	}
