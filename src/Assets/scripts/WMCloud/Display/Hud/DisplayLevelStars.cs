/*
 * Shows a level's star rating as one, two or three grey stars; a perfect three-star result also
 * fades in a gold frame and a gold star set. _buildDisplay creates four parent setups, each with
 * its own list of star elements, plus two frame backings. displayStars hides every setup, shows
 * the one that matches the count, and passes its list to _starAnimationTween. That method pops
 * each star in turn with a staggered delay and an optional ding. dispose flags each star for
 * deletion and drops the lists.
 */
using UnityEngine;
using System.Collections.Generic;


public class DisplayLevelStars : DisplayBase
{
    /// <summary>
    /// Parent containers, one per rating; displayStars shows or hides a whole rating at once by
    /// setting the container's alpha.
    /// </summary>
    private Element _oneStarSetUp;
    private Element _twoStarSetUp;
    private Element _threeStarSetUp;
    private Element _perfectStarSetUp;

    private Element _normalBacking;
    private Element _perfectBacking;
    
    /// <summary>
    /// Star children of each setup, stored left to right; _starAnimationTween picks each star's
    /// target scale by its index in this order.
    /// </summary>
    private List<Element> _oneStars;
    private List<Element> _twoStars;
    private List<Element> _threeStars;
    private List<Element> _perfectStars;

    /// <summary>
    /// Seconds between successive stars starting their pop-in, so in a set of three the last star
    /// starts 0.3 s after the first.
    /// </summary>
    private static float _TIMER_DELAY = 0.15f;


    public DisplayLevelStars(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayLevelStars", pX, pY, pZ)
    {
    }

    // dispose

    public override void dispose ()
    {
        // The null checks let dispose run when the lists were never built or were already
        // released; stars are flagged with doDelete rather than removed here.
        base.dispose ();
        if (_oneStars != null)
        {
            foreach (Element tElement in _oneStars)
            {
                tElement.doDelete = true;
            }
            _oneStars.Clear();
            _oneStars = null;
        }
        if (_twoStars != null)
        {
            foreach (Element tElement in _twoStars)
            {
                tElement.doDelete = true;
            }
            _twoStars.Clear();
            _twoStars = null;
        }
        if (_threeStars != null)
        {
            foreach (Element tElement in _threeStars)
            {
                tElement.doDelete = true;
            }
            _threeStars.Clear();
            _threeStars = null;
        }
        if (_perfectStars != null)
        {
            foreach (Element tElement in _perfectStars)
            {
                tElement.doDelete = true;
            }
            _perfectStars.Clear();
            _perfectStars = null;
        }

        _oneStarSetUp = null;
        _twoStarSetUp = null;
        _threeStarSetUp = null;
        _perfectStarSetUp = null;
    }

    protected override void _buildDisplay ()
    {
        _root.layer = 8;

        // one star

        _oneStars = new List<Element>();
        // Each setup is an empty-sprite container at the display origin, and the star positions
        // below are relative to it.
        _oneStarSetUp = addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0, 0, 0, 0, 1f, 0f, 0, 0, "Default", 0f));
        // The single star sits centered at x 0, y 95, at scale 1.
        _oneStars.Add(_oneStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_grey_star, 
                "Element", 0f, 95f, -13, 0, 0, 0, 1f, 0f, 0, 0, "Default"
            )));

        _twoStars = new List<Element>();
        _twoStarSetUp = addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0, 0, 0, 0, 1f, 0f, 0, 0, "Default", 0f));
        // Two stars mirrored at x −45 and 45, with opposite angle values and scale 0.85, the same
        // scale _starAnimationTween animates them to.
        _twoStars.Add(_twoStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_grey_star, 
                "Element", -45f, 100f, -13, 0, 0, -10f, 0.85f, 0, 0, 0, "Default"
            )));
        _twoStars.Add(_twoStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_grey_star, 
                "Element", 45f, 100f, -13, 0, 0, 10f, 0.85f, 0, 0, 0, "Default"
            )));

        _threeStars = new List<Element>();
        _threeStarSetUp = addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0, 0, 0, 0, 1f, 0f, 0, 0, "Default", 0f));
        // In the three-star layout the side stars sit at x −85 and 85, higher (y 115) and smaller
        // (0.8) than the center star at y 95; these match the per-index scales in
        // _starAnimationTween.
        _threeStars.Add(_threeStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_grey_star, 
                "Element", -85f, 115f, -13, 0, 0, -15f, 0.8f, 0, 0, 0, "Default"
            )));
        _threeStars.Add(_threeStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_grey_star, 
                "Element", 0f, 95f, -13, 0, 0, 0, 1f, 0f, 0, 0, "Default"
            )));
        _threeStars.Add(_threeStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_grey_star, 
                "Element", 85f, 115f, -13, 0, 0, 15f, 0.8f, 0, 0, 0, "Default"
            )));

        _perfectStars = new List<Element>();
        _perfectStarSetUp = addElement<Element>(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0, 0, 0, 0, 1f, 0f, 0, 0, "Default", 0f));
        // The gold stars copy the three-star layout but use depth −14 instead of the grey stars'
        // −13, so the two sets sit on separate layers when both are shown.
        _perfectStars.Add(_perfectStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_gold_star, 
                "Element", -85f, 115f, -14, 0, 0, -15f, 0.8f, 0, 0, 0, "Default"
            )));
        _perfectStars.Add(_perfectStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_gold_star, 
                "Element", 0f, 95f, -14, 0, 0, 0, 1f, 0f, 0, 0, "Default"
            )));
        _perfectStars.Add(_perfectStarSetUp.addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_gold_star, 
                "Element", 85f, 115f, -14, 0, 0, 15f, 0.8f, 0, 0, 0, "Default"
            )));


        // perfect backing 

                _perfectBacking = addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_frame_perfect, 
                "Element", 0, 105f, -13, 0, 0, 0, 1f, 0, 0, 0, "Default", 0f
            ));

        // default backing 

                _normalBacking = addElement<Element>(new Element (
                ASSET.NONE, SPRITE.level_select_frame_default, 
                "Element", 0, 105f, -12, 0, 0, 0, 1f, 0, 0, 0, "Default"
            ));
    }


    // api

    public void displayStars(int pStars, bool pFlagPerfect, bool pPlaySound = false)
    {
        UnityEngine.Debug.Log("DISPLAY LEVEL STARS (displayStars)");
        // Stops any running tween on the perfect frame and fades it out over 0.1 s, so a repeated
        // call does not leave an earlier perfect fade-in running.
        _tween.stopObject(_perfectBacking);
        _tween.tween(_perfectBacking, 0.1f, new Dictionary<string, float>{ {"alpha", 0}}, true, EASE.EASE_IN);

        // All four setups are hidden first so only the rating chosen below shows; a count outside
        // 1 to 3 leaves every star hidden.
        _oneStarSetUp.alpha = 0;
        _twoStarSetUp.alpha = 0;
        _threeStarSetUp.alpha = 0;
        _perfectStarSetUp.alpha = 0;

        switch (pStars)
        {
        // 1
        case 1:
            _oneStarSetUp.alpha = 1;
            _starAnimationTween(_oneStars, true, pPlaySound);
            break;
        // 2
        case 2:
            _twoStarSetUp.alpha = 1;
            _starAnimationTween(_twoStars, true, pPlaySound);
            break;
        // 3
        case 3:
            _threeStarSetUp.alpha = 1;
            _starAnimationTween(_threeStars, true, pPlaySound);
            // Perfect applies only to three stars. The gold frame fades in over 0.3 s after a 0.05
            // s delay, and a separate 0.3 s timer then brings in the gold stars.
            if (pFlagPerfect)
            {
                _tween.tween(_perfectBacking, 0.3f, new Dictionary<string, float>{ {"alpha", 1}}, true, EASE.EASE_IN, 0.05f);
                _tween.timer(0.3f, 0).onComplete(_tweenPerfectStarsIn);
            }
            break;
        }
        _normalBacking.alpha = 1;
        _perfectBacking.alpha = 0;
    }


    private void _tweenPerfectStarsIn ()
    {
        _perfectStarSetUp.alpha = 1;
        // Gold stars start from alpha 0 instead of scale 0, so they fade in rather than pop; they
        // play no sound because pPlaySound defaults to false.
        _starAnimationTween(_perfectStars, false);
    }

    /// <summary>
    /// For each star, picks a target scale from the list size and the index. It then sets the
    /// star's starting scale (pRotation true) or alpha (false) to 0, and tweens scale, rotationZ to
    /// 0 and alpha to 1 over 0.25 s with a bump-out ease. Example for three stars: star 0 goes to
    /// 0.8 with no delay, star 1 goes to 1 at 0.15 s, star 2 goes to 0.8 at 0.3 s.
    /// </summary>
    private void _starAnimationTween (List<Element> pList, bool pRotation = true, bool pPlaySound = false)
    {
        float tScale = 1;
        float tAngle = 0;
        float tDelay = 0;
        for (int i = 0; i < pList.Count; i++)
        {
            switch (pList.Count)
            {
            // 1
            case 1:
                tScale = 1;
                tAngle = 0;
                break;
            // 2
            case 2:
                tScale = 0.85f;
                break;
            // 3
            case 3:
                switch (i)
                {
                // sides
                case 0:
                case 2:
                    tScale = 0.8f;
                    break;
                // middle
                case 1:
                    tScale = 1;
                    break;
                }
                break;
            }
            if (pRotation)
            {
                pList[i].scale = 0;
            }
            else
            {
                pList[i].alpha = 0;
            }
            _tween.tween(pList[i], 0.25f, new Dictionary<string, float>{ {"scale", tScale}, {"rotationZ", tAngle}, {"alpha", 1},
                }, true, EASE.EASE_BUMP_OUT, tDelay);

            // With sound on, the first star dings at once with playClip arguments 0.35 and 1.
            // Later stars ding when their pop starts, and half the delay is added to both
            // arguments: 0.425 and 1.075 for the second star, 0.5 and 1.15 for the third.
            if(pPlaySound)
            {
                if (tDelay > 0)
                {
                    // Copies the delay into a per-iteration local before the closure captures it,
                    // because tDelay lives outside the loop and keeps growing.
                    float tSoundDelay = tDelay;
                    _tween.timer(tSoundDelay, 0).onComplete(()=>{
                        WMCloud.instance.sound.playClip(SOUND.metal_ding4, 0.35f+(tSoundDelay/2), false, false, false, 1f+(tSoundDelay/2));
                        return;
                    });
                }
                else
                {
                    WMCloud.instance.sound.playClip(SOUND.metal_ding4, 0.35f, false, false, false, 1f);
                }
            }
            tDelay += _TIMER_DELAY;
        }
    }

    private float _randomAngle()
    {
        return WMCloud.instance.random.getRandomFloat(-45f, 45f);
    }

    protected override CLOUD _updateValue ()
    {
        return CLOUD.INT_HEALTH;
    }
}
