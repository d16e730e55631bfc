/*
 * Enemy_Part_2 particle for a cache; setReturnFunction stores the callback and dispose cleans up
 * through ParticleBase before handing the object back.
 */
using UnityEngine;

public class ParticleEnemyPiece2 : ParticleBase, ICacheableElement
{
    private CacheReturn<ICacheableElement> _returnFunction;

    public ParticleEnemyPiece2()
        : base(ASSET.Enemy_Part_2)
    {
    }

    public void setReturnFunction(CacheReturn<ICacheableElement> pReturnFunction)
    {
        this._returnFunction = pReturnFunction;
    }

    public override void dispose()
    {
        // The callback is called without a null check, so setReturnFunction must run before the
        // first dispose.
        base.dispose();
        this._returnFunction(this);
    }

    Transform ICacheableElement.rootTransform
    {
        get
        {
            return this.rootTransform;
        }
    }
}
