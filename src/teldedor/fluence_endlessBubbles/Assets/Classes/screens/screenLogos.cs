/// <summary>
/// Plays a timed intro of two logo animations, then hands control to the next flow screen.
/// _buildScreen starts the first sequence, which schedules every step as a delayed timer callback
/// on the shared _tween. The last of those callbacks removes that logo and starts the second
/// sequence. The second sequence ends by calling _doClose, which fades the screen out once and then
/// dispatches the splash or main menu flow event, depending on the saved first-time flag. Opening
/// and closing complete at once, and the only input handled here is Esc, which quits the
/// application.
/// </summary>
public class ScreenLogos : ScreenBase
{
    private bool _logosComplete;

    private bool _closing;

    public ScreenLogos(SCREEN pId, UnityEngine.Transform pParent) : 
        base(pId, pParent)
    {
        // _closing starts false so that the first _doClose call is the one that starts the fade.
        this._closing = false;
        return;
    }

    protected override void _buildScreen()
    {
        this._playAGLogo();
        return;
    }

    private void _playAGLogo()
    {
        Element back;
        Element logo;
        float delay;
        float[] growDelays;
        float[] growScales;
        float[] blinkDelays;
        float[] shakeX;
        float[] shakeY;

        // Only the transition element and the logo are created here; every later change to them
        // happens inside timer callbacks.
        back = this._elementManager.addElement<TransitionBase>(new TransitionBase(0f, 0f, 10f, false));
        logo = this._elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.RenleMexLOGO, "Element", 0f, 0f, 0f, 0f, 0f, 0f, 0.09f, 0f, 0f, 0f, "Default", 1f));
        logo.visible = false;

        // Every timer below counts from now, not from the previous timer, so delay is kept as a
        // running total; the logo appears at 0.6 s.
        delay = 0.6f;
        this._tween.timer(delay, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
        {
            logo.visible = true;
            return;
        }));

        // The logo grows in steps, overshoots a little and settles back.
        growDelays = new float[] { 0.5f, 0.7f, 0.4f, 0.2f, 0.1f, 0.1f, 0.2f, 0.1f, 0.2f, 0.3f, 0.2f };
        growScales = new float[] { 0.22f, 0.36f, 0.44f, 0.5f, 0.51f, 0.52f, 0.54f, 0.56f, 0.58f, 0.52f, 0.54f };
        for (int index = 0; index < growScales.Length; index++)
        {
            // With delay starting at 0.6 and growDelays summing to 3.0, the first step sets scale
            // 0.22 at 1.1 s and the last sets 0.54 at 3.6 s.
            delay += growDelays[index];
            // Copied into a per-iteration local because the lambda captures it; capturing the
            // shared loop variable index would give every callback its final value.
            float scale = growScales[index];
            this._tween.timer(delay, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
            {
                logo.scaleX = logo.scaleY = scale;
                return;
            }));
        }

        // Blink: hidden, shown, hidden, shown.
        blinkDelays = new float[] { 0.2f, 0.1f, 0.1f, 0.1f };
        for (int index = 0; index < blinkDelays.Length; index++)
        {
            delay += blinkDelays[index];
            // Even indices hide the logo and odd ones show it, at 3.8, 3.9, 4.0 and 4.1 s, so it
            // ends up visible.
            bool shown = index % 2 == 1;
            this._tween.timer(delay, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
            {
                logo.visible = shown;
                return;
            }));
        }

        // Shake at full size.
        shakeX = new float[] { 100f, -200f, 125f, -85f };
        shakeY = new float[] { 100f, -100f, 75f, -175f };
        for (int index = 0; index < shakeX.Length; index++)
        {
            delay += 0.1f;
            float offsetX = shakeX[index];
            float offsetY = shakeY[index];
            this._tween.timer(delay, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
            {
                logo.scaleX = logo.scaleY = 1f;
                // Offsets add to the current position rather than replace it, so across the timers
                // at 4.2 to 4.5 s the logo sits at the running totals (100,100), (-100,0), (25,75)
                // and (-60,-100).
                logo.pos.x += offsetX;
                logo.pos.y += offsetY;
                return;
            }));
        }

        delay += 0.1f;
        this._tween.timer(delay, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
        {
            // At 4.6 s this undoes the accumulated shake offsets and returns the logo to its
            // settled scale.
            logo.scaleX = logo.scaleY = 0.56f;
            logo.pos.x = 0f;
            logo.pos.y = 0f;
            return;
        }));

        // At 6.4 s the first logo and its transition are flagged for deletion, and only then does
        // the second sequence start, so the two never overlap.
        delay += 1.8f;
        this._tween.timer(delay, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
        {
            logo.visible = false;
            logo.doDelete = true;
            back.alpha = 0f;
            back.doDelete = true;
            this._addWMLogo();
            return;
        }));
        return;
    }

    private void _addWMLogo()
    {
        Element background;
        Element container;
        Element fist;
        SPRITE[] letterSprites;
        System.Collections.Generic.List<Element> letters;
        float letterX;

        background = this._elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.blank_bg, "Element", 0f, 0f, 0f, 0f, 0f, 0f, ConstantsApp.STAGE_WIDTH / 1024f, 0f, 0f, 0f, "Default", 1f));
        // Tints the background with RGB 255, 127, 0 at full alpha.
        background.setColorInt(255, 127, 0, 255);

        // The container origin is shifted by -STAGE_CENTER_X; the fist and letters are placed in
        // its local coordinates, so one scale change resizes them all.
        container = this._elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "Element", -ConstantsApp.STAGE_CENTER_X, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
        fist = container.addElement<Element>(new Element(ASSET.NONE, SPRITE.wm_logo_FIST, "Element", 230f, 0f, -1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));

        // Letters are laid out left to right, each 5 units after the previous one.
        letterSprites = new SPRITE[]
        {
            SPRITE.wm_logo_W,
            SPRITE.wm_logo_O,
            SPRITE.wm_logo_R,
            SPRITE.wm_logo_K,
            SPRITE.wm_logo_I,
            SPRITE.wm_logo_N,
            SPRITE.wm_logo_M,
            SPRITE.wm_logo_A,
            SPRITE.wm_logo_N
        };
        letters = new System.Collections.Generic.List<Element>();
        letterX = 402f;
        for (int index = 0; index < letterSprites.Length; index++)
        {
            Element letter = container.addElement<Element>(new Element(ASSET.NONE, letterSprites[index], "Element", letterX, 0f, -1f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
            // The next position comes from this letter's own x and width, so letters of different
            // widths still get an even 5-unit gap.
            letterX = letter.x + letter.spriteWidth + 5f;
            letters.Add(letter);
        }
        // Once the loop ends, letterX is the position just past the last letter. Adding a 110-unit
        // margin and dividing makes the whole row fit the stage width. For example, if letterX
        // ended at 1290, the scale would be STAGE_WIDTH / 1400.
        container.scale = ConstantsApp.STAGE_WIDTH / (letterX + 110f);

        this._bounce(fist);
        for (int index = 0; index < letters.Count; index++)
        {
            Element letter = letters[index];
            // The fist bounces at once and letter i starts at 0.1 + 0.05 × i s, so the ninth
            // starts at 0.5 s. Each bounce lasts 0.55 s, so all bounces end by 1.05 s, before the
            // cleanup at 2 s.
            this._tween.timer(0.1f + 0.05f * index, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
            {
                this._bounce(letter);
                return;
            }));
        }

        // The pieces are flagged for deletion before the close begins.
        this._tween.timer(2f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
        {
            background.doDelete = true;
            fist.doDelete = true;
            foreach (Element letter in letters)
            {
                letter.doDelete = true;
            }
            this._doClose();
            return;
        }));
        return;
    }

    /// <summary>
    /// Squashes the element, then chains three tweens: it rises 30 units while stretching, falls
    /// back 30 units while flattening, and settles at scale 0.9.
    /// </summary>
    private void _bounce(Element inSprite)
    {
        System.Collections.Generic.Dictionary<string, float> rise;
        inSprite.scaleX = 1.2f;
        inSprite.scaleY = 0.5f;
        rise = new System.Collections.Generic.Dictionary<string, float>();
        rise.Add("y", inSprite.y - 30f);
        rise.Add("scaleX", 0.8f);
        rise.Add("scaleY", 1.2f);
        this._tween.tween(inSprite, 0.2f, rise, true, EASE.EASE_OUT, 0f, string.Empty).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
        {
            System.Collections.Generic.Dictionary<string, float> fall = new System.Collections.Generic.Dictionary<string, float>();
            // The fall target is read from y as it stands when the rise ends. The element returns
            // to its start only if nothing else moved it in the meantime.
            fall.Add("y", inSprite.y + 30f);
            fall.Add("scaleX", 1.1f);
            fall.Add("scaleY", 0.8f);
            this._tween.tween(inSprite, 0.2f, fall, true, EASE.EASE_IN, 0f, string.Empty).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
            {
                System.Collections.Generic.Dictionary<string, float> settle = new System.Collections.Generic.Dictionary<string, float>();
                settle.Add("scaleX", 0.9f);
                settle.Add("scaleY", 0.9f);
                this._tween.tween(inSprite, 0.15f, settle, true, EASE.LINEAR, 0f, string.Empty);
                return;
            }));
            return;
        }));
        return;
    }

    private void _doClose()
    {
        // Makes repeated calls harmless, so the fade-out is requested only once.
        if (this._closing)
        {
            return;
        }
        this._closing = true;
        ConstantsEvent.fadeScreenOut(new FadeDelegate(this._onCloseFadeComplete));
        return;
    }

    protected override void _addEventListeners()
    {
        base._addEventListeners();
        // The focus listener is added here and removed in _removeEventListeners, so the two
        // overrides must stay paired.
        WMCloud.instance.dispatcher.addEventListener(EVENT.ON_APPLICATION_FOCUS, new WMEventDispatcher.EventDelegate(this._onApplicationFocus));
        return;
    }

    protected override void _closeScreen()
    {
        // Closing has no animation of its own and reports completion immediately with empty
        // arguments.
        this._onCloseComplete(new object[0]);
        return;
    }

    public override void dispose()
    {
        base.dispose();
        return;
    }

    private void _onApplicationFocus(WMEvent inEvent)
    {
        return;
    }

    private void _onCloseFadeComplete()
    {
        // A first-time player goes to the splash flow; everyone else goes straight to the main
        // menu.
        if (SaveData.savedGame.firstTimePlay)
        {
            ConstantsApp.dispatchFlowEvent(FLOW.SPLASH_OPEN);
            return;
        }
        ConstantsApp.dispatchFlowEvent(FLOW.MAIN_MENU_OPEN);
        return;
    }

    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Input is ignored until the screen is on top and fully open.
        if (!this._isOnTop || this._state != SCREEN_STATE.OPEN)
        {
            return;
        }
        switch (pPhase)
        {
            case INPUT_PHASE.DOWN:
            {
                switch (pInput)
                {
                    case INPUT_TYPE.ESC:
                    {
                        // Esc quits on press and returns before the base handler runs, so the base
                        // handler never sees it.
                        UnityEngine.Application.Quit();
                        return;
                    }
                }
                break;
            }
        }
        base._onEventInput(pInput, pPhase, pPointer);
        return;
    }

    protected override void _openScreen()
    {
        // Opening also completes immediately; the visible sequence runs from _buildScreen instead.
        this._onOpenComplete(new object[0]);
        return;
    }

    protected override void _removeEventListeners()
    {
        base._removeEventListeners();
        WMCloud.instance.dispatcher.removeEventListener(EVENT.ON_APPLICATION_FOCUS, new WMEventDispatcher.EventDelegate(this._onApplicationFocus));
        return;
    }

    public override void update(float dt)
    {
        base.update(dt);
        return;
    }
}
