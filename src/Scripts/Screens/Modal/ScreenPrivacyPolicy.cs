/*
 * A modal screen that shows the privacy policy page in an embedded web view behind a back button.
 * _buildScreen assembles the tray, transition, button and web view; opening and closing finish at
 * once with no animation. Both the back button and a released ESC key only dispatch
 * FLOW.PRIVACY_CLOSE, and closing is left to whatever handles that event.
 */
using System;
using UnityEngine;

public class ScreenPrivacyPolicy : ScreenBase
{
    private Element _tray;
    private ButtonBase _buttonClose;

    public ScreenPrivacyPolicy(SCREEN pId, Transform pParent) : base(pId, pParent)
    {
    }

    public override void dispose()
    {
        base.dispose();

        _tray = null;
        _buttonClose = null;
    }

    protected override void _buildScreen() //Override
    {
        _tray = _elementManager.addElement(new Element());
        _tray.addElement(new TransitionBase(0, 0, elDepth: 10, useMask: false));

        // Placed 70 units in from the stage's negative-x, negative-y corner.
        _buttonClose = _tray.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, x: -ConstantsApp.STAGE_CENTER_X + 70, y: -ConstantsApp.STAGE_CENTER_Y + 70));
        _buttonClose.addElement(new Element(sprite: SPRITE.button_icon_back, z: -1));
        _buttonClose.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onButtonDoneClick);
        _buttonClose.addElement(new TextLocalized("back_button", y: -40));
        // Hit area is shifted by -50 in y and made 100 taller, extending it toward the label at y
        // -40.
        _buttonClose.buttonHitboxOffset.y = -50f;
        _buttonClose.customHitBox(_buttonClose.spriteWidth, _buttonClose.spriteHeight + 100f);

        // WebElement creates its view at once in loadHTML, so the page starts loading while the
        // screen is being built.
        WebElement webElement = _tray.addElement(new WebElement(_tween, new System.Object[0]));
        webElement.loadHTML("http://m.gameportal.example/mobilehub/privacypolicy.jsp");

        _tray.setSortingLayer("UITop", true);

        // The back button is registered as a cursor target before the cursor index is initialized.
        _addCursorButton(_buttonClose, true, -130);
        _initializeCursorIndex();
    }

    /// <summary>
    /// No open animation: the screen reports open immediately.
    /// </summary>
    protected override void _openScreen() //Override
    {
        _onOpenComplete();
    }

    /// <summary>
    /// No close animation: the screen reports closed immediately.
    /// </summary>
    protected override void _closeScreen() //Override
    {
        _onCloseComplete();
    }

    private void _onButtonDoneClick(WMEvent pEvent)
    {
        // Clicks are ignored unless this screen is on top and fully open.
        if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
        ConstantsApp.dispatchFlowEvent(FLOW.PRIVACY_CLOSE);
    }

    public override void update(float dt)
    {
        base.update(dt);
    }


    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) //Override to add button checks (in events only)
    {
        // When another screen is on top, input is dropped here and never reaches the base handler.
        if (!_isOnTop) return;
        switch (_state)
        {
            case SCREEN_STATE.OPEN:
                switch (pInput)
                {
                    case INPUT_TYPE.ESC:
                        switch (pPhase)
                        {
                            // ESC is acted on when released; the return keeps the base handler
                            // from also seeing it.
                            case INPUT_PHASE.UP:
                                ConstantsApp.dispatchFlowEvent(FLOW.PRIVACY_CLOSE);
                                return;
                        }
                        break;
                }
                break;
        }

        // Every other input, and ESC outside the open state, falls through to the base handling.
        base._onEventInput(pInput, pPhase, pPointer);
    }
}
