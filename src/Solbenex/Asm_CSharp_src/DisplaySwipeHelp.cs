/*
 * Builds a swipe-controls help panel with three tinted swipe arrows, a tap-and-hold hand, and
 * localized labels for the high, low and side buttons. The panel does not change once built. Its
 * only branch depends on the cloud inverted-controls flag, which swaps the colors of the two
 * vertical arrows and the vertical positions of the high and low labels.
 */
using UnityEngine;

public class DisplaySwipeHelp : DisplayBase
{
    /// <summary>
    /// Vertical offsets for the high and low labels; the negative value goes to "high" when
    /// controls are not inverted.
    /// </summary>
    private static float _BUTTON_POS_TOP = -105f;
    private static float _BUTTON_POS_BOT = 110f;

    public DisplaySwipeHelp(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplaySwipeHelp", pX, pY, pZ)
    {
    }

    public override void dispose()
    {
        base.dispose();
    }

    protected override void _buildDisplay()
    {
        this._root.layer = 8;
        // The first two arrows sit at y -70 and y 70, rotated 180 and 0 degrees; the third is
        // rotated -90 degrees near the center.
        Element element1 = this.addElement<Element>(new Element(ASSET.NONE, SPRITE.qte_swipe_1, "Element", -130f, -70f, -1f, 0.0f, 0.0f, 180f, 1f, 0.35f, 0.115f, 0.0f, "Default", 1f));
        Element element2 = this.addElement<Element>(new Element(ASSET.NONE, SPRITE.qte_swipe_1, "Element", -130f, 70f, -1f, 0.0f, 0.0f, 0.0f, 1f, 0.35f, 0.115f, 0.0f, "Default", 1f));
        Element element3 = this.addElement<Element>(new Element(ASSET.NONE, SPRITE.qte_swipe_1, "Element", -25f, 0.0f, -1f, 0.0f, 0.0f, -90f, 1f, 0.35f, 0.115f, 0.0f, "Default", 1f));
        this.addElement<Element>(new Element(ASSET.NONE, SPRITE.tutorial_hand_tap_hold, "Element", -115f, 0.0f, -2f, 0.0f, 0.0f, 0.0f, 0.7f, 0.0f, 0.0f, 0.0f, "Default", 1f));
        element1.setColorInt(95, 95, 205, 255);
        element2.setColorInt(205, 95, 95, 255);
        element3.setColorInt(190, 175, 100, 255);
        // When inverted, the blue arrow moves to y 70, and the high label moves to 110 while the
        // low label moves to -105.
        if (WMCloud.instance.getBool(CLOUD.BOOL_INVERTED_CONTROLS))
        {
            element2.setColorInt(95, 95, 205, 255);
            element1.setColorInt(205, 95, 95, 255);
            this.addElement<TextLocalized>(new TextLocalized("help_button_high", FONT.NONE, TextAnchor.MiddleCenter, 0, 0.0f, 450, 0.0f, DisplaySwipeHelp._BUTTON_POS_BOT, -1f, 0.0f, 0.0f, 0.0f, 1f, 0.0f, 0.0f, 0.0f, string.Empty));
            this.addElement<TextLocalized>(new TextLocalized("help_button_low", FONT.NONE, TextAnchor.MiddleCenter, 0, 0.0f, 450, 0.0f, DisplaySwipeHelp._BUTTON_POS_TOP, -1f, 0.0f, 0.0f, 0.0f, 1f, 0.0f, 0.0f, 0.0f, string.Empty));
        }
        else
        {
            this.addElement<TextLocalized>(new TextLocalized("help_button_high", FONT.NONE, TextAnchor.MiddleCenter, 0, 0.0f, 450, 0.0f, DisplaySwipeHelp._BUTTON_POS_TOP, -1f, 0.0f, 0.0f, 0.0f, 1f, 0.0f, 0.0f, 0.0f, string.Empty));
            this.addElement<TextLocalized>(new TextLocalized("help_button_low", FONT.NONE, TextAnchor.MiddleCenter, 0, 0.0f, 450, 0.0f, DisplaySwipeHelp._BUTTON_POS_BOT, -1f, 0.0f, 0.0f, 0.0f, 1f, 0.0f, 0.0f, 0.0f, string.Empty));
        }
        this.addElement<TextLocalized>(new TextLocalized("help_button_side", FONT.NONE, TextAnchor.MiddleCenter, 0, 0.0f, 450, 125f, 0.0f, -1f, 0.0f, 0.0f, 0.0f, 1f, 0.0f, 0.0f, 0.0f, string.Empty));
    }
}
