/*
 * Shows a tilted achievement banner that drops in, stays for three seconds and slides away. The
 * image and text come from the cloud's last-achievement value, both at build time and through
 * _refresh() whenever an UPDATE_DISPLAY event names that key. openPopup() starts the drop tweens
 * and the countdown. update() runs the countdown every frame and then calls closePopup(), and the
 * _closed flag keeps that from tweening more than once per opening.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisplayAchievementPopup : DisplayBase
{
    /// <summary>
    /// PRIVATES
    /// </summary>

    private Element                                     _tray;

    /// <summary>
    /// Parent of the chains, image and text, so tweening its y and rotation moves the whole banner.
    /// </summary>
    private Element                                     _messageBox;
    private TextLocalized                               _textBox;
    private Element                                     _achievementImage;

    private float                                       _openTimer;
    private float                                       _OPEN_TIMER = 3f;
    private bool                                        _closed;

    private static float                                _FADE_TIME                                      = .15f;
    private static float                                _TWEEN_TIME                                     = .25f;
    private static float                                _CHAIN_HEIGHT                                   = 600f - 180f;
    private static float                                _CHAIN_SPACING                                  = 300f - 100f;

    public DisplayAchievementPopup(WMTweener pTween, float pX, float pY) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayAchievementPopup", pX, pY)
    {
    }

    /// <summary>
    ///  INHERITED METHODS
    /// </summary>

    protected override void _buildDisplay()
    {
        _root.layer = (int)LAYER.UI_TOP;

        // Starts closed, so update() has no visible effect before the first openPopup(): the
        // countdown field is 0 and closePopup() returns at once.
        _closed                 = true;

		_tray					= addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "Element", -ConstantsApp.STAGE_CENTER_X + 175f, -200f, 0f, 0f, 0f, 0f, .5f, 0f, 0f, 0f));

		// background box
        _messageBox            = _tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.level_select_current_weapon_frame, "Element", 0f, -ConstantsApp.STAGE_CENTER_Y - 200f, -5f, 0f, 0f, 0f, ConstantsApp.STAGE_WIDTH / 1024f, 0f, 0f, 0f));
        _messageBox.addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", -_CHAIN_SPACING, -_CHAIN_HEIGHT, 1f, 0f, 0f, 90f, 1f, 0f, 0f, 0f));
        _messageBox.addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", _CHAIN_SPACING, -_CHAIN_HEIGHT, 1f, 0f, 0f, 90f, 1f, 0f, 0f, 0f));
        // The achievement id is read from the cloud int and cast to ACHIEVEMENT; the text key is
        // "achievement_" plus the same number, e.g. "achievement_3".
        _achievementImage       = _messageBox.addElement<Element>(new Element(ASSET.NONE, AchievementManager.instance.getCompleteAsset((ACHIEVEMENT)WMCloud.instance.getInt(CLOUD.INT_LAST_ACHIEVEMENT)), "Element", 0f, -40f, -1f));
        _textBox                = _messageBox.addElement<TextLocalized>(new TextLocalized("achievement_" + WMCloud.instance.getInt(CLOUD.INT_LAST_ACHIEVEMENT), FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 450, 0f, 60f, -1f));

		_tray.setSortingLayer("UITop", true);
    }

    public override void dispose()
    {
		_tray 					= null;
        _messageBox             = null;
        _textBox                = null;
        _achievementImage       = null;

        base.dispose();
    }

    public override void update(float dt)
    {
        base.update(dt);

        _openTimer  -= dt;
        // The countdown keeps running while the banner is closed, but closePopup() returns early
        // then, so nothing happens until openPopup() resets the timer.
        if(_openTimer <= 0f)
        {
            closePopup();
        }
    }

    protected override void _refresh()
    {
        // The image is null after dispose(), and this check skips refresh events that arrive then.
        if (_achievementImage == null)
            return;

        _achievementImage.setSprite(AchievementManager.instance.getCompleteAsset(
            (ACHIEVEMENT)WMCloud.instance.getInt(CLOUD.INT_LAST_ACHIEVEMENT)));
        _textBox.setText("achievement_" + WMCloud.instance.getInt(CLOUD.INT_LAST_ACHIEVEMENT));
    }

    /// <summary>
    ///  PUBLIC METHODS
    /// </summary>

    public void openPopup()
    {
        _closed                 = false;
        _openTimer              = _OPEN_TIMER;
        // Random tilt between 5 and 15 degrees, made negative when the random int comes back 0.
        float rotationVal       = WMCloud.instance.random.getRandomFloat(5f, 15f);

        if (WMCloud.instance.random.getRandomInt(0, 1) == 0)
            rotationVal         *= -1f;

        _messageBox.rotation    = rotationVal;

        // Three tweens: drop to y 0, bounce to y -100 while swinging to half the tilt in the other
        // direction, then settle at y 0 with no rotation.
        _tween.tween(_messageBox, .2f, new Dictionary<string, float>() { { "y", 0f } }, true, EASE.EASE_IN);
        _tween.tween(_messageBox, .2f, new Dictionary<string, float>() { { "y", -100f }, { "rotation", -rotationVal * .5f } }, false, EASE.EASE_OUT);
        _tween.tween(_messageBox, .2f, new Dictionary<string, float>() { { "y", 0f }, { "rotation", 0f } }, false, EASE.EASE_IN).onComplete(() => 
        {
            // Reopens and restarts the three-second countdown when the last tween completes, so
            // the banner's stay is timed from that moment.
            _closed         = false;
            _openTimer      = _OPEN_TIMER;
        });
    }

    public void closePopup()
    {
        // update() calls this every frame once the timer runs out; the guard keeps the exit tweens
        // from restarting on each frame.
        if (_closed == true)
            return;

        _closed                 = true;
        _tween.tween(_messageBox.pos, .1f, new Dictionary<string, float>() { { "y", _messageBox.pos.y + 50f } }, true, EASE.EASE_IN);
        // After a small 50-unit nudge, sends the box back to the starting y it was given in
        // _buildDisplay().
        _tween.tween(_messageBox.pos, _TWEEN_TIME, new Dictionary<string, float>() { { "y", -ConstantsApp.STAGE_CENTER_Y - 200f } }, true, EASE.EASE_IN);
    }

    protected override CLOUD _updateValue()
    {
        // Makes DisplayBase refresh this popup on UPDATE_DISPLAY events that carry
        // INT_LAST_ACHIEVEMENT.
        return CLOUD.INT_LAST_ACHIEVEMENT;
    }
}
