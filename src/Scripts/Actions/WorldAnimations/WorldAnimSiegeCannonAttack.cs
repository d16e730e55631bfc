/*
 * Supplies the siege cannon attack animation to WorldAnimBase: _setSprites caches this object's
 * SpriteRenderer and appends ten frames, 000 through 009, to _spriteList in ascending order.
 */
using UnityEngine;

public class WorldAnimSiegeCannonAttack : WorldAnimBase
{
    public WorldAnimSiegeCannonAttack() : base()
    {
    }

    protected override void _setSprites()
    {
        // GetComponent gives null when the object has no SpriteRenderer, which would leave _sprite
        // null.
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.siege_cannon_attack_000);
        _spriteList.Add(SPRITE.siege_cannon_attack_001);
        _spriteList.Add(SPRITE.siege_cannon_attack_002);
        _spriteList.Add(SPRITE.siege_cannon_attack_003);
        _spriteList.Add(SPRITE.siege_cannon_attack_004);
        _spriteList.Add(SPRITE.siege_cannon_attack_005);
        _spriteList.Add(SPRITE.siege_cannon_attack_006);
        _spriteList.Add(SPRITE.siege_cannon_attack_007);
        _spriteList.Add(SPRITE.siege_cannon_attack_008);
        _spriteList.Add(SPRITE.siege_cannon_attack_009);
    }
}
