using UnityEngine;


public class DisplayOverworldEquippedWeaponStats : DisplayBase
{
    // display

	protected Element _display;
    protected Element _greenHighlight;
    protected Element _redHighlight;
	
	
	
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
