/*
 * Base for HUD displays. The constructor calls _buildDisplay() and then _refresh(). UPDATE_DISPLAY
 * events run _refresh() again when their "value" matches the cloud key from _updateValue() and the
 * display is not locked.
 */
using UnityEngine;

public class DisplayBase : Element
{
    /// <summary>
    /// ASSETS
    /// </summary>

    protected bool                                      _locked;
    protected WMTweener                                 _tween;

    /// <summary>
    ///  INHERITED METHODS
    /// </summary>
	public DisplayBase(WMTweener tween, ASSET asset = ASSET.NONE, SPRITE sprite = SPRITE.NONE, string id = "DisplayBase", float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1f, float scaleX = 0, float scaleY = 0, float scaleZ = 0) : base(asset, sprite, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ)
    {
        _locked                 = false;
        _tween                  = tween;

        // These virtual calls run inside the base constructor, before any subclass constructor
        // body, so fields set only in those bodies still hold default values.
        _buildDisplay();
        _refresh();
    }

    protected virtual void _buildDisplay()
    {
    }

    public override void dispose()
    {
        _tween                  = null;

        base.dispose();
    }

    protected virtual CLOUD _updateValue()
    {
        // Default key for subclasses that do not override it.
        return CLOUD.INT_LEVEL_SCORE;
    }

    protected override void _addEventListeners()
    {
        base._addEventListeners();
        WMCloud.instance.dispatcher.addEventListener(EVENT.UPDATE_DISPLAY, _onEventUpdateDisplay);
    }

    protected override void _removeEventListeners()
    {
        base._removeEventListeners();
        WMCloud.instance.dispatcher.removeEventListener(EVENT.UPDATE_DISPLAY, _onEventUpdateDisplay);
    }

    protected void _onEventUpdateDisplay(WMEvent pEvent)
    {
        // While the display is locked, matching events are dropped, not queued, so unlocking does
        // not replay the missed refreshes.
        if (_locked == true)
            return;

        if (pEvent.data.getInt("value") == (int)_updateValue())
        {
            _refresh();
        }        
    }

    protected virtual void _refresh()
    {
    }

    public void doLock()
    {
        _locked                 = true;
    }

    public void doUnlock()
    {
        _locked                 = false;
    }
}
