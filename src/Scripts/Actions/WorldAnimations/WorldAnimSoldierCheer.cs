/*
 * Supplies the soldier cheer animation: _setSprites caches this object's SpriteRenderer and
 * appends eleven frames, 000 through 010, to _spriteList in order.
 */
using UnityEngine;

public class WorldAnimSoldierCheer : WorldAnimBase
{
    public WorldAnimSoldierCheer() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        // Appended by ascending suffix, so with an empty list index 4 holds soldier_cheer_004.
        _spriteList.Add(SPRITE.soldier_cheer_000);
        _spriteList.Add(SPRITE.soldier_cheer_001);
        _spriteList.Add(SPRITE.soldier_cheer_002);
        _spriteList.Add(SPRITE.soldier_cheer_003);
        _spriteList.Add(SPRITE.soldier_cheer_004);
        _spriteList.Add(SPRITE.soldier_cheer_005);
        _spriteList.Add(SPRITE.soldier_cheer_006);
        _spriteList.Add(SPRITE.soldier_cheer_007);
        _spriteList.Add(SPRITE.soldier_cheer_008);
        _spriteList.Add(SPRITE.soldier_cheer_009);
        _spriteList.Add(SPRITE.soldier_cheer_010);
    }
}
