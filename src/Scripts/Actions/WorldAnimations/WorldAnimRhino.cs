/*
 * Supplies the rhino animation's frames: _setSprites caches this object's SpriteRenderer and
 * appends five frames, rhino_000 to rhino_004, to _spriteList in order.
 */
using UnityEngine;

public class WorldAnimRhino : WorldAnimBase
{
    public WorldAnimRhino() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.rhino_000);
        _spriteList.Add(SPRITE.rhino_001);
        _spriteList.Add(SPRITE.rhino_002);
        _spriteList.Add(SPRITE.rhino_003);
        _spriteList.Add(SPRITE.rhino_004);
    }
}
