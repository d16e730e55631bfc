/*
 * Base for level lock icons. It builds a lock sprite (_display) for subclasses to add to, plus
 * green and red highlight overlays. The overlays are created with zero alpha and exposed so
 * callers can tint the icon by raising their alpha.
 */
using UnityEngine;


public class DisplayOverworldEquippedWeaponStats : DisplayBase
{
    // display

	protected Element _display;
    protected Element _greenHighlight;
    protected Element _redHighlight;
	
	
	
	public DisplayOverworldEquippedWeaponStats(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayOverworldEquippedWeaponStats", pX, pY, pZ)
	{
	}

	// dispose
	
	public override void dispose ()
	{
		base.dispose();
        _display = null;
        _greenHighlight = null;
        _redHighlight = null;
	}
	
	
	// display
	
	protected override void _buildDisplay ()
	{
		_root.layer = 8;
		_display = addElement<Element>(new Element(ASSET.NONE, SPRITE.level_lock_icon_1, "Element", 0, 0, -1));
		_greenHighlight = addElement<Element>(new Element(ASSET.NONE, SPRITE.level_lock_icon_highlight).setColor(0, 1, 0, 0));
		_redHighlight = addElement<Element>(new Element(ASSET.NONE, SPRITE.level_lock_icon_highlight).setColor(1, 0, 0, 0));
	}
    public Element greenHighlight
    {
        get { return _greenHighlight; }
    }
    public Element redHighlight
    {
        get { return _redHighlight; }
    }
}
