/*
 * Supplies the siege cat attack animation: _setSprites caches this object's SpriteRenderer and
 * appends fourteen frames, 000 through 013, to _spriteList.
 */
using UnityEngine;

public class WorldAnimSiegeCatAttack : WorldAnimBase
{
    public WorldAnimSiegeCatAttack() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        // Frames go in by ascending suffix, so if the list starts empty, index 5 holds
        // siege_cat_attack_005 and the last index is 13.
        _spriteList.Add(SPRITE.siege_cat_attack_000);
        _spriteList.Add(SPRITE.siege_cat_attack_001);
        _spriteList.Add(SPRITE.siege_cat_attack_002);
        _spriteList.Add(SPRITE.siege_cat_attack_003);
        _spriteList.Add(SPRITE.siege_cat_attack_004);
        _spriteList.Add(SPRITE.siege_cat_attack_005);
        _spriteList.Add(SPRITE.siege_cat_attack_006);
        _spriteList.Add(SPRITE.siege_cat_attack_007);
        _spriteList.Add(SPRITE.siege_cat_attack_008);
        _spriteList.Add(SPRITE.siege_cat_attack_009);
        _spriteList.Add(SPRITE.siege_cat_attack_010);
        _spriteList.Add(SPRITE.siege_cat_attack_011);
        _spriteList.Add(SPRITE.siege_cat_attack_012);
        _spriteList.Add(SPRITE.siege_cat_attack_013);
    }
}
