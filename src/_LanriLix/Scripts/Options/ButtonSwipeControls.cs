/*
 * Settings row that cycles the control scheme stored in the cloud between 0 (buttons) and 1
 * (swipes). Each arrow updates the stored int. _setControlScheme() then writes it into the saved
 * game, saves, updates the label and icon, and broadcasts REFRESH_CONTROL_HUD, after which the
 * click handlers open the help flow. The same call runs at build time, so building the row also
 * saves and broadcasts.
 */
using UnityEngine;

public class ButtonSwipeControls : DisplayBase
{
    /// <summary>
    /// PRIVATES
    /// </summary>

    private TextLocalized                               _txtControls;
    private Element                                     _btnImage;

    private ButtonBase                                  _btnControlsLeft;
    private ButtonBase                                  _btnControlsRight;

    private static float                                _LEFT_ARROW_X                                   = -140f;
    private static float                                _RIGHT_ARROW_X                                  = 150f;

    public ButtonSwipeControls(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "ButtonSwipeControls", pX, pY, pZ)
    {
    }

    /// <summary>
    /// INHERRITED METHODS
    /// </summary>

    public override void dispose()
    {
        base.dispose();
        _btnImage           = null;
        _txtControls        = null;
        _btnControlsLeft    = null;
        _btnControlsRight   = null;

    }

    protected override void _buildDisplay()
    {
        _root.layer = (int)LAYER.UI_TOP;

        addElement<Element>(new Element(ASSET.NONE, SPRITE.settings_button_control_frame, "Element", 0f, 0f, -1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f));
        _btnImage = addElement<Element>(new Element(ASSET.NONE, SPRITE.settings_button_control_buttons, "Element", 0f, 0f, -3f, 0f, 0f, 0f, 1f, 0f, 0f, 0f));
        _txtControls = addElement<TextLocalized>(new TextLocalized("controls_buttons", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, 125f, -2f));
        _btnControlsLeft = addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_arrow_green, string.Empty, _LEFT_ARROW_X, 0f, -1f));
        _btnControlsRight = addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_arrow_green, string.Empty, _RIGHT_ARROW_X, 0f, -1f, 0f, 0f, 180f));

        _btnControlsLeft.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnControlsLeftClicked);
        _btnControlsRight.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnControlsRightClicked);

        _setControlScheme();
    }

    protected virtual void _onBtnControlsLeftClicked(WMEvent pEvent)
    {
        // Steps down with wrap: 1 becomes 0 and 0 becomes 1. A stored 3 only drops to 2, and a
        // negative value jumps to 1.
        if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) > 0)
            WMCloud.instance.modifyInt(CLOUD.INT_CONTROL_SCHEME, -1);
        else
            WMCloud.instance.setInt(CLOUD.INT_CONTROL_SCHEME, 1);

        _setControlScheme();
        ConstantsApp.dispatchFlowEvent(FLOW.HELP_OPEN);
    }

    protected virtual void _onBtnControlsRightClicked(WMEvent pEvent)
    {
        // Steps up with wrap: 0 becomes 1 and 1 becomes 0. A stored 3 resets to 0, and -2 only
        // rises to -1.
        if (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME) < 1)
            WMCloud.instance.modifyInt(CLOUD.INT_CONTROL_SCHEME, 1);
        else
            WMCloud.instance.setInt(CLOUD.INT_CONTROL_SCHEME, 0);
     
        _setControlScheme();
        ConstantsApp.dispatchFlowEvent(FLOW.HELP_OPEN);
    }

    protected virtual void _setControlScheme()
    {
		// The int is cast straight to CONTROL_TYPE, so values outside 0 and 1 are saved as they
		// are.
		SaveData.savedGame.controlType = (CONTROL_TYPE)WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME);
		SaveData.Save();

        // Only 0 and 1 change the label and icon; any other value leaves the previous ones
        // showing.
        switch (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME))
        {
            case 0:
                _txtControls.setText("controls_buttons");
                _btnImage.setSprite(SPRITE.settings_button_control_buttons);
                break;

            case 1:
                _txtControls.setText("controls_swipes");
                _btnImage.setSprite(SPRITE.settings_button_control_swipe);
                break;

            default:
                break;
        }

        // Broadcast on every call, including at build time and for values that no case matches.
        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.REFRESH_CONTROL_HUD));
    }
}
