/*
 * Supplies the trebuchet attack animation: _setSprites caches this object's SpriteRenderer and
 * appends sixteen frames, siege_treb_attack_000 through 015, to _spriteList in ascending order.
 */
using UnityEngine;

public class WorldAnimSiegeTrebAttack : WorldAnimBase
{
    public WorldAnimSiegeTrebAttack() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        // Each frame's suffix matches its list index when the list starts empty, e.g. index 12
        // holds siege_treb_attack_012; adding a frame means appending it after 015 to keep that
        // match.
        _spriteList.Add(SPRITE.siege_treb_attack_000);
        _spriteList.Add(SPRITE.siege_treb_attack_001);
        _spriteList.Add(SPRITE.siege_treb_attack_002);
        _spriteList.Add(SPRITE.siege_treb_attack_003);
        _spriteList.Add(SPRITE.siege_treb_attack_004);
        _spriteList.Add(SPRITE.siege_treb_attack_005);
        _spriteList.Add(SPRITE.siege_treb_attack_006);
        _spriteList.Add(SPRITE.siege_treb_attack_007);
        _spriteList.Add(SPRITE.siege_treb_attack_008);
        _spriteList.Add(SPRITE.siege_treb_attack_009);
        _spriteList.Add(SPRITE.siege_treb_attack_010);
        _spriteList.Add(SPRITE.siege_treb_attack_011);
        _spriteList.Add(SPRITE.siege_treb_attack_012);
        _spriteList.Add(SPRITE.siege_treb_attack_013);
        _spriteList.Add(SPRITE.siege_treb_attack_014);
        _spriteList.Add(SPRITE.siege_treb_attack_015);
    }
}
