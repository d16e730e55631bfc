/*
 * Builds a title-and-description panel hung from two chains, which starts offscreen below and
 * drops in with a bounce. The state moves from WAITING to IN when tweenIn is called, then to IDLE
 * when the drop finishes, then to OUT on a pointer-down. In OUT the panel tweens back to y -610,
 * marks itself for deletion and calls the callback that was given to tweenIn. It listens for input
 * from construction onward, but ignores input outside IDLE and while the pointer is over the pause
 * button.
 */
using UnityEngine;

public class ChainsPanel : Element
{
	private WMTweener _tween;
	
	private CHAINS_PANEL_STATE _state;
	
	private TextElement _textTitle;
	
	/// <summary>
	/// This holds the callback from tweenIn, but it is stored only when the drop-in tween
	/// completes, so it stays null until then.
	/// </summary>
	private System.Action _closeFunc;
	
	public ChainsPanel(string pTextTitle, string pTextDesc, WMTweener pTween, float x = 0, float y = -610, float z = -500, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1,
		float scaleX = 0, float scaleY = 0, float scaleZ = 0)
		: base(ASSET.NONE, SPRITE.NONE, string.Empty, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ)
	{
		Debug.Log("creating thing. " + pTextTitle);
		
		this.setSortingLayer("Midground_8", true);
		
		this.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", -358, 0, 0, 0, 0, 80));
		this.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", 358, 0, 0, 0, 0, 100));
		this.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_frame, "Element", 0, 441, -1));
		
		_textTitle = this.addElement(new TextElement(pTextTitle, TextAnchor.MiddleCenter, 0, 0, 0, FONT.Butch_Sundance, string.Empty, 0, 384, -2)) as TextElement;
		
		this.addElement(new TextElement(pTextDesc, TextAnchor.UpperCenter, 0, 0, 563, FONT.Avenir_White, string.Empty, 0, 444, -2, 0, 0, 0, 0.75f));
		
		_tween = pTween;
		_state = CHAINS_PANEL_STATE.WAITING;
		
		_addEventListeners();
	}
	
	override public void dispose()
	{
		_tween = null;
		_textTitle = null;
		
		_closeFunc = null;
		
		base.dispose();
		
		// Unsubscribing from the global input event stops a disposed panel from reacting to input.
		_removeEventListeners();
	}
	
	public void tweenIn(System.Action pCloseFunc = null)
	{
		Debug.Log("tweenIn Panel");
		_state = CHAINS_PANEL_STATE.IN;
		// The panel enters IDLE and saves the callback inside onComplete, so an input during the
		// drop cannot close the panel early.
		_tween.tween(this, 1, new WMDictionary<string, float>(){ {"y", -20} }, true, EASE.EASE_BOUNCE_OUT).onComplete(delegate {
			_state = CHAINS_PANEL_STATE.IDLE;
			_closeFunc = pCloseFunc;
		});
	}
	
	protected override void _addEventListeners()
	{
		base._addEventListeners ();
		
		WMCloud.instance.input.inputEvent += _onEventInput;
	}
	
	protected override void _removeEventListeners()
	{
		base._removeEventListeners ();
		
		WMCloud.instance.input.inputEvent -= _onEventInput;
	}
	
	protected virtual void _onEventInput(INPUT_TYPE input, INPUT_PHASE phase, WMPointer pointer)
	{
		if (_state != CHAINS_PANEL_STATE.IDLE)
			return;
		
		if (WMCloud.instance.pauseButton != null && WMCloud.instance.pauseButton.containsInput)
			return;
		
		// A pointer-down anywhere on screen closes the panel; MOVE and UP phases are ignored.
		if (phase == INPUT_PHASE.DOWN)
			_close();
	}
	
	protected virtual void _close()
	{
		Debug.Log("close " + _textTitle);
		_state = CHAINS_PANEL_STATE.OUT;
		// The panel tweens back to the constructor's default y of -610; doDelete is set before the
		// close callback runs.
		_tween.tween(this, 1, new WMDictionary<string, float>(){ {"y", -610} }, true, EASE.EASE).onComplete(delegate {
			doDelete = true;
			
			if (_closeFunc != null)
				_closeFunc();
		});
	}
}
