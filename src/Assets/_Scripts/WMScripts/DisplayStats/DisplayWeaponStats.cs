/*
 * Draws four horizontal stat bars (power, finesse, reach, allure) for a weapon and animates them
 * through the shared tweener. _buildDisplay creates every sprite layer once and stores them in
 * per-stat dictionaries keyed by the four string constants. changeValues and upgradeValues then
 * only move, scale, fade and resize the masks of those elements, so they need the build to have
 * run and must not run after dispose. changeValues snaps fills to a weapon's current values, while
 * upgradeValues animates fills from one value to another through the four public bar-scale
 * properties. Each row swaps between a coloured fill and a shared max fill when its value reaches
 * its ceiling, and an explanation overlay can fade in and out.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every stat row is a stack of layered elements sharing one y offset: -76 for power, -26 for
/// finesse, 26 for reach and 76 for allure.
/// </summary>
public class DisplayWeaponStats : DisplayBase {

    /// <summary>
    /// Full bar length in local units, and the x of the metal end caps when built. Bar values are
    /// percentages of it, so a value of 50 maps to x = 190.
    /// </summary>
    private const float _barWidth = 380;

    /// <summary>
    /// Keys shared by every per-stat dictionary. Both update methods pick one per loop pass, and
    /// upgradeValues switches on them, so they must stay compile-time constants.
    /// </summary>
    private const string _POWER = "power";
    private const string _FINESSE = "finesse";
    private const string _REACH = "reach";
    private const string _ALLURE = "allure";

    /// <summary>
    /// True while the explanation overlay is shown or armed to show. It is set from the
    /// constructor, cleared in the first changeValues fade-in callback, and flipped by
    /// toggleExplanation.
    /// </summary>
    private bool _explanationShowing = false;

    /// <summary>
    /// Lets the one-time explanation flash in changeValues run only on the first call.
    /// </summary>
    private bool _firstChange = true;

    /// <summary>
    /// End caps placed at each row's ceiling; changeValues and upgradeValues hide them when the
    /// ceiling reaches the top of the scale.
    /// </summary>
    private Dictionary<string,Element> _caps;
    /// <summary>
    /// Four background segments per stat. changeValues scales each to a quarter of the ceiling and
    /// spreads tiers 2 to 4 along it.
    /// </summary>
    private Dictionary<string,Element> _barsTier1Back;
    private Dictionary<string,Element> _barsTier2Back;
    /// <summary>
    /// Neutral tier markers that sit at each segment boundary and move with the segments.
    /// </summary>
    private Dictionary<string,Element> _barsTier2BackCap;
    private Dictionary<string,Element> _barsTier3Back;
    private Dictionary<string,Element> _barsTier3BackCap;
    private Dictionary<string,Element> _barsTier4Back;
    private Dictionary<string,Element> _barsTier4BackCap;
    /// <summary>
    /// Masked coloured fills and their caps. The mask width, not the sprite scale, sets how much
    /// fill shows.
    /// </summary>
    private Dictionary<string,Element> _bars;
    private Dictionary<string,Element> _barsCap;
    /// <summary>
    /// Masked fills with the shared max sprite and their caps, shown instead of _bars and _barsCap
    /// when a value equals its ceiling. Both start fully transparent.
    /// </summary>
    private Dictionary<string,Element> _barsMax;
    private Dictionary<string,Element> _barsMaxCap;
    /// <summary>
    /// Coloured tier markers at the same x as the neutral markers, faded in once the fill passes
    /// that boundary.
    /// </summary>
    private Dictionary<string,Element> _barsTier2OverCap;
    private Dictionary<string,Element> _barsTier3OverCap;
    private Dictionary<string,Element> _barsTier4OverCap;
    /// <summary>
    /// Holds the short stat name texts; kept so dispose can drop the reference.
    /// </summary>
    private Element _labels;

    /// <summary>
    /// Container for the dark backdrop and the four explanation texts, faded as one element.
    /// </summary>
    private Element _explanation;

    /// <summary>
    /// Fraction of _barWidth that the power fill shows. The setter resizes the masks of both the
    /// coloured and the max fill so they stay the same width; 0.5 gives a mask 190 wide and 34
    /// high. upgradeValues tweens this property under the key string "powerBarScale", so renaming
    /// it means changing that string too.
    /// </summary>
    private float _powerBarScale = 0f;
    public float powerBarScale
    {
        get { return _powerBarScale; }
        set
        {
            _powerBarScale = value;
            _bars[_POWER].spriteMask.size = new Vector2(_powerBarScale * _barWidth, 34);
            _barsMax[_POWER].spriteMask.size = new Vector2(_powerBarScale * _barWidth, 34);
        }
    }
    
    /// <summary>
    /// Same as powerBarScale for the finesse row; upgradeValues tweens it under the key
    /// "finesseBarScale".
    /// </summary>
    private float _finesseBarScale = 0f;
    public float finesseBarScale
    {
        get { return _finesseBarScale; }
        set
        {
            _finesseBarScale = value;
            _bars[_FINESSE].spriteMask.size = new Vector2(_finesseBarScale * _barWidth, 34);
            _barsMax[_FINESSE].spriteMask.size = new Vector2(_finesseBarScale * _barWidth, 34);
        }
    }
    
    /// <summary>
    /// Same as powerBarScale for the reach row; upgradeValues tweens it under the key
    /// "reachBarScale".
    /// </summary>
    private float _reachBarScale = 0f;
    public float reachBarScale
    {
        get { return _reachBarScale; }
        set
        {
            _reachBarScale = value;
            _bars[_REACH].spriteMask.size = new Vector2(_reachBarScale * _barWidth, 34);
            _barsMax[_REACH].spriteMask.size = new Vector2(_reachBarScale * _barWidth, 34);
        }
    }
    
    /// <summary>
    /// Same as powerBarScale for the allure row; upgradeValues tweens it under the key
    /// "allureBarScale".
    /// </summary>
    private float _allureBarScale = 0f;
    public float allureBarScale
    {
        get { return _allureBarScale; }
        set
        {
            _allureBarScale = value;
            _bars[_ALLURE].spriteMask.size = new Vector2(_allureBarScale * _barWidth, 34);
            _barsMax[_ALLURE].spriteMask.size = new Vector2(_allureBarScale * _barWidth, 34);
        }
    }

    /// <summary>
    /// pShowExplanation only arms the overlay flash that runs on the first changeValues call;
    /// nothing is shown or faded here.
    /// </summary>
    public DisplayWeaponStats(WMTweener pTween, float pX, float pY, float pZ, bool pShowExplanation) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayWeaponStats", pX, pY, pZ)
    {
        _explanationShowing = pShowExplanation;
    }

    /// <summary>
    /// Empties and drops every per-stat dictionary before the base class tears down. Each null
    /// check lets a second call, or a call before the dictionaries were built, skip that field.
    /// This method only releases references; the elements themselves are left to the base class.
    /// </summary>
    public override void dispose()
    {
        if(_caps != null)
        {
            _caps.Clear();
            _caps = null;
        }
        if(_barsTier1Back != null)
        {
            _barsTier1Back.Clear();
            _barsTier1Back = null;
        }
        if(_barsTier2Back != null)
        {
            _barsTier2Back.Clear();
            _barsTier2Back = null;
        }
        if(_barsTier2BackCap != null)
        {
            _barsTier2BackCap.Clear();
            _barsTier2BackCap = null;
        }
        if(_barsTier3Back != null)
        {
            _barsTier3Back.Clear();
            _barsTier3Back = null;
        }
        if(_barsTier3BackCap != null)
        {
            _barsTier3BackCap.Clear();
            _barsTier3BackCap = null;
        }
        if(_barsTier4Back != null)
        {
            _barsTier4Back.Clear();
            _barsTier4Back = null;
        }
        if(_barsTier4BackCap != null)
        {
            _barsTier4BackCap.Clear();
            _barsTier4BackCap = null;
        }
        if(_bars != null)
        {
            _bars.Clear();
            _bars = null;
        }
        if(_barsCap != null)
        {
            _barsCap.Clear();
            _barsCap = null;
        }
        if(_barsMax != null)
        {
            _barsMax.Clear();
            _barsMax = null;
        }
        if(_barsMaxCap != null)
        {
            _barsMaxCap.Clear();
            _barsMaxCap = null;
        }
        if(_barsTier2OverCap != null)
        {
            _barsTier2OverCap.Clear();
            _barsTier2OverCap = null;
        }
        if(_barsTier3OverCap != null)
        {
            _barsTier3OverCap.Clear();
            _barsTier3OverCap = null;
        }
        if(_barsTier4OverCap != null)
        {
            _barsTier4OverCap.Clear();
            _barsTier4OverCap = null;
        }
        // The two container elements are released by reference only, just before base.dispose.
        _labels = null;
        _explanation = null;
        base.dispose();
    }

    /// <summary>
    /// Builds all layers in order. i starts at -1 and is decremented between layers and passed
    /// after x and y, so each later layer gets a smaller value. Within one dictionary the four rows
    /// share one value of i.
    /// </summary>
    protected override void _buildDisplay()
    {
        // Unity layer index 8 for the root object of this display.
        _root.layer = 8;

        int i = -1;

        // Background frame of the whole stat panel, built with the first value of i.
        addElement(new Element(ASSET.NONE, SPRITE.new_stat_bar_ui, "Element", 0f, 0f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
        i--;

        // The tier 1 segment starts at x 0. changeValues only scales it and never moves it.
        _barsTier1Back = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_4, "Element", 0f, -76f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_4, "Element", 0f, -26f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_4, "Element", 0f, 26f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_4, "Element", 0f, 76f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
        };
        i--;
        // Tiers 2 to 4 start at the quarter points of _barWidth (95, 190, 285). changeValues later
        // moves them to 0.75, 0.5 and 0.25 of the cap's x.
        _barsTier2Back = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_1, "Element", 95f, -76f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_1, "Element", 95f, -26f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_1, "Element", 95f, 26f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_1, "Element", 95f, 76f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
        };
        i--;
        _barsTier3Back = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_2, "Element", 190f, -76f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_2, "Element", 190f, -26f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_2, "Element", 190f, 26f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_2, "Element", 190f, 76f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
        };
        i--;
        _barsTier4Back = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_3, "Element", 285f, -76f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_3, "Element", 285f, -26f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_3, "Element", 285f, 26f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_bg_3, "Element", 285f, 76f, i, 0f, 0f, 0f, 1f, 0.25f, 0f, 0f, "Default", 1f))},
        };
        i--;

        // Neutral markers for the tier boundaries, built at the same starting x as the tier 2 to 4
        // segments.
        _barsTier2BackCap = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 95f, -76f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 95f, -26f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 95f, 26f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 95f, 76f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
        };
        i--;
        _barsTier3BackCap = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 190f, -76f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 190f, -26f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 190f, 26f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 190f, 76f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
        };
        i--;
        _barsTier4BackCap = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 285f, -76f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 285f, -26f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 285f, 26f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker, "Element", 285f, 76f, i, 0f, 0f, 0f, 1f, 1.5f, 0f, 0f, "Default", 1f))},
        };
        i--;

        // Metal caps start at the far end of the bar (_barWidth) on each row.
        _caps = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_bar_metal_cap, "Element", _barWidth, -76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_bar_metal_cap, "Element", _barWidth, -26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_bar_metal_cap, "Element", _barWidth, 26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_bar_metal_cap, "Element", _barWidth, 76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
        };
        i--;
        // Coloured fills use the masked_bar asset; the sprite inside each one is swapped further
        // down.
        _bars = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 0f, -76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 0f, -26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 0f, 26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 0f, 76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
        };
        i--;
        i--;
        // Each stat's fill cap uses its own colour (red, green, blue, yellow), matching the fill
        // sprite set below for that row.
        _barsCap = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE,  SPRITE.new_stat_fill_cap_red, "Element", 0f, -76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE,  SPRITE.new_stat_fill_cap_green, "Element", 0f, -26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE,  SPRITE.new_stat_fill_cap_blue, "Element", 0f, 26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE,  SPRITE.new_stat_fill_cap_yellow, "Element", 0f, 76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
        };
        i--;
        // Max fills also use the masked_bar asset, with the shared max sprite set below.
        _barsMax = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 0f, -76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 0f, -26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 0f, 26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 0f, 76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
        };
        // Max fills start at alpha 0 so the coloured fill shows until a value reaches its ceiling.
        foreach(KeyValuePair<string,Element> kvp in _barsMax)
        {
            kvp.Value.alpha = 0f;
        }
        foreach(KeyValuePair<string,Element> kvp in _barsMax)
        {
            kvp.Value.alpha = 0f;
        }

        // Every mask starts 0 wide so no fill shows before the first update. The first
        // SpriteRenderer under each masked_bar root gets its fill sprite: the stat's colour for
        // _bars, the shared max sprite for _barsMax. Mask height 34 is reused by every later
        // resize.
        _bars[_POWER].spriteMask.size = new Vector2(0f, 34);
        (_bars[_POWER].root.GetComponentInChildren<SpriteRenderer>() as SpriteRenderer).sprite = WMCloud.instance.assets.getSprite(SPRITE.new_stat_fill_red);

        _barsMax[_POWER].spriteMask.size = new Vector2(0f, 34);
        (_barsMax[_POWER].root.GetComponentInChildren<SpriteRenderer>() as SpriteRenderer).sprite = WMCloud.instance.assets.getSprite(SPRITE.new_stat_fill_max);

        _bars[_FINESSE].spriteMask.size = new Vector2(0f, 34);
        (_bars[_FINESSE].root.GetComponentInChildren<SpriteRenderer>() as SpriteRenderer).sprite = WMCloud.instance.assets.getSprite(SPRITE.new_stat_fill_green);

        _barsMax[_FINESSE].spriteMask.size = new Vector2(0f, 34);
        (_barsMax[_FINESSE].root.GetComponentInChildren<SpriteRenderer>() as SpriteRenderer).sprite = WMCloud.instance.assets.getSprite(SPRITE.new_stat_fill_max);

        _bars[_REACH].spriteMask.size = new Vector2(0f, 34);
        (_bars[_REACH].root.GetComponentInChildren<SpriteRenderer>() as SpriteRenderer).sprite = WMCloud.instance.assets.getSprite(SPRITE.new_stat_fill_blue);

        _barsMax[_REACH].spriteMask.size = new Vector2(0f, 34);
        (_barsMax[_REACH].root.GetComponentInChildren<SpriteRenderer>() as SpriteRenderer).sprite = WMCloud.instance.assets.getSprite(SPRITE.new_stat_fill_max);

        _bars[_ALLURE].spriteMask.size = new Vector2(0f, 34);
        (_bars[_ALLURE].root.GetComponentInChildren<SpriteRenderer>() as SpriteRenderer).sprite = WMCloud.instance.assets.getSprite(SPRITE.new_stat_fill_yellow);

        _barsMax[_ALLURE].spriteMask.size = new Vector2(0f, 34);
        (_barsMax[_ALLURE].root.GetComponentInChildren<SpriteRenderer>() as SpriteRenderer).sprite = WMCloud.instance.assets.getSprite(SPRITE.new_stat_fill_max);
        // Advances the counter by three before the max caps, leaving unused values between them
        // and the fills.
        i--;
        i--;
        i-= 1;

        // Caps for the max fill, hidden like the max fills until a value reaches its ceiling.
        _barsMaxCap = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_max_cap, "Element", 0f, -76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_max_cap, "Element", 0f, -26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_max_cap, "Element", 0f, 26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_max_cap, "Element", 0f, 76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
        };
        foreach(KeyValuePair<string,Element> kvp in _barsMaxCap)
        {
            kvp.Value.alpha = 0f;
        }

        i--;

        // Coloured tier-boundary markers, hidden at build. changeValues fades each one in when the
        // fill passes its boundary.
        _barsTier2OverCap = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_red, "Element", 95f, -76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_green, "Element", 95f, -26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_blue, "Element", 95f, 26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_yellow, "Element", 95f, 76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
        };
        foreach(KeyValuePair<string,Element> kvp in _barsTier2OverCap)
        {
            kvp.Value.alpha = 0f;
        }
        i--;
        _barsTier3OverCap = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_red, "Element", 190f, -76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_green, "Element", 190f, -26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_blue, "Element", 190f, 26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_yellow, "Element", 190f, 76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
        };
        foreach(KeyValuePair<string,Element> kvp in _barsTier3OverCap)
        {
            kvp.Value.alpha = 0f;
        }
        i--;
        _barsTier4OverCap = new Dictionary<string, Element>()
        {
            {_POWER,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_red, "Element", 285f, -76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_FINESSE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_green, "Element", 285f, -26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_REACH,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_blue, "Element", 285f, 26f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
            {_ALLURE,addElement(new Element(ASSET.NONE, SPRITE.new_stat_tier_marker_yellow, "Element", 285f, 76f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f))},
        };
        foreach(KeyValuePair<string,Element> kvp in _barsTier4OverCap)
        {
            kvp.Value.alpha = 0f;
        }
        i--;

        // The explanation container holds a half-transparent black block and four left-aligned
        // localized texts whose y offsets follow the four bar rows.
        _explanation = addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0f, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 0f));
        _explanation.addElement(new Element(ASSET.NONE, SPRITE.white_block, "Element", 188f, 3f, i, 0f, 0f, 0f, 1f, 38f, 20f, 0f, "Default", 1f)
            .setColor(0f,0f,0f,0.5f));
        _explanation.addElement(new TextLocalized("power_explain", FONT.NONE, TextAnchor.MiddleLeft, 0, 0f, 0, 27f, -72f, i));
        _explanation.addElement(new TextLocalized("finesse_explain", FONT.NONE, TextAnchor.MiddleLeft, 0, 0f, 0, 27f, -23f, i));
        _explanation.addElement(new TextLocalized("reach_explain", FONT.NONE, TextAnchor.MiddleLeft, 0, 0f, 0, 27f, 26f, i));
        _explanation.addElement(new TextLocalized("allure_explain", FONT.NONE, TextAnchor.MiddleLeft, 0, 0f, 0, 27f, 75f, i));
        i--;

        // Stat name labels sit on a coloured strip just left of the bars, each text at its row's y
        // offset.
        _labels = addElement(new Element(ASSET.NONE, SPRITE.new_stat_ui_color, "Element", -15f, 0f, i, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f));
        i--;
        _labels.addElement(new TextLocalized("power_short", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0f, 0, -4f, -72f, i));
        _labels.addElement(new TextLocalized("finesse_short", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0f, 0, -4f, -23f, i));
        _labels.addElement(new TextLocalized("reach_short", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0f, 0, -4f, 26f, i));
        _labels.addElement(new TextLocalized("allure_short", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0f, 0, -5f, 75f, i));
    }

    /// <summary>
    /// Sets all four rows to a weapon's stats with short bump-out tweens, or empties every row when
    /// pOverride is true, in which case pWeapon is not read. For each stat, bar is the current
    /// value and maxBar its ceiling, both on a 0 to 98 scale. The ceiling places the end cap and
    /// sizes and spreads the tier segments. The current value sets the mask width at once and moves
    /// the fill caps.
    /// </summary>
    public void changeValues(WeaponDef pWeapon, bool pOverride = false)
    {

        // On the first call only, an armed explanation fades in over 0.15 s, then fades out over
        // 0.5 s after a 1.75 s delay. The flag is cleared in the callback, so a later
        // toggleExplanation fades the overlay in rather than out.
        if(_firstChange)
        {
            if(_explanationShowing)
            {
                _tween.tween(_explanation, 0.15f, new Dictionary<string, float>(){{"alpha",1f}}, true, EASE.LINEAR, 0f).onComplete(()=>
                {
                    _explanationShowing = false;
                    _tween.tween(_explanation, 0.5f, new Dictionary<string, float>(){{"alpha",0f}}, true, EASE.LINEAR, 1.75f);
                });
            }
            _firstChange = false;
        }

        // Bar tweens take 0.125 s with no delay. Marker fades use their own 0.25 s time and a 0.01
        // s delay.
        float animationTime = 0.125f;
        EASE easeType = EASE.EASE_BUMP_OUT;
        float delay = 0f;
        float overTime = 0.25f;
        EASE overEaseType = EASE.EASE;
        float overDelay = 0.01f;
        string stat = string.Empty;
        int bar = 0;
        int maxBar = 0;
        // maxVal 98 is the top of the bar scale, and the cap is hidden at or above it. barModifier
        // 3 is added to both the stat and the all-time largest value before dividing.
        int maxVal = 98;
        int barModifier = 3;
        for(int i = 1; i <= 4; i++)
        {
            if(!pOverride)
            {
                switch (i)
                {
                    case 1:
                        stat = _POWER;
                        // The current value and the ceiling are each offset by barModifier,
                        // divided by the offset all-time largest value, scaled by maxVal, then
                        // floored to an int percentage.
                        bar = Mathf.FloorToInt((barModifier + pWeapon.getPower()) / (barModifier + ConstantsApp.LARGEST_POWER_ALLTIME) * maxVal);
                        maxBar = Mathf.FloorToInt((barModifier + pWeapon.getPowerMax()) / (barModifier + ConstantsApp.LARGEST_POWER_ALLTIME) * maxVal);
                        break;
                    case 2:
                        stat = _FINESSE;
                        bar = Mathf.FloorToInt((barModifier + pWeapon.getFinesse()) / (barModifier + ConstantsApp.LARGEST_FINESSE_ALLTIME) * maxVal);
                        maxBar = Mathf.FloorToInt((barModifier + pWeapon.getFinesseMax()) / (barModifier + ConstantsApp.LARGEST_FINESSE_ALLTIME) * maxVal);
                        break;
                    case 3:
                        stat = _REACH;
                        bar = Mathf.FloorToInt((barModifier + pWeapon.getReach()) / (barModifier + ConstantsApp.LARGEST_REACH_ALLTIME) * maxVal);
                        maxBar = Mathf.FloorToInt((barModifier + pWeapon.getReachMax()) / (barModifier + ConstantsApp.LARGEST_REACH_ALLTIME) * maxVal);
                        break;
                    case 4:
                        stat = _ALLURE;
                        bar = Mathf.FloorToInt((barModifier + pWeapon.getAllure()) / (barModifier + ConstantsApp.LARGEST_ALLURE_ALLTIME) * maxVal);
                        maxBar = Mathf.FloorToInt((barModifier + pWeapon.getAllureMax()) / (barModifier + ConstantsApp.LARGEST_ALLURE_ALLTIME) * maxVal);
                        break;
                }
            }
            else
            {
                switch (i)
                {
                    case 1:
                        stat = _POWER;
                        break;
                    case 2:
                        stat = _FINESSE;
                        break;
                    case 3:
                        stat = _REACH;
                        break;
                    case 4:
                        stat = _ALLURE;
                        break;
                }
                // Override empties the row with bar 0 and maxBar 1. The cap moves to x 3.8 and
                // each tier segment shrinks to scaleX 0.0135 or less.
                bar = 0;
                maxBar = 1;
            }

            // The end cap is hidden when the ceiling is at or above maxVal and shown otherwise,
            // rechecked on every call.
            if(maxBar >= maxVal)
            {
                _caps[stat].visible = false;
            }
            else
            {
                _caps[stat].visible = true;
            }

            // The cap's x is the ceiling as a fraction of _barWidth, so maxBar 80 gives 304.
            _tween.tween(_caps[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)}}, false, easeType, delay);

            // Each tier segment is scaled to a quarter of the ceiling plus a small overlap (0.011
            // or 0.01). For maxBar 80 that gives scaleX 0.211 for tiers 1 and 2.
            _tween.tween(_barsTier1Back[stat], animationTime, new Dictionary<string, float>(){{"scaleX", (maxBar/4f/100f)+0.011f}}, false, easeType, delay);

            _tween.tween(_barsTier2Back[stat], animationTime, new Dictionary<string, float>(){{"scaleX", (maxBar/4f/100f)+0.011f}}, false, easeType, delay);
            // The tier 2, 3 and 4 segments and their neutral and coloured markers move to 0.75,
            // 0.5 and 0.25 of the cap's x. For maxBar 80 that is 228, 152 and 76.
            _tween.tween(_barsTier2Back[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.75f}}, false, easeType, delay);
            _tween.tween(_barsTier2BackCap[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.75f}}, false, easeType, delay);
            _tween.tween(_barsTier2OverCap[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.75f}}, false, easeType, delay);

            _tween.tween(_barsTier3Back[stat], animationTime, new Dictionary<string, float>(){{"scaleX", (maxBar/4f/100f)+0.01f}}, false, easeType, delay);
            _tween.tween(_barsTier3Back[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.5f}}, false, easeType, delay);
            _tween.tween(_barsTier3BackCap[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.5f}}, false, easeType, delay);
            _tween.tween(_barsTier3OverCap[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.5f}}, false, easeType, delay);

            _tween.tween(_barsTier4Back[stat], animationTime, new Dictionary<string, float>(){{"scaleX", (maxBar/4f/100f)+0.01f}}, false, easeType, delay);
            _tween.tween(_barsTier4Back[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.25f}}, false, easeType, delay);
            _tween.tween(_barsTier4BackCap[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.25f}}, false, easeType, delay);
            _tween.tween(_barsTier4OverCap[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)*0.25f}}, false, easeType, delay);

            // Fill masks are resized at once, not tweened, while the fill caps tween to the same
            // x.
            _bars[stat].spriteMask.size = new Vector2(((bar/100f)*_barWidth), 34);
            _barsMax[stat].spriteMask.size = new Vector2(((bar/100f)*_barWidth), 34);

            _tween.tween(_barsCap[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (bar/100f)}}, false, easeType, delay);
            _tween.tween(_barsMaxCap[stat].pos, animationTime, new Dictionary<string, float>(){{"x", _barWidth * (bar/100f)}}, false, easeType, delay);

            // A coloured marker fades in when the fill end passes 0.73, 0.48 or 0.23 of the cap's
            // x, just short of the 0.75, 0.5 and 0.25 marker points, and fades out when the fill
            // falls below. The alpha checks stop repeat tweens. With maxBar 80 the tier 2
            // threshold is 221.92: bar 60 (x 228) shows the marker and bar 58 (x 220.4) hides it.
            // A value equal to its ceiling never fades markers in.
            if(_barWidth * (bar/100f) > _barWidth * (maxBar/100f)*0.73f && _barsTier2OverCap[stat].alpha < 1f && bar != maxBar)
            {
                _tween.tween(_barsTier2OverCap[stat], overTime, new Dictionary<string, float>(){{"alpha",1f}}, false, overEaseType, overDelay);
            }
            else if(_barWidth * (bar/100f) < _barWidth * (maxBar/100f)*0.73f && _barsTier2OverCap[stat].alpha > 0f)
            {
                _tween.tween(_barsTier2OverCap[stat], overTime, new Dictionary<string, float>(){{"alpha",0f}}, false, overEaseType, overDelay);
            }

            if(_barWidth * (bar/100f) > _barWidth * (maxBar/100f)*0.48f && _barsTier3OverCap[stat].alpha < 1f && bar != maxBar)
            {
                _tween.tween(_barsTier3OverCap[stat], overTime, new Dictionary<string, float>(){{"alpha",1f}}, false, overEaseType, overDelay);
            }
            else if(_barWidth * (bar/100f) < _barWidth * (maxBar/100f)*0.48f && _barsTier3OverCap[stat].alpha > 0f)
            {
                _tween.tween(_barsTier3OverCap[stat], overTime, new Dictionary<string, float>(){{"alpha",0f}}, false, overEaseType, overDelay);
            }

            if(_barWidth * (bar/100f) > _barWidth * (maxBar/100f)*0.23f && _barsTier4OverCap[stat].alpha < 1f && bar != maxBar)
            {
                _tween.tween(_barsTier4OverCap[stat], overTime, new Dictionary<string, float>(){{"alpha",1f}}, false, overEaseType, overDelay);
            }
            else if(_barWidth * (bar/100f) < _barWidth * (maxBar/100f)*0.23f && _barsTier4OverCap[stat].alpha > 0f)
            {
                _tween.tween(_barsTier4OverCap[stat], overTime, new Dictionary<string, float>(){{"alpha",0f}}, false, overEaseType, overDelay);
            }

            // At the ceiling, the row swaps to the max fill and its cap and clears all coloured
            // markers at once. Below the ceiling, the coloured fill and cap return. The alpha
            // checks make each swap run only on a change of state. Markers are left for the
            // threshold tweens above to restore.
            if(bar == maxBar && _barsMax[stat].alpha <= 0f)
            {
                _bars[stat].alpha = 0f;
                _barsCap[stat].alpha = 0f;
                _barsMax[stat].alpha = 1f;
                _barsMaxCap[stat].alpha = 1f;
                _barsTier2OverCap[stat].alpha = 0f;
                _barsTier3OverCap[stat].alpha = 0f;
                _barsTier4OverCap[stat].alpha = 0f;
            }
            else if(bar != maxBar && _barsMax[stat].alpha >= 1f)
            {
                _bars[stat].alpha = 1f;
                _barsCap[stat].alpha = 1f;
                _barsMax[stat].alpha = 0f;
                _barsMaxCap[stat].alpha = 0f;
            }
        }
    }

    /// <summary>
    /// Animates each stat's fill from its old value to a new one, with a per-stat maximum deciding
    /// the end cap and the max look. Values use the same offset of 3 and scale of 98 as
    /// changeValues: bar is the start, maxBar the target and barMax the stat's own maximum. Only
    /// the fills, their masks and the fill caps move; tier segments and markers stay where
    /// changeValues put them.
    /// </summary>
    public void upgradeValues(int pPower, int pPowerTo, int pPowerMax, int pFinesse, int pFinesseTo, int pFinesseMax,
        int pReach, int pReachTo, int pReachMax, int pAllure, int pAllureTo, int pAllureMax)
    {
        // bigDifference ends as the largest positive rise among the four stats, or stays 0 if none
        // rises.
        float bigDifference = 0f;

        if(pPowerTo - pPower > bigDifference)
        {
            bigDifference = pPowerTo - pPower;
        }
        if(pFinesseTo - pFinesse > bigDifference)
        {
            bigDifference = pFinesseTo - pFinesse;
        }
        if(pReachTo - pReach > bigDifference)
        {
            bigDifference = pReachTo - pReach;
        }
        if(pAllureTo - pAllure > bigDifference)
        {
            bigDifference = pAllureTo - pAllure;
        }

        // Each row's duration is its rise relative to the largest rise, times 2 s, plus 0.25 s.
        // The largest rise takes 2.25 s and a rise half as large takes 1.25 s.
        float[] times = new float[4];

        EASE easeType = EASE.EASE_OUT;
        float delay = 0f;
        string stat = string.Empty;
        int bar = 0;
        int maxBar = 0;
        int barMax = 0;
        int barModifier = 3;
        int maxVal = 98;
        for(int i = 1; i <= 4; i++)
        {
            switch (i)
            {
                case 1:
                    stat = _POWER;
                    bar = Mathf.FloorToInt((barModifier + pPower) / (barModifier + ConstantsApp.LARGEST_POWER_ALLTIME) * maxVal);
                    maxBar = Mathf.FloorToInt((barModifier + pPowerTo) / (barModifier + ConstantsApp.LARGEST_POWER_ALLTIME) * maxVal);
                    barMax = Mathf.FloorToInt((barModifier + pPowerMax) / (barModifier + ConstantsApp.LARGEST_POWER_ALLTIME) * maxVal);
                    times[0] = (((pPowerTo - pPower)/bigDifference)*2f)+0.25f;
                    break;
                case 2:
                    stat = _FINESSE;
                    bar = Mathf.FloorToInt((barModifier + pFinesse) / (barModifier + ConstantsApp.LARGEST_FINESSE_ALLTIME) * maxVal);
                    maxBar = Mathf.FloorToInt((barModifier + pFinesseTo) / (barModifier + ConstantsApp.LARGEST_FINESSE_ALLTIME) * maxVal);
                    barMax = Mathf.FloorToInt((barModifier + pFinesseMax) / (barModifier + ConstantsApp.LARGEST_FINESSE_ALLTIME) * maxVal);
                    times[1] = (((pFinesseTo - pFinesse)/bigDifference)*2f)+0.25f;
                    break;
                case 3:
                    stat = _REACH;
                    bar = Mathf.FloorToInt((barModifier + pReach) / (barModifier + ConstantsApp.LARGEST_REACH_ALLTIME) * maxVal);
                    maxBar = Mathf.FloorToInt((barModifier + pReachTo) / (barModifier + ConstantsApp.LARGEST_REACH_ALLTIME) * maxVal);
                    barMax = Mathf.FloorToInt((barModifier + pReachMax) / (barModifier + ConstantsApp.LARGEST_REACH_ALLTIME) * maxVal);
                    times[2] = (((pReachTo - pReach)/bigDifference)*2f)+0.25f;
                    break;
                case 4:
                    stat = _ALLURE;
                    bar = Mathf.FloorToInt((barModifier + pAllure) / (barModifier + ConstantsApp.LARGEST_ALLURE_ALLTIME) * maxVal);
                    maxBar = Mathf.FloorToInt((barModifier + pAllureTo) / (barModifier + ConstantsApp.LARGEST_ALLURE_ALLTIME) * maxVal);
                    barMax = Mathf.FloorToInt((barModifier + pAllureMax) / (barModifier + ConstantsApp.LARGEST_ALLURE_ALLTIME) * maxVal);
                    times[3] = (((pAllureTo - pAllure)/bigDifference)*2f)+0.25f;
                    break;
            }

            // Cap visibility here follows the stat's absolute maximum, not the upgrade target.
            if(barMax >= maxVal)
            {
                _caps[stat].visible = false;
            }
            else
            {
                _caps[stat].visible = true;
            }

            // Rows whose start and target match get no tween and no change in look.
            if(bar != maxBar)
            {
                switch (stat)
                {
                    case _POWER:
                        // The backing field is set to the start fraction without resizing the
                        // masks. The public property is then tweened to the target fraction under
                        // a per-stat id. The masks only change when the property setter runs.
                        _powerBarScale = bar/100f;
                        _tween.tween(this, times[i-1], new Dictionary<string, float>(){{"powerBarScale", maxBar/100f}}, true, easeType, delay, "pow");
                        break;
                    case _FINESSE:
                        _finesseBarScale = bar/100f;
                        _tween.tween(this, times[i-1], new Dictionary<string, float>(){{"finesseBarScale", maxBar/100f}}, true, easeType, delay, "fin");
                        break;
                    case _REACH:
                        _reachBarScale = bar/100f;
                        _tween.tween(this, times[i-1], new Dictionary<string, float>(){{"reachBarScale", maxBar/100f}}, true, easeType, delay, "rea");
                        break;
                    case _ALLURE:
                        _allureBarScale = bar/100f;
                        _tween.tween(this, times[i-1], new Dictionary<string, float>(){{"allureBarScale", maxBar/100f}}, true, easeType, delay, "all");
                        break;
                }

                // Both fill caps tween to the target x with the row's duration and ease, under ids
                // built from the loop index.
                _tween.tween(_barsCap[stat].pos, times[i-1], new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)}}, false, easeType, delay, "maxMove" + i.ToString());
                _tween.tween(_barsMaxCap[stat].pos, times[i-1], new Dictionary<string, float>(){{"x", _barWidth * (maxBar/100f)}}, false, easeType, delay, "mcapMove" + i.ToString());


                // When the target equals the stat's maximum, the max fill and cap show at once,
                // before the tweens finish, and the coloured markers are cleared.
                if(maxBar == barMax)
                {
                    _bars[stat].alpha = 0f;
                    _barsCap[stat].alpha = 0f;
                    _barsMax[stat].alpha = 1f;
                    _barsMaxCap[stat].alpha = 1f;
                    _barsTier2OverCap[stat].alpha = 0f;
                    _barsTier3OverCap[stat].alpha = 0f;
                    _barsTier4OverCap[stat].alpha = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Flips the explanation overlay with a 0.15 s linear fade, in or out. The new state is
    /// recorded immediately, so repeated calls alternate even while a fade is still running.
    /// </summary>
    public void toggleExplanation()
    {
        if(!_explanationShowing)
        {
            _tween.tween(_explanation, 0.15f, new Dictionary<string, float>(){{"alpha",1f}}, true, EASE.LINEAR, 0f);
            _explanationShowing = true;
        }
        else
        {
            _tween.tween(_explanation, 0.15f, new Dictionary<string, float>(){{"alpha",0f}}, true, EASE.LINEAR, 0f);
            _explanationShowing = false;
        }
    }
}
