/*
 * Builds and runs a scrolling credits screen where the player can slash names for coins.
 * _buildScreen lays out titles, custom text, names and two brand buttons by advancing the shared
 * _y cursor, while _yTotalDist records the total scroll distance as a negative value. Every frame,
 * update moves _text and each CreditText in _names by the same amount, hit-tests touches against
 * the names, and hides children that are far off screen. When the scroll ends, OnScrollComplete
 * starts a tween chain: legal text, then chest, then _finishSetNextAssetSet, then _dropPouch, then
 * _spawnDropParticles. That last step moves the coins earned here into the saved inventory.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Hash_tween = System.Collections.Generic.Dictionary<string, float>;

public class ScreenCredits : ScreenBase {
	//
	// CONST
	//
	private const float _MOVEMENT_SPEED = 125;
	
	/// <summary>
	/// Scale of the shower particles, also reused as the legal text's scale-in duration and as a
	/// factor of its target scale.
	/// </summary>
	private const float particleScale = 0.6f;
	private const float particleScaleSlash = 0.5f;
	
	//
	// VARS
	//
	private Element							_tray;
	
	private Element							_text;
	private ButtonBase						_buttonClose;
	
	private DisplayCoins					_coinsGained;
	
	private Element							_pouch;
	private Element							_chest;
	
	private DisplayMaterialBase				_currentMaterial;
	
	//
	// INIT
	//
	private TextElement						_legalText;
	/// <summary>
	/// Layout cursor: every AddSpace grows it, and the next title, text, name or brand button is
	/// placed at it.
	/// </summary>
	private float 							_y;
	/// <summary>
	/// Holds minus the sum of all spacing added, so update scrolls _text.pos.y down until it
	/// reaches this value.
	/// </summary>
	private float 							_yTotalDist;
	/// <summary>
	/// Makes the end-of-scroll branch in update run OnScrollComplete only once.
	/// </summary>
	private bool							_done;
	
	/// <summary>
	/// Names created so far; update moves these itself, because they are not children of _text, and
	/// drops them once they pass below -420.
	/// </summary>
	private List<CreditText>				_names;
	/// <summary>
	/// Per-frame scan state for the cut check, reset at the start of each scrolling update.
	/// </summary>
	private int							_curNamesIndex;
	private bool							_namesCollCheckDone;
	
	private SOUND[]							_cutSounds;
	
	public ScreenCredits(SCREEN pId, Transform pParent) : base(pId, pParent) {
	}
	
	public override void dispose() {
		_tray							= null;
		_text							= null;
		_buttonClose					= null;		
		_legalText						= null;
		_cutSounds						= null;
		
		_coinsGained					= null;
		_pouch							= null;
		_chest							= null;
		
		_currentMaterial				= null;
		
		_names							= null;
		
		base.dispose();
	}
	
	/// <summary>
	/// Names at or beyond 400 are created late, at y 400, after the time the scroll needs to cover
	/// the gap. For example, _y = 650 waits (650 - 400) / 125 = 2 seconds, which is when a name
	/// laid out at 650 would have reached 400.
	/// </summary>
	private void AddName(string name) {
		if(_y < 400f) {
			ActuallyAddName(name, _y);
		}
		else {
			_tween.timer((_y - 400f) / _MOVEMENT_SPEED).onComplete(delegate {
				ActuallyAddName(name);
			});
		}
		// Each name takes 100 units of layout, whether it was created now or scheduled.
		AddSpace(100f);
	}
	
	/// <summary>
	/// Names go into the element manager rather than under _text, and are tracked in _names so
	/// update can scroll, cut and remove them.
	/// </summary>
	private void ActuallyAddName(string name, float pY = 400) {
		CreditText nameTxt						= _elementManager.addElement<CreditText>(new CreditText(_tween, name, FONT.Avenir_White, TextAnchor.MiddleCenter, 31, 0, 0, 0, pY) );
		nameTxt.scale							*= ConstantsApp.STAGE_WIDTH / 495.252f;
		nameTxt.setSortingLayer("UITop", true);
		_names.Add(nameTxt);
	}
	
	private TextElement AddTitle(string title) {
		const float	HEIGHT					= 80f;
						
		TextElement txt							= new TextLocalized(title, FONT.Avenir_White, TextAnchor.MiddleCenter, 31, y:_y);
		txt.rootTransform.localScale			*= ConstantsApp.STAGE_WIDTH / 1000f;
		txt.rootTransform.parent				= _text.rootTransform;
		txt.rootTransform.position				= new Vector3(0, -1f * _y, -0.01f);
		txt.rootTransform.GetComponent<tk2dTextMesh>().SortingLayer = "UITop";
		txt.root.layer							= 8;
		txt = null;
		AddSpace(HEIGHT);
		
		return txt;
	}
	
	/// <summary>
	/// The scale argument is passed to the text and is also used as the vertical advance.
	/// AddCustomText("credits_custom_1", 150f) therefore moves _y on by 150.
	/// </summary>
	private TextElement AddCustomText(string text, float scale = 1, float x = 0, float y = 0f, float z = -0.01f, int wrap = 1000) {
		
		TextElement txt							= new TextLocalized(text, FONT.Avenir_White, TextAnchor.UpperCenter, 31, 0f, wrap, x, _y, z, scale:scale);
		txt.rootTransform.localScale			*= ConstantsApp.STAGE_WIDTH / 800f;
		txt.rootTransform.parent				= _text.rootTransform;
		txt.rootTransform.position				= new Vector3(x, -1f * _y, z);
		txt.rootTransform.GetComponent<tk2dTextMesh>().SortingLayer = "UITop";
		txt.root.layer							= 8;
		txt = null;
		AddSpace(scale);
		
		return txt;
	}

	/// <summary>
	/// The button is placed at the current _y without advancing it, so consecutive brand buttons
	/// share a row; the listener runs on click.
	/// </summary>
	private ButtonBase AddBrandButton(string name, float xPos, WMEventDispatcher.EventDelegate dele, SPRITE brandLogo, float scaling=1f) {
		ButtonBase btn = _text.addElement(new ButtonBase(_tween, brandLogo, string.Empty, xPos, _y, scale: scaling));
		btn.setSortingLayer("UITop", true);
		btn.setScale(btn.scaleX * ConstantsApp.STAGE_WIDTH / 1895.252f, btn.scaleY * ConstantsApp.STAGE_WIDTH / 1895.252f);
		btn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, dele);
		
		return btn;
	}
	
	/// <summary>
	/// Keeps _y and _yTotalDist mirrored, so the scroll target always equals minus the total layout
	/// height.
	/// </summary>
	private void AddSpace(float prevScale=1f*80) {
		_y += 1f * prevScale;
		_yTotalDist -= prevScale;
	}
	
	//
	// OVERRIDE
	//
	protected override void _buildScreen() {
		// Created before any AddName call, since ActuallyAddName appends to this list.
		_names = new List<CreditText>();
		_done = false;
		//BG
		_tray				= _elementManager.addElement(new Element());
		_tray.addElement(new Element(ASSET.NONE, SPRITE.armory_bg, z:5f, scale:ConstantsApp.STAGE_WIDTH/1024f));
		
		//coins gained
		_coinsGained						= _tray.addElement<DisplayCoins>(new DisplayCoins(false, _tween, ConstantsApp.STAGE_CENTER_X - _MOVEMENT_SPEED, 75f-ConstantsApp.STAGE_CENTER_Y, 1f));
			
		//text
		_text				= _tray.addElement(new Element());
		
		_cutSounds = new SOUND[4];
		_cutSounds[0] = SOUND.metal_sword_hone2;
		_cutSounds[1] = SOUND.metal_sword_hone7_down;
		_cutSounds[2] = SOUND.metal_sword_slice4;
		_cutSounds[3] = SOUND.metal_dang2_even_higher;
		
		// Clearing the counter here means the coins paid out in _spawnDropParticles come only from
		// cuts made on this screen.
		WMCloud.instance.setInt(CLOUD.INT_NEW_COINS, 0);
		_buttonClose				= _tray.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, z:-1f, 
			                             x:-ConstantsApp.STAGE_CENTER_X + 70f, y:-ConstantsApp.STAGE_CENTER_Y + 70f, clickNoise:SOUND.metal_sword_hone3));
		_buttonClose.addElement(new Element(ASSET.NONE, SPRITE.button_icon_back, z:-1f));
		_buttonClose.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onButtonDoneClick);
		
		_pouch = _tray.addElement(new Element(ASSET.NONE, SPRITE.fighting_pounch_1, z:-10f, alpha:0f));
		_chest = _tray.addElement(new Element(ASSET.NONE, SPRITE.victory_chest_1, x:-200f, y:ConstantsApp.STAGE_CENTER_Y+200f, z:-2f, scale:1.5f));
		
		// Layout order matters: each call places its item at the current _y and then advances it,
		// so items appear in the order of these calls.
		AddCustomText("credits_custom_1", 150f, wrap:1500);
		AddSpace();
		AddSpace();
		AddCustomText("credits_custom_2", 50f, wrap:1000);
		AddSpace();
		AddSpace();
		
		AddTitle("credits_title_1");
		AddName("credits_name_1");
		AddSpace();
			
		AddTitle("credits_title_2");
		AddName("credits_name_2");
		AddSpace();
			
		AddTitle("credits_title_3");
		AddName("credits_name_3");
		AddSpace();
			
		AddTitle("credits_title_4");
		AddName("credits_name_4");
		AddSpace();
			
		AddTitle("credits_title_5");
		AddName("credits_name_5");
		AddSpace();
			
		AddTitle("credits_title_6");
		AddName("credits_name_6");
		AddSpace();
			
		AddTitle("credits_title_7");
		AddName("credits_name_7");
		AddSpace();
			
		AddTitle("credits_title_8");
		AddName("credits_name_8");
		AddSpace();
			
		AddTitle("credits_title_9");
		AddName("credits_name_9");
		AddSpace();
			
		AddTitle("credits_title_10");
		AddName("credits_name_10");
		AddSpace();
		
		AddTitle("credits_title_11");
		AddName("credits_name_11");
		AddName("credits_name_12");
		AddName("credits_name_13");
		AddName("credits_name_14");
		AddName("credits_name_15");
		AddName("credits_name_16");
		AddName("credits_name_17");
		AddName("credits_name_38");
		AddName("credits_name_39");
		AddName("credits_name_40");
		AddName("credits_name_41");
		AddName("credits_name_42");
		AddName("credits_name_43");
		AddSpace();
		AddSpace();
		
		AddCustomText("credits_custom_3", 50f, wrap:1000);
		AddSpace();
		AddSpace();
		AddSpace();
		
		AddTitle("credits_title_12");
		AddName("credits_name_18");
		AddName("credits_name_19");
		AddSpace();
		
		AddTitle("credits_title_13");
		AddName("credits_name_20");
		AddSpace();
		
		AddTitle("credits_title_14");
		AddName("credits_name_21");
		AddSpace();
		
		AddTitle("credits_title_15");
		AddName("credits_name_22");
		AddSpace();
		
		AddTitle("credits_title_16");
		AddName("credits_name_23");
		AddSpace();
		
		AddTitle("credits_title_17");
		AddName("credits_name_24");
		AddName("credits_name_25");
		AddName("credits_name_26");
		AddName("credits_name_27");
		AddName("credits_name_28");
		AddSpace();
		
		AddTitle("credits_title_18");
		AddName("credits_name_21");
		AddName("credits_name_26");
		AddSpace();
		
		AddTitle("credits_title_19");
		AddName("credits_name_31");
		AddSpace();
		
		AddTitle("credits_title_20");
		AddName("credits_name_32");
		AddName("credits_name_33");
		AddSpace();
		
		AddTitle("credits_title_21");
		AddName("credits_name_34");
		AddName("credits_name_35");
		AddSpace();
		
		AddTitle("credits_title_22");
		AddName("credits_name_44");
		AddSpace();
		
		AddTitle("credits_title_23");
		AddName("credits_name_25");
		AddName("credits_name_22");
		AddName("credits_name_45");
		AddName("credits_name_28");
		AddName("credits_name_26");
		AddName("credits_name_31");
		AddSpace();
		
		AddTitle("credits_title_24");
		AddName("credits_name_44");
		AddName("credits_name_25");
		AddName("credits_name_31");
		AddName("credits_name_23");
		AddName("credits_name_26");
		AddName("credits_name_20");
		AddSpace();
		
		AddTitle("credits_title_25");
		AddName("credits_name_46");
		AddName("credits_name_47");
		AddName("credits_name_48");
		AddName("credits_name_49");
		AddName("credits_name_50");
		AddName("credits_name_51");
		AddName("credits_name_52");
		// The larger 300 gap separates the last names from the brand buttons placed next.
		AddSpace(300f);
		
		AddBrandButton("credits_brand_1", -300f * (ConstantsApp.STAGE_WIDTH / 995.252f), _onButtonDefyClick, SPRITE.RenleMexLOGO, scaling:0.5f);
		AddBrandButton("credits_brand_2", 200f * (ConstantsApp.STAGE_WIDTH / 995.252f), _onButtonWmClick, SPRITE.Mimetia);
		
		AddSpace(130f);
		
		// Sets the scroll start position after layout; update scrolls down from here toward
		// _yTotalDist.
		_text.pos.y							= 4f;
		
		//Bring close button & sliced tray to front
		_tray.setSortingLayer("UITop", true);
		
		_addCursorButton(_buttonClose, true, -130, 0f);
	}
	
	protected override void _openScreen() {
		_onOpenComplete();
	}
	
	protected override void _closeScreen() {
		_onCloseComplete();
	}
	
	public override void update(float dt) {
		// Names move by the same per-frame step as _text, so they stay in line with the titles
		// laid out beside them.
		if(_text.pos.y > _yTotalDist) {
			_text.pos.y -= _MOVEMENT_SPEED * dt;
			
			foreach(CreditText ct in _names) {
				if(ct != null && !ct.doDelete) {
					ct.y -= _MOVEMENT_SPEED * dt;
				}
			}
			
			_curNamesIndex				= 0;
			_namesCollCheckDone			= false;
			
			// The scan stops after the first name found above 400, because names are appended in
			// the order they scroll in, so later entries are further up.
			while ((_curNamesIndex < _names.Count) && !_namesCollCheckDone) {
				// Stops the name's tweens and those of its cut-off half before it is flagged for
				// deletion, so no tween keeps driving a deleted element.
				if(_names[_curNamesIndex].y < -420f) {
					_tween.stopObject(_names[_curNamesIndex]);
					if(_names[_curNamesIndex]._slicedOtherHalf != null) {
						_tween.stopObject(_names[_curNamesIndex]._slicedOtherHalf);
					}
					_names[_curNamesIndex].doDelete						= true;
					_names.RemoveAt(_curNamesIndex);
					// With the list empty, continue re-checks the loop condition, which then
					// fails, so the indexing below is skipped.
					if(_names.Count == 0) {
						continue;
					}
				}
				
				if(_names[_curNamesIndex].y > 400f) {
					_namesCollCheckDone = true;
				}
				
				if(!_names[_curNamesIndex].alreadyCut) {
					// A touch cuts a name when it lies within 250 units of centre horizontally and
					// within 45 units of the name's y.
					foreach(WMPointer pointer in WMCloud.instance.input.multiTouch.Values) {
						if(pointer.viewportAtZ(0f).x > -250f && pointer.viewportAtZ(0f).x < 250f && 
						   pointer.viewportAtZ(0f).y > _names[_curNamesIndex].y - 45f && pointer.viewportAtZ(0f).y < _names[_curNamesIndex].y + 45f) {
						// The cut position is the name's y shifted by _text.y, so the returned
						// piece is placed correctly inside the scrolled _text container.
						_text.addElement(_names[_curNamesIndex].cutText(WMCloud.instance.random.getRandomFloat(0.2f, 0.8f), -_text.y + _names[_curNamesIndex].y));
					   	_tray.addElement<ParticleBase>(ConstantsEvent.requestParticle(_tween, TYPE_PARTICLE.SLASH, SPRITE.attack_slash_2, pY:(_names[_curNamesIndex].y - 18.75f), pZ:-1f, pScale:particleScaleSlash, pScaleY:particleScaleSlash, pScaleX:particleScaleSlash, pScaleZ:particleScaleSlash, pRotZ:90f)).setSortingLayer("UITop", true);
					   	_spawnParticles(1, 0f, _names[_curNamesIndex].y);
					   	// Each cut adds 4 to the new-coin counter that _spawnDropParticles later
					   	// pays out.
					   	WMCloud.instance.modifyInt(CLOUD.INT_NEW_COINS, 4);
						WMCloud.instance.sound.playClip(_cutSounds[WMCloud.instance.random.getRandomInt(0, 3)], priority:true, volume:1f);
						// A random float in -5 to 5 picks one of the two wood sounds, roughly half
						// the time each.
						WMCloud.instance.sound.playClip(WMCloud.instance.random.getRandomFloat(-5f, 5f) > 0f ? SOUND.wood_dign_1 : SOUND.wood_sword_hit_1, priority:true, volume:1f);
						}
					}
				}
				
				_curNamesIndex++;
			}
			
			//determine active state of all children
			foreach(Transform child in _text.rootTransform) {
				if(child.gameObject.activeInHierarchy && (child.localPosition.y - _text.pos.y < -500f || child.localPosition.y - _text.pos.y > 500f)) {
					child.gameObject.SetActive(false);
				}
				if(!child.gameObject.activeInHierarchy && child.localPosition.y - _text.pos.y > -500f && child.localPosition.y - _text.pos.y < 500f) {
					child.gameObject.SetActive(true);
				}
			}
			
		}
		else if(!_done) {
			// Clamps any overshoot from the last frame's step before the end sequence starts.
			_text.pos.y						= _yTotalDist;
			OnScrollComplete();
			_done							= true;
		}
		
		base.update(dt);
	}
	
	//
	// EVENTS
	//
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
	// Input is ignored unless the screen is open; only ESC going down closes it, and mouse input
	// does nothing here.
	if(_state != SCREEN_STATE.OPEN) {
		return;
	}
	
	switch(pInput) {
						case INPUT_TYPE.MOUSE : {
							break;
						}
						
						case INPUT_TYPE.ESC : {
							if(pPhase.Equals(INPUT_PHASE.DOWN) ) {
								CloseScreen();
							}
							break;
						}
					}
	}
	
	private void _onButtonDoneClick(WMEvent pEvent) {
		// Clicks count only while this screen is open and on top, so buttons under another screen
		// do nothing.
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) {
			return;
		}
		CloseScreen();
	}
	
	private void _onButtonDefyClick(WMEvent pEvent) {
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) {
			return;
		}
		// Opens an external web page through the platform browser.
		Application.OpenURL("http://m.games-portal.example/");
	}
	
	private void _onButtonWmClick(WMEvent pEvent) {
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) {
			return;
		}
		
		Application.OpenURL("http://www.studio.example/");
	}
	
	//
	// MISC
	//
	private void OnScrollComplete(params object[] pParams) {
		// The legal text is created at scale 0 and 210 units past the layout end, and the tween
		// below grows it in.
		_legalText						= new TextLocalized("legal_line_1", FONT.Avenir_White, TextAnchor.MiddleCenter, wordWrap:1500, y:_y + 210f, scale:0f);
		_legalText.scale				= 0f;
		_legalText.setMaxCharLength(500);
		_legalText.setSortingLayer("UITop", true);
		_text.addElement(_legalText);
		
		// Runs the ending in sequence: legal text bounces in over 0.6 s, then the chest slides to
		// y 100, then the coin display is swapped and the pouch drops.
		_tween.tween(_legalText, particleScale, new Hash_tween{{"scale", particleScale * (ConstantsApp.STAGE_WIDTH / 995.252f)}}, true, EASE.EASE_BOUNCE_OUT).onComplete(delegate {
			_tween.tween(_chest.pos, 0.35f, new Hash_tween{{"y", 100f}}, false, EASE.EASE_OUT).onComplete(_finishSetNextAssetSet);
		});
	}
	
	private void CloseScreen(params object[] pParams) {
		ConstantsApp.dispatchFlowEvent(FLOW.CREDITS_CLOSE);
	}
		
	private void _spawnParticles(int pInt, float pX, float pY) {
		// Always spawns four particles; pInt only picks the sprite, and any value outside 0 to 3
		// keeps bronze.
		for(int i = 0; i <= 3; i++) {
			SPRITE sprite			= SPRITE.material_bronze;
			switch(pInt) {
				case 0:
					sprite			= SPRITE.material_bronze;
					break;
							
				case 1:
					sprite			= SPRITE.material_coin;
					break;
							
				case 2:
					sprite			= SPRITE.material_iron;
				break;
							
				case 3:
					sprite			= SPRITE.material_titanium;
					break;
			}
			ParticleBase particle	= _tray.addElement(ConstantsEvent.requestParticle(_tween, TYPE_PARTICLE.SHOWER, sprite, pX:pX, pY:pY, pZ:-1f, pScale:particleScale, pScaleX:particleScale, pScaleY:particleScale, pScaleZ:particleScale));
			particle.setSortingLayer("UITop", true);
		}
	}
	
	private void _dropPouch() {		
		// The pouch starts a full stage height down and is made visible, then tweens up to y 50
		// with a slight tilt.
		_pouch.pos.to(-180f, -ConstantsApp.STAGE_HEIGHT, -3f);
		_pouch.alpha			= 1f;
		_tween.tween(_pouch, 0.65f, new Hash_tween{{"y", 50f}, {"rotation", -5f}}, true, EASE.EASE_IN).onComplete(_spawnDropParticles);
	}
	
	private void _spawnDropParticles() {
		int coins						= 0;
		coins = WMCloud.instance.getInt(CLOUD.INT_NEW_COINS);
				
		// The sound changes above 35 coins, which is 9 cuts. At 70 coins, for example, the last
		// argument is 0.65 + 0.55 / 2 = 0.925.
		if (coins < 35) {
			WMCloud.instance.sound.playClip(SOUND.coins_drop1, 0.5f, false, false, false, 1.2f);
		}
		else {
			WMCloud.instance.sound.playClip(SOUND.coins_drop1, (0.5f + coins/1000), false, false, false, (0.65f + (0.55f / (coins / 35))));
		}
		// Splits the total into hundreds, tens and ones, one coin per unit in each size. For
		// example, 236 gives 2 large, 3 medium and 6 small coins.
		int num100						= Mathf.FloorToInt(coins / 100);
		coins							-= num100 * 100;
		int num10						= Mathf.FloorToInt(coins / 10);
		coins							-= num10 * 10;
		// Each coin takes the next z, -4, -5 and so on, so later coins sit slightly nearer the
		// camera.
		int particleZ					= 4;
		
		for (int i = 0; i < num100; i++) {
			ParticleBase particle		= _tray.addElement(ConstantsEvent.requestParticle(_tween, TYPE_PARTICLE.SHOWER, SPRITE.material_coin, pX:-200f, pY:50f, pZ:-(particleZ++), pScale:(2.2f), pScaleX:(2.2f), pScaleY:(2.2f)));
			particle.setSortingLayer("UITop", true);
		}
		for (int i = 0; i < num10; i++) {
			ParticleBase particle		= _tray.addElement(ConstantsEvent.requestParticle(_tween, TYPE_PARTICLE.SHOWER, SPRITE.material_coin, pX:-200f, pY:50f, pZ:-(particleZ++), pScale:(1.75f), pScaleX:(1.75f), pScaleY:(1.75f)));
			particle.setSortingLayer("UITop", true);
		}
		for (int i = 0; i < coins; i++) {
			ParticleBase particle		= _tray.addElement(ConstantsEvent.requestParticle(_tween, TYPE_PARTICLE.SHOWER, SPRITE.material_coin, pX:-200f, pY:50f, pZ:-(particleZ++), pScale:1f, pScaleX:1f, pScaleY:1f));
			particle.setSortingLayer("UITop", true);
		}
		
		// Adds the earned coins to the inventory, clears the counter so they cannot be paid twice,
		// then writes the new total to the save data.
		WMCloud.instance.modifyInt(CLOUD.INT_INV_COINS, WMCloud.instance.getInt(CLOUD.INT_NEW_COINS));
		WMCloud.instance.setInt(CLOUD.INT_NEW_COINS, 0);
		SaveData.savedGame.invCoins = WMCloud.instance.getInt(CLOUD.INT_INV_COINS);
		SaveData.Save();
		
		// One second after the coins fall, the coin display, pouch and chest fade out together.
		_tween.timer(1f).onComplete(delegate {
			_tween.tween(_currentMaterial,	0.35f, new Hash_tween{{"alpha", 0f}});
			_tween.tween(_pouch, 			0.35f, new Hash_tween{{"alpha", 0f}});
			_tween.tween(_chest, 			0.35f, new Hash_tween{{"alpha", 0f}});
		});
	}
	
	private void _finishSetNextAssetSet() {
		// Deletes any previous display first, so only one exists if this runs again.
		if(_currentMaterial != null) {
			_currentMaterial.doDelete	= true;
			_currentMaterial			= null;
		}
		
		const float X	= 220f;
		const float Y	= 40f;
		const float Z	= 2f;
		
		_currentMaterial 				= _tray.addElement(new DisplayCoins(false, _tween, X, Y, Z));
		_currentMaterial.setSortingLayer("UITop", true);
		_currentMaterial.alpha			= 0f;
		_currentMaterial.render();
		
		// Cross-fades the new coin display in and the top coin display out, then starts the pouch
		// drop.
		_tween.tween(_currentMaterial,	0.25f, new Hash_tween{{"alpha", 1f	}});
		_tween.tween(_coinsGained,		0.25f, new Hash_tween{{"alpha", 0f	}});
		_dropPouch();
	}
}
