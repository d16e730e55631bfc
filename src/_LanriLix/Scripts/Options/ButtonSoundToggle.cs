using UnityEngine;

public class ButtonSoundToggle : ButtonBase
{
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
