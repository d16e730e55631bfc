/*
 * Gameplay button that broadcasts a press event when the pointer goes down on it or slides onto
 * it, and a release event when the pointer leaves it or lifts. Events go to the global cloud
 * dispatcher, and EVENT.NONE for either one suppresses that event. The hit size is zero until
 * hitboxOverride() sets it. Disabling hides the button by dropping alpha to 0.
 */
using UnityEngine;

public class ButtonGameplay : ButtonBase
{
    /// <summary>
    /// PRIVATES
    /// </summary>

    private WMPoint                                     _worldPoint;
    private EVENT                                       _eventOnDown;
    private EVENT                                       _eventOnUp;
    /// <summary>
    /// Returned as the custom hit size; both are 0 until hitboxOverride() sets them.
    /// </summary>
    private float _customWidth;
    private float _customHeight;

    public ButtonGameplay(EVENT pEventOnDown, EVENT pEventOnUp, WMTweener pTween, float pX, float pY, float pZ, SPRITE pSprite) : base(pTween, pSprite, "ButtonGameplay", pX, pY, pZ)
    {
        _eventOnDown = pEventOnDown;
        _eventOnUp = pEventOnUp;
    }

    /// <summary>
    /// INHERITED METHODS
    /// </summary>

    public override void enable()
    {
        base.enable();
        alpha = 1f;
    }

    public override void disable()
    {
        base.disable();
        alpha = 0f;
    }
    
    protected override float _CUSTOM_HIT_WIDTH()     { return _customWidth; }

    protected override float _CUSTOM_HIT_HEIGHT()    { return _customHeight; }

    public void hitboxOverride(float pWidth, float pHeight)
    {
        _customWidth = pWidth;
        _customHeight = pHeight;

        // Rebuilds the hitbox so the new size applies at once.
        _buildHitBox(true);
    }

    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        switch (pInput)
        {
            case INPUT_TYPE.MOUSE:

                // Pointer position projected at z 0, used by _depthTest() below.
                _worldPoint = pPointer.viewportAtZ(0f);
                _containsInput = testMouseInput(pPointer);

                // All checks read _state before base._onEventInput() runs at the end, so they see
                // the state from before this input.
                switch (pPhase)
                {
                    case INPUT_PHASE.DOWN:
                        switch (_state)
                        {
                            case BUTTON_STATE.UP:
                            case BUTTON_STATE.OVER:
                            case BUTTON_STATE.CLICK:
                                // A press fires on DOWN from the UP, OVER or CLICK state, when the
                                // pointer is inside and passes the depth test.
                                if (_containsInput && _depthTest(_worldPoint))
                                {
                                    if(_eventOnDown != EVENT.NONE)
                                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(_eventOnDown));
                                }
                                break;
                        }
                        break;

                    case INPUT_PHASE.MOVE:
                        switch (_state)
                        {
                            case BUTTON_STATE.UP:
                                // Sliding onto the button while it is up counts as a press.
                                if (_containsInput && _depthTest(_worldPoint))
                                {
                                    if (_eventOnDown != EVENT.NONE)
                                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(_eventOnDown));
                                }
                                break;

                            case BUTTON_STATE.OVER:
                                // Sliding off the button while it is over counts as a release.
                                if (!_containsInput || !_depthTest(_worldPoint))
                                {
                                    if (_eventOnUp != EVENT.NONE)
                                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(_eventOnUp));
                                }
                                break;
                        }
                        break;

                    case INPUT_PHASE.UP:
                        switch (_state)
                        {
                            // Lifting after a press releases whatever the pointer's position,
                            // since no position check is made here.
                            case BUTTON_STATE.DOWN:
                                {
                                    if (_eventOnUp != EVENT.NONE)
                                        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(_eventOnUp));
                                }
                                break;
                        }
                        break;

                    default:
                        break;
                }

                break;
        }

        base._onEventInput(pInput, pPhase, pPointer);
    }
}
