/*
 * Gives the trebuchet idle animation one frame, siege_treb_idle, and caches this object's
 * SpriteRenderer.
 */
using UnityEngine;

public class WorldAnimSiegeTrebIdle : WorldAnimBase
{
    public WorldAnimSiegeTrebIdle() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.siege_treb_idle);
    }
}
