/*
 * Supplies the soldier run animation: _setSprites caches this object's SpriteRenderer and appends
 * eleven frames, 000 through 010, to _spriteList.
 */
using UnityEngine;

public class WorldAnimSoldierRun : WorldAnimBase
{
    public WorldAnimSoldierRun() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        // Frames go in by ascending suffix, so with an empty list index 10 holds soldier_run_010.
        _spriteList.Add(SPRITE.soldier_run_000);
        _spriteList.Add(SPRITE.soldier_run_001);
        _spriteList.Add(SPRITE.soldier_run_002);
        _spriteList.Add(SPRITE.soldier_run_003);
        _spriteList.Add(SPRITE.soldier_run_004);
        _spriteList.Add(SPRITE.soldier_run_005);
        _spriteList.Add(SPRITE.soldier_run_006);
        _spriteList.Add(SPRITE.soldier_run_007);
        _spriteList.Add(SPRITE.soldier_run_008);
        _spriteList.Add(SPRITE.soldier_run_009);
        _spriteList.Add(SPRITE.soldier_run_010);
    }
}
