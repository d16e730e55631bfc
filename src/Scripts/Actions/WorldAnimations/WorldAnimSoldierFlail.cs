/*
 * Supplies the soldier flail animation: _setSprites caches this object's SpriteRenderer and
 * appends six frames, soldier_flail_000 through 005, to _spriteList in ascending order.
 */
using UnityEngine;

public class WorldAnimSoldierFlail : WorldAnimBase
{
    public WorldAnimSoldierFlail() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.soldier_flail_000);
        _spriteList.Add(SPRITE.soldier_flail_001);
        _spriteList.Add(SPRITE.soldier_flail_002);
        _spriteList.Add(SPRITE.soldier_flail_003);
        _spriteList.Add(SPRITE.soldier_flail_004);
        _spriteList.Add(SPRITE.soldier_flail_005);
    }
}
