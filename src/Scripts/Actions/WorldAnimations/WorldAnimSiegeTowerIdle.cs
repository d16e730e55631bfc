/*
 * Gives the siege tower idle animation one frame, siege_tower_idle, and caches this object's
 * SpriteRenderer.
 */
using UnityEngine;

public class WorldAnimSiegeTowerIdle : WorldAnimBase
{
    public WorldAnimSiegeTowerIdle() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.siege_tower_idle);
    }
}
