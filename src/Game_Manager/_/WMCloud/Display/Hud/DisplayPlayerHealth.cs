/*
 * Shows player health as a ring of twelve shield pieces that disappear as health drops.
 * _buildDisplay creates the pieces in order 1 to 12, each nudged 3 units outward along its own
 * angle. _refresh reads current and max health from WMCloud and makes every piece visible. It then
 * hides one piece per twelfth of health lost, starting from the first piece.
 */
using UnityEngine;
using System.Collections.Generic;


public class DisplayPlayerHealth : DisplayBase
{
    // model

    private int _health;
    private int _maxHealth;
    /// <summary>
    /// Index 0 holds piece 1; _refresh hides pieces starting from this end.
    /// </summary>
    private List<Element> _shieldPieces;

    public DisplayPlayerHealth(WMTweener pTween, float pX, float pY) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayPlayerHealth", pX, pY)
    {
    }

    // display

    protected override void _buildDisplay ()
    {
        _root.layer = 8;
        _health = WMCloud.instance.getInt(_updateValue());
        _maxHealth = WMCloud.instance.getInt(CLOUD.INT_HEALTH_MAX);
        _shieldPieces = new List<Element>();
        SPRITE tSprite = SPRITE.NONE;
        float tAngle = 0;
        for (int i = 1; i <= 12; i++)
        {
            switch (i)
            {
            case 1:
                tSprite = SPRITE.button_block_health_1;
                break;
            case 2:
                tSprite = SPRITE.button_block_health_2;
                break;
            case 3:
                tSprite = SPRITE.button_block_health_3;
                break;
            case 4:
                tSprite = SPRITE.button_block_health_4;
                break;
            case 5:
                tSprite = SPRITE.button_block_health_5;
                break;
            case 6:
                tSprite = SPRITE.button_block_health_6;
                break;
            case 7:
                tSprite = SPRITE.button_block_health_7;
                break;
            case 8:
                tSprite = SPRITE.button_block_health_8;
                break;
            case 9:
                tSprite = SPRITE.button_block_health_9;
                break;
            case 10:
                tSprite = SPRITE.button_block_health_10;
                break;
            case 11:
                tSprite = SPRITE.button_block_health_11;
                break;
            case 12:
                tSprite = SPRITE.button_block_health_12;
                break;
            }

            // Piece i sits at i/12 of a full turn, so piece 12 lands at 2π, the same direction as
            // angle 0. For example, piece 3 is at π/2, which gives an offset of x −3, y 0.
            tAngle = ((float)i / 12) * Mathf.PI * 2;
            Debug.Log(tAngle);

            _shieldPieces.Add(addElement<Element>(new Element (ASSET.NONE, tSprite, "Element"
                , Mathf.Sin(tAngle) * -3, Mathf.Cos(tAngle) * 3, 0, 0, 0, 0, 1.05f, 0, 0, 0, "Default")));
        }
    }

    public override void dispose ()
    {
        _shieldPieces = null;      
        base.dispose ();
    }

    protected override void _refresh()
    {
        _health = WMCloud.instance.getInt(_updateValue());
        _maxHealth = WMCloud.instance.getInt(CLOUD.INT_HEALTH_MAX);
        // The multiplication comes before the integer division, so the result rounds down only
        // once. With max 100 and health 60, (40 × 12) / 100 = 4 pieces are hidden; at full health
        // none are hidden, and at 0 health all 12 are.
        int tHealthLost = (_maxHealth - _health) * 12 / _maxHealth; //total lives = 12
        int tTotalShields =_shieldPieces.Count;

        // Resets all pieces to visible first, so after a health gain the pieces hidden by an
        // earlier refresh show again.
        while (--tTotalShields >= 0)
        {
            _shieldPieces[tTotalShields].alpha = 1;
        }

        // A negative count, which happens when health is above max, hides nothing.
        for (int i = 0; i < tHealthLost; i++)
        {
            _shieldPieces[i].alpha = 0;
        }
    }

    protected override CLOUD _updateValue ()
    {
        return CLOUD.INT_HEALTH;
    }
}
