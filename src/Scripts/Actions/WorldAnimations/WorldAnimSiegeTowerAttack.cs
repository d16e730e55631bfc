/*
 * Siege tower attack uses a single frame, siege_tower_attack_000, plus this object's cached
 * SpriteRenderer.
 */
using UnityEngine;

public class WorldAnimSiegeTowerAttack : WorldAnimBase
{
    public WorldAnimSiegeTowerAttack() : base()
    {
    }

    protected override void _setSprites()
    {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _spriteList.Add(SPRITE.siege_tower_attack_000);
    }
}
