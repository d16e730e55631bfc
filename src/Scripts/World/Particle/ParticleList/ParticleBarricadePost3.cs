/*
 * A pooled barricade post particle: dispose runs the base cleanup, then hands this instance back
 * through the function given to setReturnFunction, which must be set first or the call throws
 * NullReferenceException. rootTransform forwards the inherited transform for the cache.
 */
using UnityEngine;

public class ParticleBarricadePost3 : ParticleBase, ICacheableElement
{
    private CacheReturn<ICacheableElement> _returnFunction;

    public ParticleBarricadePost3() : base(ASSET.Barricade_Post_3)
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
