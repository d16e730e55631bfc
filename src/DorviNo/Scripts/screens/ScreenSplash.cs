/*
 * Builds the splash screen. It shows a full-screen backdrop, a logo frame with two text sprites
 * and a glow attached to it, a fire effect and a fading prompt. In debug builds it also shows a
 * version label. While building, it starts social-platform authentication, which on success logs
 * the achievement descriptions and then loads the player's achievements. A mouse release while the
 * screen is open and on top closes it once by resetting the cloud world and level values and
 * dispatching the story intro flow event, and an escape release quits the application.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class ScreenSplash : ScreenBase
{
    private TextLocalized _blinkText;
    //backgrounds
    private Element _logoBack;
    private Element _logoTitle;
    private Element _logoProperty;
    /// <summary>
    /// Set by the first close request, so that repeated taps do not reset the cloud values or
    /// dispatch the flow event again.
    /// </summary>
    private bool _closing;

    public ScreenSplash(SCREEN pId, Transform pParent) : base(pId, pParent)
    {
        _closing = false;
    }

    protected override void _buildScreen()
    {
        ConstantsEvent.fadeScreenIn();

        // place elements ////
        _elementManager.addElement(new Element(ASSET.MAA_splash_2048, SPRITE.NONE, "Element", 0f, 0f, -1f, 0f, 0f, 0f, 1f, 0.6675f, 0.375f, 0f));

        _logoBack = _elementManager.addElement(new Element(ASSET.NONE, SPRITE.logo_maa_frame, "Element", 0f, 250f, -2f, 0f, 0f, 0f, .75f, 0f, 0f, 0f, "Foreground_0"));

        _logoTitle = _logoBack.addElement(new Element(ASSET.NONE, SPRITE.logo_fib_text, "Element", 0f, -15f, -3f, 0f, 0f, 0f, 1f, 0f, 0f, 0f));
        // Both logo text sprites are moved to the Particles sorting layer.
        _logoTitle.sprite.sortingLayerName = "Particles";
        _logoProperty = _logoBack.addElement(new Element(ASSET.NONE, SPRITE.logo_maa_text, "Element", 0f, 105f, -3f, 0f, 0f, 0f, 1f, 0f, 0f, 0f));
        _logoProperty.sprite.sortingLayerName = "Particles";
        _logoBack.addElement(new Element(ASSET.Main_menu_logo_glow, SPRITE.NONE, "Element", -42f, -63f, -3f, 0f, 0f, 0f, 1f, 0f, 0f, 0f));

        _elementManager.addElement(new Element(ASSET.Main_menu_fire, SPRITE.NONE, "Element", 0f, 500f, -550f, 0f, 90f, 0f, 1f, 0f, 0f, 1.2f));

        if (ConstantsApp.OPTION_DEBUG)
        {
            // Offsets the label 20 units from the negated X centre and from the Y centre, so a
            // centre of 512,384 gives a position of -492,364.
            float x = -ConstantsApp.STAGE_CENTER_X + 20;
            float y = +ConstantsApp.STAGE_CENTER_Y - 20;

            _elementManager.addElement(new TextElement(ConstantsApp.VERSION, TextAnchor.LowerLeft, 0, 0f, 0, FONT.Avenir_White, string.Empty, x, y, -2f)); 
        }
        _blinkText = _elementManager.addElement(new TextLocalized("tap_anywhere", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, -330f, -2f));

        // Runs a recursive fade on the prompt through the screen's shared tween.
        WMTweenUtils.recursiveFadeOut(_blinkText, _tween, 1f);

        Debug.Log("AUTHENTICATING");
        // The callback-based Social API reports the login result to ProcessAuthentication.
        Social.localUser.Authenticate(ProcessAuthentication);

        _initializeCursorIndex();
    }
    /// <summary>
    /// Achievement loading is chained: descriptions are requested only after a successful login,
    /// and achievements only after at least one description arrives. An empty description array is
    /// logged as a failure.
    /// </summary>
    private void ProcessAuthentication(bool success) {
        if (success) {
            Debug.Log("Authenticated, checking achievements");
            
            // Request loaded achievemnt description
            Social.LoadAchievementDescriptions(descriptions => {
                if (descriptions.Length > 0) {
                    Debug.Log("Got " + descriptions.Length + " achievement descriptions");
                    string text = "Achievement Descriptions:\n";
                    foreach (IAchievementDescription achievement in descriptions)
                        text += "\t" + achievement.id + " " + achievement.title + " " +achievement.unachievedDescription +"\n";
                    Debug.Log(text);

                    Social.LoadAchievements(AchievementHandler.ProcessLoadedAchievements);
                }
                else
                    Debug.Log("Failed to load achievement descriptions");
            });
        }
        else
            Debug.Log("Failed to authenticate");
    }

    public override void update(float dt)
    {
        base.update(dt);
    }

    public override void dispose()
    {
        base.dispose();
        _blinkText = null;
        _logoBack = null;
        _logoTitle = null;
        _logoProperty = null;
    }

    protected override void _openScreen()
    {
        _onOpenComplete();
    }

    protected override void _closeScreen()
    {
        _onCloseComplete();
    }

    /// <summary>
    /// Only the first call gets past the _closing guard, and later taps return at once.
    /// </summary>
    private void _doClose()
    {
        if (_closing)
        {
            return;
        }
        _closing = true;

        _onCloseFadeComplete();
    }

    private void _onCloseFadeComplete()
    {
        WMCloud.instance.setInt(CLOUD.INT_WORLD, 0);
        WMCloud.instance.setInt(CLOUD.INT_LEVEL, 1);
        ConstantsApp.dispatchFlowEvent(FLOW.STORY_INTRO_OPEN);
    }

    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Input is ignored unless this screen is on top and fully open, so taps during the open
        // transition or under another screen do nothing.
        if (!_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
        switch (pPhase)
        {
            case INPUT_PHASE.UP:
            switch (pInput)
            {
                case INPUT_TYPE.ESC:
                    // Escape returns before the base handler runs, so the base class never
                    // receives it.
                    Application.Quit();
                    return;
                case INPUT_TYPE.MOUSE:
                    // Only the release phase acts, and every other phase goes straight to the base
                    // handler.
                    _doClose();
                    break;
            }
            break;
        }
        base._onEventInput(pInput, pPhase, pPointer);
    }
}
