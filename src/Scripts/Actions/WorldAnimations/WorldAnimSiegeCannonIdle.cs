/*
 * Gives the siege cannon idle animation one frame, siege_cannon_idle, and caches this object's
 * SpriteRenderer.
 */
using UnityEngine;

public class WorldAnimSiegeCannonIdle : WorldAnimBase
{
    public WorldAnimSiegeCannonIdle() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.siege_cannon_idle);
    }
}
