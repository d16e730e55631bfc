/*
 * A localized credit line that can be sliced in two. cutText splits the visible string at a
 * fraction of its length, moves the tail into a new TextElement, and tweens both pieces apart with
 * random rotation. alreadyCut lets callers avoid cutting the same line twice, and dispose flags
 * the detached half for deletion along with this one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CreditText : TextLocalized
{
    private CREDIT_STATE _state;
    /// <summary>
    /// Right-hand piece made by cutText; null until the first cut.
    /// </summary>
    public TextElement _slicedOtherHalf;
    private float _cutRotSpeed;
    private float _cutOtherRotSpeed;
    private WMTweener _tweener;
    private ElementManager _elMan;
    private Boolean _alreadyCut;

    /// <summary>
    /// The font passed to the base is resolved through getFontOrLocalizedFont for this id, so
    /// FONT.NONE can still yield a usable font.
    /// </summary>
    public CreditText(WMTweener pTween, string localizationId, FONT font = FONT.NONE, TextAnchor anchor = TextAnchor.MiddleCenter, int sortingOrder = 0, float lineSpacing = 0f, int wordWrap = 0, float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1, float scaleX = 0, float scaleY = 0, float scaleZ = 0) : base(localizationId, WMCloud.instance.localization.getFontOrLocalizedFont(localizationId, font), anchor, sortingOrder, lineSpacing, wordWrap, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ)
    {
        Bounds lRealBounds = _text.GetEstimatedMeshBoundsForString(_text.text);

        _alreadyCut = false;

        _tweener = pTween;

        // Each spin value is drawn independently from -15 to 15.
        _cutRotSpeed = WMCloud.instance.random.getRandomFloat(-15, 15);
        _cutOtherRotSpeed = WMCloud.instance.random.getRandomFloat(-15, 15);

        _state = CREDIT_STATE.IDLE;
    }

    public Boolean alreadyCut { get { return _alreadyCut; } }

    public override void dispose()
    {
        _tweener = null;
        _elMan = null;
        // The detached half is not disposed here; setting doDelete leaves its removal to whatever
        // processes that flag.
        if (_slicedOtherHalf != null) _slicedOtherHalf.doDelete = true;

        base.dispose();
    }

    /// <summary>
    /// percentCut must lie in 0..1 or Substring throws. Example: "Programming" (11 chars) with 0.5
    /// gives Floor(5.5) = 5, so this keeps "Progr" and the new half shows "amming"; 1.0 leaves an
    /// empty new half. A second call cuts the already shortened text and replaces _slicedOtherHalf.
    /// </summary>
    public TextElement cutText(float percentCut, float yPos)
    {
        _alreadyCut = true;

        int cutIndex = (int)Mathf.Floor(_text.text.Length * percentCut);

        string lOtherHalfText = _text.text.Substring(cutIndex);

        // New half is left-anchored at yPos with sorting order 32 and this element's scale.
        _slicedOtherHalf = new TextElement(lOtherHalfText, TextAnchor.MiddleLeft, 32, y: yPos, font: FONT.Avenir_White, scale: scale);
        _slicedOtherHalf.setSortingLayer("UITop", true);

        _text.text = _text.text.Substring(0, cutIndex);

        float lSlideTime = WMCloud.instance.random.getRandomFloat(1, 2.5f);
        float lSlideAmountX = WMCloud.instance.random.getRandomFloat(-200, -50);
        float lSlideAmountY = WMCloud.instance.random.getRandomFloat(-200, 200);
        // lSlideAmountX is -200 to -50, so this piece moves left by that much while the other
        // moves right by the same amount over the same 1 to 2.5 seconds.
        _tweener.tween(this, lSlideTime, new Dictionary<string, float> { { "rotationZ", WMCloud.instance.random.getRandomFloat(-15f, 15f) }, { "x", x + lSlideAmountX } });
        _tweener.tween(_slicedOtherHalf, lSlideTime, new Dictionary<string, float> { { "rotationZ", WMCloud.instance.random.getRandomFloat(-15f, 15f) }, { "x", x - lSlideAmountX } });

        _state = CREDIT_STATE.CUT;

        // Returned so the caller can place and track the new element.
        return _slicedOtherHalf;
    }

    enum CREDIT_STATE
    {
        IDLE,
        CUT,
        DEAD_IDLE
    }
}
