/*
 * Builds a static panel that explains four weapon stats. It has a tray with a colored label strip
 * on its left, four short localized stat names on the strip and four localized explanations on the
 * tray. Each name lines up with its explanation because both use the same y offsets: −72, −23, 26
 * and 75.
 */
using UnityEngine;


public class DisplayStatsExplanation : DisplayBase {

    // Variables

    private Element _tray;
    private Element _labels;



    public DisplayStatsExplanation(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayStatsExplanation", pX, pY, pZ)
    {
    }

    // dispose

    public override void dispose()
    {
        _tray = null;
        _labels = null;
        base.dispose();
    }


    // display

    protected override void _buildDisplay()
    {
        _root.layer = 8;
        _tray = addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_level_start_frame, "Element", 0, 0, 0, 0, 0, 0, 1f, 0f, 0, 0, "Default"));
        // tLayer drops by one per group: the strip at −1, its names at −2, the explanations at −3,
        // so each group gets its own depth.
        int tLayer = -1;
        _labels = addElement<Element>(new Element(ASSET.NONE, SPRITE.new_stat_ui_color, "Element", -165, 0, tLayer, 0, 0, 0, 1f, 0f, 0, 0, "Default"));
        tLayer--;
        // The names are centered at x −4 or −5 within the strip, which itself sits 165 units left
        // of the tray center.
        _labels.addElement<TextLocalized>(new TextLocalized("power_short", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0, 0, -4, -72, tLayer, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        _labels.addElement<TextLocalized>(new TextLocalized("finesse_short", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0, 0, -4, -23, tLayer, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        _labels.addElement<TextLocalized>(new TextLocalized("reach_short", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0, 0, -4, 26, tLayer, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        _labels.addElement<TextLocalized>(new TextLocalized("allure_short", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0, 0, -5, 75, tLayer, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        tLayer--;

        // The explanations are left-anchored at x −130 so their text runs rightward across the
        // tray.
        _tray.addElement<TextLocalized>(new TextLocalized("power_explain", FONT.NONE, TextAnchor.MiddleLeft, 0, 0, 0, -130, -72, tLayer, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        _tray.addElement<TextLocalized>(new TextLocalized("finesse_explain", FONT.NONE, TextAnchor.MiddleLeft, 0, 0, 0, -130, -23, tLayer, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        _tray.addElement<TextLocalized>(new TextLocalized("reach_explain", FONT.NONE, TextAnchor.MiddleLeft, 0, 0, 0, -130, 26, tLayer, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        _tray.addElement<TextLocalized>(new TextLocalized("allure_explain", FONT.NONE, TextAnchor.MiddleLeft, 0, 0, 0, -130, 75, tLayer, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        
    }
}
