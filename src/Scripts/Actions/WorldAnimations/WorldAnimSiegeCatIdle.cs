/*
 * Gives the siege cat idle animation one frame and caches this object's SpriteRenderer.
 */
using UnityEngine;

public class WorldAnimSiegeCatIdle : WorldAnimBase
{
    public WorldAnimSiegeCatIdle() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.siege_cat_idle);
    }
}
