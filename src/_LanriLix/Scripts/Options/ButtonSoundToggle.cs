/*
 * Button that flips the sound-effects mute on click while enabled.
 */
using UnityEngine;

public class ButtonSoundToggle : ButtonBase
{
    public ButtonSoundToggle(WMTweener pTween, float pX, float pY, float pZ, SPRITE pSprite) : base(pTween, pSprite, "ButtonSoundToggle", pX, pY, pZ)
    {
    }

    /// <summary>
    ///  INHERITED METHODS
    /// </summary>

    public override void dispose()
    {
        base.dispose();
    }

    protected override void _doClick()
    {
        if (!_flagEnabled)
            return;

        // The click event goes out before the mute flips, so listeners read the old mute state;
        // the button is then redrawn in its up state.
        _dispatch(EVENT.BUTTON_CLICK);

        WMCloud.instance.sound.setMuteSfx(!WMCloud.instance.sound.mutedSfx);
        _refreshMuteState();

        _renderUp();
    }

    /// <summary>
    ///  PRIVATE METHODS
    /// </summary>

    private void _refreshMuteState()
    {
    }
}
