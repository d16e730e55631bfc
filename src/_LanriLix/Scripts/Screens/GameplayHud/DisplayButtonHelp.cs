/*
 * Builds a static help diagram of the high, low and side attack buttons with their labels. The
 * buttons are disabled and then made visible again. In inverted mode the high and low tints and
 * label positions swap.
 */
using UnityEngine;

public class DisplayButtonHelp : DisplayBase
{
    /// <summary>
    /// PRIVATES
    /// </summary>

    private static float _BUTTON_POS_TOP                    = -105f;
    private static float _BUTTON_POS_BOT                    = 110f;

    public DisplayButtonHelp(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayButtonHelp", pX, pY, pZ)
    {
    }

    /// <summary>
    ///  INHERITED METHODS
    /// </summary>

    public override void dispose()
    {
        base.dispose();
    }

    protected override void _buildDisplay()
    {
        _root.layer = (int)LAYER.UI_TOP;

        // Spawn buttons
        ButtonGameplay high     = null;
        ButtonGameplay low      = null;
        ButtonGameplay right    = null;

        high    = addElement<ButtonGameplay>(new ButtonGameplay(EVENT.INPUT_HIGH, EVENT.NONE, _tween, -75f, 0f, -6f, SPRITE.ui_attack_gray));
        high.rotationZ          = 45f;
        // disable() on ButtonGameplay drops alpha to 0, so alpha is set back to 1 on the next line
        // to keep the icon visible.
        high.disable();
        high.alpha              = 1f;
        high.scale              = 0.7f;
        high.setColorInt(95, 95, 205, 255);

        // Same position as the high button; only the rotation, -135 against 45, tells the two
        // apart.
        low     = addElement<ButtonGameplay>(new ButtonGameplay(EVENT.INPUT_LOW, EVENT.NONE, _tween, -75f, 0f, -6f, SPRITE.ui_attack_gray));
        low.rotationZ           = -135f;
        low.disable();
        low.alpha               = 1f;
        low.scale               = 0.7f;
        low.setColorInt(205, 95, 95, 255);

        // The side button sits 25 units right of the other two and has its own yellowish tint.
        right   = addElement<ButtonGameplay>(new ButtonGameplay(EVENT.INPUT_RIGHT, EVENT.NONE, _tween, -50f, 0f, -6f, SPRITE.ui_attack_gray));
        right.rotationZ         = 135f;
        right.disable();
        right.alpha             = 1f;
        right.scale             = 0.7f;
        right.setColorInt(190, 175, 100, 255);

        // Colors button based on mode
        if (WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS) == true)
        {
            // Inverted mode swaps the blue and red tints between the two buttons, to match the
            // swapped label positions below.
            low.setColorInt(95, 95, 205, 255);
            high.setColorInt(205, 95, 95, 255);

            // Here the high label takes _BUTTON_POS_BOT and the low label _BUTTON_POS_TOP, the
            // reverse of the normal branch.
            addElement<TextLocalized>(new TextLocalized("help_button_high", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 450, 0, _BUTTON_POS_BOT, -1f));
            addElement<TextLocalized>(new TextLocalized("help_button_low", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 450, 0, _BUTTON_POS_TOP, -1f));
        }
        else
        {
            addElement<TextLocalized>(new TextLocalized("help_button_high", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 450, 0, _BUTTON_POS_TOP, -1f));
            addElement<TextLocalized>(new TextLocalized("help_button_low", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 450, 0, _BUTTON_POS_BOT, -1f));
        }

        addElement<TextLocalized>(new TextLocalized("help_button_side", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 450, 125, 0f, -1f));
    }
}
