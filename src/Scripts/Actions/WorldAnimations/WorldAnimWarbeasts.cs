/*
 * Defines WorldAnimWargs, whose _setSprites caches this object's SpriteRenderer and appends eleven
 * frames, wargs_000 through wargs_010, to _spriteList in ascending order.
 */
using UnityEngine;

public class WorldAnimWargs : WorldAnimBase
{
    public WorldAnimWargs() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.wargs_000);
        _spriteList.Add(SPRITE.wargs_001);
        _spriteList.Add(SPRITE.wargs_002);
        _spriteList.Add(SPRITE.wargs_003);
        _spriteList.Add(SPRITE.wargs_004);
        _spriteList.Add(SPRITE.wargs_005);
        _spriteList.Add(SPRITE.wargs_006);
        _spriteList.Add(SPRITE.wargs_007);
        _spriteList.Add(SPRITE.wargs_008);
        _spriteList.Add(SPRITE.wargs_009);
        _spriteList.Add(SPRITE.wargs_010);
    }
}
