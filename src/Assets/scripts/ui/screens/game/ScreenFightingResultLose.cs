/*
 * Defeat version of the fighting result screen. Its build adds a scaled background and a "defeat"
 * text frame whose fire particles stay off until the text has faded in. It also adds a home
 * button, craft and fight buttons in the lower corners, and a replay button on a bottom frame that
 * slides into view. It then zeroes the pending coin, bronze, iron and steel gains, adds them to
 * the inventory counters, copies the inventory into SaveData and saves. After the bottom frame
 * lands and a short timer runs, _calculateCoins writes the saved inventory totals back into the
 * pending counters. In world 0, craft and fight are hidden and disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenFightingResultLose : ScreenFightingResult
{
  /// <summary>
  /// Only this subclass knows this button, so its own dispose clears it before calling the base.
  /// </summary>
  private ButtonBase _homeBtn;
  public ScreenFightingResultLose(SCREEN pId, Transform pParent) : base(pId,pParent) {}

  public override void dispose()
  {
    _homeBtn = null;
    base.dispose();
  }

  // ------------------------------------------------------------------------
  // BUILD SCREEN
  // ------------------------------------------------------------------------
  protected override void _buildScreen()
  {
    base._buildScreen();

    // The factor STAGE_WIDTH / 1024 * 1.2 grows with stage width: a width of 1024 gives 1.2, and
    // 2048 gives 2.4.
    _tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.crafting_defeat_bg, "Element", 0, 0, 0, 0, 0, 0, ConstantsApp.STAGE_WIDTH / 1024f * 1.2f, 0, 0, 0, "Default", 1f));
    // Kept in _victory so the fade tween at the end of the build can reach it; the fire particles
    // wait for that fade to finish.
    _victory = _tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.defeat_text_frame, "Element", -10f, -120f, -1f, 0, 0, 0, 1f, 0, 0, 0, "Default", 0f));
    _victory.setSortingLayer("Particles", true);

    // Gathers every ParticleSystem under the fire asset's root and turns emission off, so no fire
    // shows before the defeat text has faded in.
    _victoryParticles = _tray.addElement<Element>(new Element(ASSET.Defeat_text_fire, SPRITE.NONE, "Element", -10, -100, 1f, 0, 0, 0, 1f, 1f, 1f)).root.GetComponentsInChildren<ParticleSystem>();
    foreach (ParticleSystem p in _victoryParticles) p.enableEmission = false;

    _victory.addElement<TextLocalized>(new TextLocalized("defeat", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -5, 75, -2f));

    _bottomFrame = _tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_frame_bottom_1, "Element", 0, ConstantsApp.STAGE_CENTER_Y+300, -60f));

    _homeBtn = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X + 70, -ConstantsApp.STAGE_CENTER_Y+70, -15f));
		_homeBtn.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_icon_home, "Element", 0, 0, -1f));
    _homeBtn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onHomeClicked);
    // On cramped layouts the home button shrinks to 90% without moving.
    if (ConstantsApp.isCramped()) _homeBtn.setScale(0.9f, 0.9f);

    _btnCraft = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_round_large_anvil, string.Empty, -ConstantsApp.STAGE_CENTER_X + 120, ConstantsApp.STAGE_CENTER_Y - 120f, -65f));
    _btnCraft.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onCraftClicked);
    if (ConstantsApp.isCramped())
    {
        // Dividing by 0.93 pushes the button outward from the centre by about 7.5% while it
        // shrinks to 0.9. For example, x = -520 becomes about -559.
        _btnCraft.pos.x /= 0.93f;
				_btnCraft.pos.y /= 0.93f;
        _btnCraft.setScale(0.9f, 0.9f);
    }

	  _btnFight = _tray.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_round_large_sword, string.Empty, ConstantsApp.STAGE_CENTER_X - 120, ConstantsApp.STAGE_CENTER_Y - 120f, -65f));
		_btnFight.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onFightClicked);
    if (ConstantsApp.isCramped())
    {
        _btnFight.pos.x /= 0.93f;
				_btnFight.pos.y /= 0.93f;
        _btnFight.setScale(0.9f, 0.9f);
    }

    // In world 0 craft and fight are disabled and made fully transparent, so only replay and home
    // stay usable.
    if (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0)
    {
			_btnCraft.disable();
			_btnFight.disable();
			_btnCraft.alpha = 0f;
			_btnFight.alpha = 0f;
		}

		_btnReplay = _bottomFrame.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_round_large_replay, string.Empty, 0f, -110f, -3f));
		_btnReplay.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onContinueClick);

		// Cursor order is replay, craft, then fight; the home button is not a cursor button.
		_addCursorButton(_btnReplay, false, -130, 0);
    _addCursorButton(_btnCraft, false, -130, 0);
    _addCursorButton(_btnFight, false, -130, 0);
		_initializeCursorIndex();

    // Starts empty, and nothing in this build adds to it.
    _endingMaterials = new List<int>();

    // Both branches give zero: the else branch multiplies each pending gain by 0. After a defeat
    // the pending coins and materials are always discarded, whichever way the flag is set.
    if (WMCloud.instance.getBool(CLOUD.BOOL_LOSE_ALL_MATERIALS))
    {
			WMCloud.instance.setInt(CLOUD.INT_NEW_COINS, 0);
			WMCloud.instance.setInt(CLOUD.INT_NEW_BRONZE, 0);
			WMCloud.instance.setInt(CLOUD.INT_NEW_IRON, 0);
			WMCloud.instance.setInt(CLOUD.INT_NEW_STEEL, 0);
    }
    else
    {
		  WMCloud.instance.setInt(CLOUD.INT_NEW_COINS, WMCloud.instance.getInt(CLOUD.INT_NEW_COINS) * 0);
		  WMCloud.instance.setInt(CLOUD.INT_NEW_BRONZE, WMCloud.instance.getInt(CLOUD.INT_NEW_BRONZE) * 0);
		  WMCloud.instance.setInt(CLOUD.INT_NEW_IRON, WMCloud.instance.getInt(CLOUD.INT_NEW_IRON) * 0);
		  WMCloud.instance.setInt(CLOUD.INT_NEW_STEEL, WMCloud.instance.getInt(CLOUD.INT_NEW_STEEL) * 0);
    }

		// Adding the now-zero pending values leaves the inventory counters as they were; those
		// totals are then mirrored into SaveData and written by Save.
		WMCloud.instance.modifyInt(CLOUD.INT_INV_COINS, WMCloud.instance.getInt(CLOUD.INT_NEW_COINS));
		WMCloud.instance.modifyInt(CLOUD.INT_INV_BRONZE, WMCloud.instance.getInt(CLOUD.INT_NEW_BRONZE));
		WMCloud.instance.modifyInt(CLOUD.INT_INV_IRON, WMCloud.instance.getInt(CLOUD.INT_NEW_IRON));
		WMCloud.instance.modifyInt(CLOUD.INT_INV_STEEL, WMCloud.instance.getInt(CLOUD.INT_NEW_STEEL));

		SaveData.savedGame.invCoins = WMCloud.instance.getInt(CLOUD.INT_INV_COINS);
		SaveData.savedGame.invBronze = WMCloud.instance.getInt(CLOUD.INT_INV_BRONZE);
		SaveData.savedGame.invIron = WMCloud.instance.getInt(CLOUD.INT_INV_IRON);
		SaveData.savedGame.invSteel = WMCloud.instance.getInt(CLOUD.INT_INV_STEEL);

    SaveData.Save();

    TextLocalized _textTip;

    // Builds a random tip key, e.g. a roll of 3 gives "maa_tip_3".
    _textTip = _tray.addElement<TextLocalized>(new TextLocalized("maa_tip_" + WMCloud.instance.random.getRandomInt(1, 7), FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 900, 0, 85, -7f));
    _textTip.alpha = 0f;
    _tween.tween(_textTip, 0.35f, new Dictionary<string, float>{{"alpha",1f}}, false, EASE.EASE_IN);

    // The bottom frame starts 300 past STAGE_CENTER_Y and slides to it in 0.25 s. When it lands, a
    // 0.15 s timer runs _calculateCoins.
    _tween.tween(_bottomFrame.pos, 0.25f, new Dictionary<string, float>{{"y",ConstantsApp.STAGE_CENTER_Y}}, false, EASE.EASE_OUT, 0.1f).onComplete(()=>{
      _tween.timer(0.15f).onComplete(_calculateCoins);
    });

    // Fire emission is switched on and played only when the defeat text's 0.35 s fade completes.
    _tween.tween(_victory, 0.35f, new Dictionary<string, float>{{"alpha",1f}}, false, EASE.LINEAR).onComplete(()=>{
      foreach (ParticleSystem p in _victoryParticles)
      {
        p.enableEmission = true;
        p.Play();
      }
    });
  }

  /// <summary>
  /// Copies the saved inventory totals into the pending-gain counters; it is reached only through
  /// the timer started when the bottom frame lands.
  /// </summary>
  private void _calculateCoins()
  {
    WMCloud.instance.setInt(CLOUD.INT_NEW_COINS, SaveData.savedGame.invCoins);
    WMCloud.instance.setInt(CLOUD.INT_NEW_BRONZE, SaveData.savedGame.invBronze);
    WMCloud.instance.setInt(CLOUD.INT_NEW_IRON, SaveData.savedGame.invIron);
    WMCloud.instance.setInt(CLOUD.INT_NEW_STEEL, SaveData.savedGame.invSteel);
  }

  /// <summary>
  /// Starts a chain: pending bronze comes from _endingMaterials[1], and after 0.15 s
  /// _calculateIron, then _calculateSteel, read indices 2 and 3. The list must hold at least four
  /// entries before this is called.
  /// </summary>
  private void _calculateBronze()
  {
    WMCloud.instance.setInt(CLOUD.INT_NEW_BRONZE, _endingMaterials[1]);
    _tween.timer(0.15f).onComplete(_calculateIron);
  }

  private void _calculateIron()
  {
    WMCloud.instance.setInt(CLOUD.INT_NEW_IRON, _endingMaterials[2]);
    _tween.timer(0.15f).onComplete(_calculateSteel);
  }

  private void _calculateSteel()
  {
    WMCloud.instance.setInt(CLOUD.INT_NEW_STEEL, _endingMaterials[3]);

			// Commits the pending values into the inventory, mirrors them into SaveData and saves.
			// These are the same commit steps the build runs.
			WMCloud.instance.modifyInt(CLOUD.INT_INV_COINS,WMCloud.instance.getInt(CLOUD.INT_NEW_COINS));
			WMCloud.instance.modifyInt(CLOUD.INT_INV_BRONZE,WMCloud.instance.getInt(CLOUD.INT_NEW_BRONZE));
			WMCloud.instance.modifyInt(CLOUD.INT_INV_IRON,WMCloud.instance.getInt(CLOUD.INT_NEW_IRON));
			WMCloud.instance.modifyInt(CLOUD.INT_INV_STEEL,WMCloud.instance.getInt(CLOUD.INT_NEW_STEEL));

      SaveData.savedGame.invCoins = WMCloud.instance.getInt(CLOUD.INT_INV_COINS);
      SaveData.savedGame.invBronze = WMCloud.instance.getInt(CLOUD.INT_INV_BRONZE);
      SaveData.savedGame.invIron = WMCloud.instance.getInt(CLOUD.INT_INV_IRON);
      SaveData.savedGame.invSteel = WMCloud.instance.getInt(CLOUD.INT_INV_STEEL);
      SaveData.Save();
  }

  public override void update(float dt)
  {
    base.update(dt);
  }

  private void _onHomeClicked(WMEvent pEvent)
  {
    // Same guard as the base handlers; home opens the main menu and raises the rate-us flag under
    // the same canSeeDaily rule.
    if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
    WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, false);
    ConstantsApp.dispatchFlowEvent(FLOW.MAIN_MENU_OPEN);


    if (SaveData.savedGame.canSeeDaily) WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, true);
  }
}
