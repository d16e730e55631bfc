/*
 * Flag-shaped button that stays fully opaque whether enabled or disabled. It has a fixed 169 by
 * 281 hit area, whose offset is set to 140 on y each time the button is enabled.
 */
using UnityEngine;

public class ButtonFlag : ButtonBase
{
    public ButtonFlag(WMTweener pTween, float pX, float pY, float pZ, SPRITE pSprite) : base(pTween, pSprite, "ButtonFlag", pX, pY, pZ)
    {
    }

    /// <summary>
    ///  INHERITED METHODS
    /// </summary>

    public override void enable()
    {
        base.enable();
        alpha = 1f;
		_buttonHitboxOffset.y = 140f;
    }

    public override void disable()
    {
        base.disable();
        alpha = 1f;
    }

    protected override float _CUSTOM_HIT_WIDTH()     { return 169f; }

    protected override float _CUSTOM_HIT_HEIGHT()    { return 281f; }
}
