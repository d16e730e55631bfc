/*
 * Settings row that switches between normal and inverted attack controls. Both arrows share one
 * handler. It flips the cloud bool, broadcasts ATTACK_CONTROLS_REVERSED, redraws the label and
 * icon, and opens the help flow. _setAttackScheme() also writes the setting into the saved game
 * and saves, and it runs once at build time to show the stored state.
 */
using UnityEngine;

public class ButtonDirectionControls : DisplayBase
{
    /// <summary>
    /// PRIVATES
    /// </summary>

    private TextLocalized                               _txtControls;
    private Element _btnImage;

    private ButtonBase                                  _btnControlsLeft;
    private ButtonBase                                  _btnControlsRight;

    private static float                                _LEFT_ARROW_X                                   = -140f;
    private static float                                _RIGHT_ARROW_X                                  = 150f;

    public ButtonDirectionControls(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "ButtonDirectionControls", pX, pY, pZ)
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
        _btnImage           = addElement<Element>(new Element(ASSET.NONE, SPRITE.settings_button_control_default, "Element", 0f, 0f, -3f, 0f, 0f, 0f, 1f, 0f, 0f, 0f));
        _txtControls        = addElement<TextLocalized>(new TextLocalized("controls_normal", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, 125f, -2f));
        _btnControlsLeft    = addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_arrow_green, string.Empty, _LEFT_ARROW_X, 0f, -1f));
        // The right arrow reuses the green arrow sprite, turned 180 degrees.
        _btnControlsRight   = addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.settings_arrow_green, string.Empty, _RIGHT_ARROW_X, 0f, -1f, 0f, 0f, 180f));

        // With only two states, either arrow toggles the same flag, so both use one handler.
        _btnControlsLeft.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnInvertedControlsClicked);
        _btnControlsRight.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnInvertedControlsClicked);

        _setAttackScheme();
    }

    protected virtual void _onBtnInvertedControlsClicked(WMEvent pEvent)
    {
        // Flips the stored flag; the value that _setAttackScheme() reads back is the new one.
        if (WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS))
            WMCloud.instance.setBool(CLOUD.BOOL_INVERTED_CONTROLS, false);
        else
            WMCloud.instance.setBool(CLOUD.BOOL_INVERTED_CONTROLS, true);

        // Broadcast right after the flip and before the row redraws itself.
        WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.ATTACK_CONTROLS_REVERSED));
        _setAttackScheme();
        ConstantsApp.dispatchFlowEvent(FLOW.HELP_OPEN);
    }

	protected virtual void _setAttackScheme()
	{
		// The saved game copies the cloud flag and is saved on every call, including the call made
		// while building.
		SaveData.savedGame.invertedControls = WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS);
		SaveData.Save();

		// false shows the normal label and default image; true shows the inverted pair.
		if (!WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS))
		{
			_txtControls.setText("controls_normal");
			_btnImage.setSprite(SPRITE.settings_button_control_default);
		}
		else
		{
			_txtControls.setText("controls_invert");
			_btnImage.setSprite(SPRITE.settings_button_control_inverted);
		}
	}
}
