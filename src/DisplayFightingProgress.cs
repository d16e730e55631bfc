/*
 * Shows distance progress as a fill bar and a player marker, scaled by WMCloud's FLOAT_DISTANCE
 * divided by FLOAT_DISTANCE_MAX. A start marker, an end marker and three quarter markers line the
 * bar, and each quarter's glow can be lit as progress passes it. The bar width comes from the
 * frame sprite and is exposed through barWidth.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisplayFightingProgress : DisplayBase
{
	private float _displayProgress;
	
	private float _barWidth;
	private Element _playerBar;
	private Element _playerMarker;
	
	private List<Element> _quarterMarkers;
	private List<Element> _quarterHighlights;
	
	public DisplayFightingProgress(WMTweener pTween, float pX, float pY) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayFightingProgress", pX, pY)
	{
	}

	protected override void _buildDisplay()
	{
		_root.layer = 8;
		
		_displayProgress = WMCloud.instance.getInt(_updateValue());
		
		Element barFrame = addElement(new Element(ASSET.NONE, SPRITE.ui_distance_bar_frame));
		
		// The frame's sprite width sets the marker spacing and the player marker's travel. Marker
		// i sits at barWidth/4·i, so a 400-wide frame places the markers at 0, 100, 200, 300 and
		// 400.
		_barWidth = barFrame.spriteWidth;
		_playerBar = addElement(new Element(ASSET.NONE, SPRITE.ui_distance_bar_fill, "Element", 0, 0, -2));
		
		_quarterMarkers = new List<Element>();
		_quarterHighlights = new List<Element>();
		for(int i = 0; i < 5; i++)
		{
			SPRITE sprite = SPRITE.ui_distance_marker_blank;
			switch(i)
			{
				case 0:
					sprite = SPRITE.ui_distance_start;
					break;
				
				case 1:
				case 2:
				case 3:
					sprite = SPRITE.ui_distance_marker_blank;
					break;
				
				case 4:
					sprite = SPRITE.ui_distance_end;
					break;
			}
			
			_quarterMarkers.Add(addElement(new Element(ASSET.NONE, sprite, "Element", _barWidth/4 * i, 0, -3)));
			if(i > 0 && i < 4)
			{
				// Only the three inner markers get a glow, so _quarterHighlights indices 0–2
				// belong to the 25%, 50% and 75% marks.
				_quarterHighlights.Add(addElement(new Element(ASSET.NONE, SPRITE.ui_distance_marker_glow, "Element", _barWidth/4 * i, 0, -4)));
				_quarterHighlights[_quarterHighlights.Count-1].alpha = 0;
			}
		}
		
		_playerMarker = addElement(new Element(ASSET.NONE, SPRITE.ui_distance_player, "Element", 0, 0, -5));
	}

	public override void dispose()
	{
		_playerBar = null;
		_playerMarker = null;
		if(_quarterMarkers != null)
		{
			for(int i = _quarterMarkers.Count - 1; i >= 0; i--)
			{
				_quarterMarkers[i].doDelete = true;
			}
			_quarterMarkers = null;
		}
		if(_quarterHighlights != null)
		{
			for(int i = _quarterHighlights.Count - 1; i >= 0; i--)
			{
				_quarterHighlights[i].doDelete = true;
			}
			_quarterHighlights = null;
		}
		
		base.dispose();
	}
	
	public float barWidth
	{
		get
		{
			return _barWidth;
		}
	}
	
	protected override void _refresh()
	{
		_displayProgress = WMCloud.instance.getFloat(_updateValue());
		
		float progress = _displayProgress / WMCloud.instance.getFloat(CLOUD.FLOAT_DISTANCE_MAX);
		
		// For example, a distance of 30 out of 120 gives progress 0.25: the fill's scaleX is 0.25
		// and the marker sits a quarter of the way along the bar.
		_playerBar.scaleX = progress;
		_playerMarker.pos.x = progress * _barWidth;
		
		// Each call lights only the highest glow reached. A lower glow is lit only if an earlier
		// call saw progress in its range, and nothing here turns a glow off.
		if(progress >= 0.75)
		{
			_quarterHighlights[2].alpha = 1;
			
		}
		else if(progress >= 0.5)
		{
			_quarterHighlights[1].alpha = 1;
		}
		else if(progress >= 0.25)
		{
			_quarterHighlights[0].alpha = 1;
		}
	}
	
	protected override CLOUD _updateValue()
	{
		return CLOUD.FLOAT_DISTANCE;
	}
}
