/*
 * MonoBehaviour whose public methods are the targets named by animation events. Each method
 * forwards to its delegate only if one is set, so an event with no listener does nothing.
 * AnimatedElement assigns these delegates when it is built.
 */
using UnityEngine;

public class AnimationListener : MonoBehaviour
{
    public AnimationEventListener listenerComplete;
    public AnimationAttackHitListener listenerAttackHit;
    public AnimationEventListener listenerPause;
    public AnimationEventListener listenerQTEComplete;
    public AnimationEventListener listenerShake;

    public void AnimationComplete()
    {
        if (this.listenerComplete != null)
        {
            this.listenerComplete();
        }
    }

    /// <summary>
    /// The AnimationEvent, which may be null, is handed on unchanged, so the receiver can read the
    /// event's data.
    /// </summary>
    public void AnimationAttackHit(AnimationEvent pAnimEvent = null)
    {
        if (this.listenerAttackHit != null)
        {
            this.listenerAttackHit(pAnimEvent);
        }
    }

    public void AnimationPause()
    {
        if (this.listenerPause != null)
        {
            this.listenerPause();
        }
    }

    public void AnimationQTEComplete()
    {
        if (this.listenerQTEComplete != null)
        {
            this.listenerQTEComplete();
        }
    }

    public void AnimationShake()
    {
        if (this.listenerShake != null)
        {
            this.listenerShake();
        }
    }
    public delegate void AnimationEventListener();
    public delegate void AnimationAttackHitListener(AnimationEvent pAnimEvent);
}
