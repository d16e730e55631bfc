/*
 * Element driven by an Animator found among its children. It plays named animations, pauses by
 * disabling the Animator and sets the sorting layer on every child sprite. It also routes five
 * animation-event callbacks from an AnimationListener into overridable hooks plus one shared
 * eventDelegate.
 */
using UnityEngine;

public class AnimatedElement : Element
{
    protected Animator _animator;
    private AnimationListener _animListener;
    /// <summary>
    /// Single subscriber fired for every animation event kind alike, so it cannot tell which event
    /// occurred; cleared on dispose.
    /// </summary>
    public AnimatedElement.AnimationListenerDelegate eventDelegate;
    protected string _currentAnimation;

    public AnimatedElement(ASSET asset = ASSET.NONE, string id = "", float x = 0f, float y = 0f, float z = 0f, float rotX = 0f, float rotY = 0f, float rotZ = 0f, float scale = 1f, float scaleX = 0f, float scaleY = 0f, float scaleZ = 0f) : base(asset, SPRITE.NONE, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ, "Default", 1f)
    {
        // Both lookups search under the root and either may come back null. Without a listener no
        // events are wired. animate, pause, resume and setAnimationSpeed use the animator
        // unchecked, so they need one.
        this._animator = this._root.GetComponentInChildren<Animator>();
        this._animListener = this._root.GetComponentInChildren<AnimationListener>();
        if (this._animListener != null)
        {
            this._animListener.listenerComplete = new AnimationListener.AnimationEventListener(this._animationEventComplete);
            this._animListener.listenerAttackHit = new AnimationListener.AnimationAttackHitListener(this._animationEventAttackHit);
            this._animListener.listenerPause = new AnimationListener.AnimationEventListener(this._animationEventPause);
            this._animListener.listenerQTEComplete = new AnimationListener.AnimationEventListener(this._animationEventQTEComplete);
            this._animListener.listenerShake = new AnimationListener.AnimationEventListener(this._animationEventShake);
        }
    }

    /// <summary>
    /// Clears the animator and the delegate before the base disposal runs.
    /// </summary>
    public override void dispose()
    {
        this._animator = null;
        this.eventDelegate = null;
        base.dispose();
    }

    public AnimatedElement setSpriterSortingLayer(int pLayer)
    {
        // Passing true includes inactive children, so hidden parts get the layer too.
        SpriteRenderer[] _sprites = this._root.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer _thisSprite in _sprites)
        {
            _thisSprite.sortingLayerID = pLayer;
        }
        return this;
    }

    public AnimatedElement setSpriterSortingLayer(string pLayer)
    {
        SpriteRenderer[] _sprites = this._root.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer _thisSprite in _sprites)
        {
            _thisSprite.sortingLayerName = pLayer;
        }
        return this;
    }

    public virtual AnimatedElement animate(string pAnim, float normalizedTime = float.NegativeInfinity)
    {
        this._currentAnimation = pAnim;
        // Layer -1 lets the Animator play the first state with that name on any layer.
        this._animator.Play(pAnim, -1, normalizedTime);
        return this;
    }

    public virtual AnimatedElement resume()
    {
        // Re-enabling continues from where pause froze it; the speed is left untouched.
        this._animator.enabled = true;
        return this;
    }

    public virtual AnimatedElement pause()
    {
        this._animator.enabled = false;
        return this;
    }

    public virtual AnimatedElement setAnimationSpeed(float pSpeed)
    {
        this._animator.speed = pSpeed;
        return this;
    }

    public virtual AnimatedElement animate(ANIM pAnim)
    {
        // Maps the ANIM enum to its state name through the asset registry, then plays it from the
        // default time.
        return this.animate(WMCloud.instance.assets.getAnimationString(pAnim), float.NegativeInfinity);
    }

    /// <summary>
    /// Each private handler first calls its protected hook for subclasses, then the shared
    /// eventDelegate if one is set.
    /// </summary>
    private void _animationEventComplete()
    {
        this._onAnimationEventComplete();
        if (this.eventDelegate != null)
        {
            this.eventDelegate();
        }
    }

    protected virtual void _onAnimationEventComplete()
    {
    }

    private void _animationEventAttackHit(AnimationEvent pAnimEvent = null)
    {
        this._onAnimationEventAttackHit(pAnimEvent);
        if (this.eventDelegate != null)
        {
            this.eventDelegate();
        }
    }

    protected virtual void _onAnimationEventAttackHit(AnimationEvent pAnimEvent)
    {
    }

    private void _animationEventPause()
    {
        this._onAnimationEventPause();
        if (this.eventDelegate != null)
        {
            this.eventDelegate();
        }
    }

    protected virtual void _onAnimationEventPause()
    {
    }

    private void _animationEventQTEComplete()
    {
        this._onAnimationEventQTEComplete();
        if (this.eventDelegate != null)
        {
            this.eventDelegate();
        }
    }

    protected virtual void _onAnimationEventQTEComplete()
    {
    }

    private void _animationEventShake()
    {
        this._onAnimationEventShake();
        if (this.eventDelegate != null)
        {
            this.eventDelegate();
        }
    }

    protected virtual void _onAnimationEventShake()
    {
    }
    public delegate void AnimationListenerDelegate();
}
