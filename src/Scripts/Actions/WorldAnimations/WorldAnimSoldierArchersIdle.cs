/*
 * Gives the archers idle animation one frame, soldier_archers_idle_000, and caches this object's
 * SpriteRenderer.
 */
using UnityEngine;

public class WorldAnimSoldierArchersIdle : WorldAnimBase
{
    public WorldAnimSoldierArchersIdle() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.soldier_archers_idle_000);
    }
}
