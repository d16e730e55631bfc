/*
 * Base for the screens shown after a fight. On build it fades the screen in, adds 1 to the cloud's
 * deaths and plays counters, and creates a tray. The tray holds a top frame with coin, bronze,
 * iron and steel displays. The lose subclass builds the rest of the layout on that tray and wires
 * its buttons to the click handlers here. Each handler acts only while the screen is on top and
 * open, clears the game-ended flag and dispatches a flow event. While listening, the screen turns
 * particle-spawn events into particles on the tray. Input is dropped while a video or code screen
 * is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenFightingResult : ScreenBase
{
  protected Element _tray;
  protected Element _bottomFrame;
  protected Element _topFrame;
  protected Element _victory;
  protected bool _closing;
  protected bool _isMusicPlaying;
  protected ButtonBase _btnCraft;
  protected ButtonBase _btnFight;
  protected ButtonBase _btnReplay;
  /// <summary>
  /// Created by the subclass build; dispose calls Clear on it with no null check, so it must exist
  /// by the time dispose runs.
  /// </summary>
  protected List<int> _endingMaterials;
  protected ParticleSystem[] _victoryParticles;

  public ScreenFightingResult(SCREEN pId, Transform pParent) : base(pId,pParent) {}

  public override void dispose()
  {
    _tray = null;
    _bottomFrame = null;
    _topFrame = null;
    _victory = null;
    _btnCraft = null;
    _btnFight = null;
    _btnReplay = null;
    _endingMaterials.Clear();
    _endingMaterials = null;
    _victoryParticles = null;
    base.dispose();
  }

  // ------------------------------------------------------------------------
  // BUILD SCREEN
  // ------------------------------------------------------------------------
  protected override void _buildScreen()
  {
    base._buildScreen();

	  ConstantsEvent.fadeScreenIn();
	  // Runs on every build, so each time this screen is built one more death and one more play
	  // are counted.
	  WMCloud.instance.modifyInt(CLOUD.INT_DEATHS,1);
	  WMCloud.instance.modifyInt(CLOUD.INT_PLAYS,1);

    _closing = false;
    _tray = _elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "ResultTray"));

    // Sits at y = -STAGE_CENTER_Y, the top edge, because in this layout positive y points down:
    // the lose screen's bottom frame slides to +STAGE_CENTER_Y.
    _topFrame = _tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_frame_top_1, "Element", 0, -ConstantsApp.STAGE_CENTER_Y, -10f));
		// The four displays form one row in the frame's local space, at x -350, -105, 70 and 245,
		// all at y 43.
		_topFrame.addElement<DisplayCoins>(new DisplayCoins(true, _tween, -350f, 43f));
		_topFrame.addElement<DisplayBronze>(new DisplayBronze(true, _tween, -105f, 43f));
		_topFrame.addElement<DisplayIron>(new DisplayIron(true, _tween, 70f, 43f));
		_topFrame.addElement<DisplaySteel>(new DisplaySteel(true, _tween, 245f, 43f));
  }

  // ------------------------------------------------------------------------
  // UPDATE
  // ------------------------------------------------------------------------
  public override void update(float dt)
  {
    base.update(dt);
  }

  // ------------------------------------------------------------------------
  // EVENT LISTENERS
  // ------------------------------------------------------------------------
  protected override void _addEventListeners()
  {
    base._addEventListeners();
    // Pairs with the removal in _removeEventListeners; both name the same handler so the
    // subscription is really dropped.
    WMCloud.instance.dispatcher.addEventListener(EVENT.SPAWN_SCREEN_FIGHTING_PARTICLE, _spawnParticle);
  }
  protected override void _removeEventListeners()
  {
    base._removeEventListeners();
    WMCloud.instance.dispatcher.removeEventListener(EVENT.SPAWN_SCREEN_FIGHTING_PARTICLE, _spawnParticle);
  }

	/// <summary>
	/// Reads each particle setting from the event data by key: type, sprite, anim and asset, then
	/// position, uniform and per-axis scale, and rotation. It passes them to
	/// ConstantsEvent.requestParticle and parents the result to the tray so it shows on this
	/// screen.
	/// </summary>
	protected void _spawnParticle(WMEvent pEvent)
	{
		_tray.addElement<ParticleBase>(ConstantsEvent.requestParticle(_tween, pEvent.data.getValue<TYPE_PARTICLE>("type"), pEvent.data.getValue<SPRITE>("sprite"), pEvent.data.getValue<ANIM>("anim"), pEvent.data.getValue<ASSET>("asset"), pEvent.data.getFloat("x"), pEvent.data.getFloat("y"), pEvent.data.getFloat("z"), pEvent.data.getFloat("scale"), pEvent.data.getFloat("scaleX"), pEvent.data.getFloat("scaleY"), pEvent.data.getFloat("scaleZ"), pEvent.data.getFloat("rotX"), pEvent.data.getFloat("rotY"), pEvent.data.getFloat("rotZ")));
	}
  // ------------------------------------------------------------------------

  protected void _onContinueClick(WMEvent pEvent)
  {
    // Shared guard: clicks are ignored unless this screen is the topmost one and in the OPEN
    // state.
    if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
    WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, false);
    // The lose screen wires its replay button here, so this path reopens fighting.
    ConstantsApp.dispatchFlowEvent(FLOW.FIGHTING_OPEN);
  }

  protected void _onCraftClicked(WMEvent pEvent)
  {
    if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
    WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, false);
    ConstantsApp.dispatchFlowEvent(FLOW.ARMORY_OPEN);

    // The rate-us flag is only ever raised here, never cleared; it is raised when the saved game
    // allows the daily.
    if (SaveData.savedGame.canSeeDaily) WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, true);
  }

	protected void _onFightClicked(WMEvent pEvent)
	{
    if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
    WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, false);
    // Unlike craft, the fight path also sets the skip-to-level-select flag before opening the
    // overworld.
    WMCloud.instance.setBool(CLOUD.BOOL_SKIP_TO_LEVEL_SELECT, true);
    ConstantsApp.dispatchFlowEvent(FLOW.OVERWORLD_OPEN);

    if (SaveData.savedGame.canSeeDaily) WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, true);
	}

  protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
  {
    // While either overlay flag is set, the input never reaches the base handler.
    if (WMCloud.instance.getBool(CLOUD.BOOL_VIDEO_OPEN) || WMCloud.instance.getBool(CLOUD.BOOL_CODE_SCREEN_OPEN)) return;

    base._onEventInput(pInput, pPhase, pPointer);
  }
}
