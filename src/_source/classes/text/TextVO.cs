/*
 * Localized text element whose font is chosen by the localization service from the id and the
 * requested font before TextLocalized is built; the layout arguments pass straight through.
 */
using UnityEngine;

public class TextVO : TextLocalized
{
    public TextVO(string localizationId, FONT font = FONT.NONE, TextAnchor anchor = TextAnchor.MiddleCenter, int sortingOrder = 0, float lineSpacing = 0f, int wordWrap = 0, float x = 0f, float y = 0f, float z = 0f, float rotX = 0f, float rotY = 0f, float rotZ = 0f, float scale = 1f, float scaleX = 0f, float scaleY = 0f, float scaleZ = 0f, string layer = "", WMTweener tween = null)
        : base(localizationId, WMCloud.instance.localization.getFontOrLocalizedFont(localizationId, font), anchor, sortingOrder, lineSpacing, wordWrap, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ, layer)
    {
    }

    public override void dispose()
    {
        base.dispose();
    }

    /// <summary>
    /// Replaces the text at once via setText; no transition effect is applied in this method.
    /// </summary>
    public void transitionLine(string pString)
    {
        this.setText(pString);
    }
}
