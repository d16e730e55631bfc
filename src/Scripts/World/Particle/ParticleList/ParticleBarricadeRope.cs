/*
 * A pooled barricade rope particle: dispose runs the base cleanup, then hands this instance back
 * through the function given to setReturnFunction, which must be set first or the call throws
 * NullReferenceException. rootTransform forwards the inherited transform for the cache.
 */
using UnityEngine;

public class ParticleBarricadeRope : ParticleBase, ICacheableElement
{
    private CacheReturn<ICacheableElement> _returnFunction;

    public ParticleBarricadeRope() : base(ASSET.Barricade_Rope)
    {
    }

    public void setReturnFunction(CacheReturn<ICacheableElement> pReturnFunction)
    {
        _returnFunction = pReturnFunction;
    }

    public override void dispose()
    {
        base.dispose();
        _returnFunction(this);
    }

    Transform ICacheableElement.rootTransform
    {
        get
        {
            return rootTransform;
        }
    }
}
