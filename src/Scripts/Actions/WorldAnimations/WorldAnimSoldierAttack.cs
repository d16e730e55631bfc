/*
 * Supplies the soldier attack animation: _setSprites caches this object's SpriteRenderer and
 * appends eleven frames, 000 through 010, to _spriteList.
 */
using UnityEngine;

public class WorldAnimSoldierAttack : WorldAnimBase
{
    public WorldAnimSoldierAttack() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        // Frames follow ascending suffix order, so with an empty list the last index, 10, holds
        // soldier_attack_010.
        _spriteList.Add(SPRITE.soldier_attack_000);
        _spriteList.Add(SPRITE.soldier_attack_001);
        _spriteList.Add(SPRITE.soldier_attack_002);
        _spriteList.Add(SPRITE.soldier_attack_003);
        _spriteList.Add(SPRITE.soldier_attack_004);
        _spriteList.Add(SPRITE.soldier_attack_005);
        _spriteList.Add(SPRITE.soldier_attack_006);
        _spriteList.Add(SPRITE.soldier_attack_007);
        _spriteList.Add(SPRITE.soldier_attack_008);
        _spriteList.Add(SPRITE.soldier_attack_009);
        _spriteList.Add(SPRITE.soldier_attack_010);
    }
}
