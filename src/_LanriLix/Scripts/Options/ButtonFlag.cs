using UnityEngine;

public class ButtonFlag : ButtonBase
{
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
