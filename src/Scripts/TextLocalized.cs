using UnityEngine;

/**
 * Creates a text element that localizes the content based on the
 * text localization id.
 * @version: 1.0
 */
public class TextLocalized : TextElement {

	// internal check to know if localization needs to localize the text again if 
	// it has been box placed (box uses `setText` for the replacement of the <box>
	// tag). With this the TextElement can set the text without localization
	private string _id;
	/// <summary>
	/// Field initializers run before the base constructor, so this is already true when
	/// TextElement's constructor calls setText with the localization id.
	/// </summary>
	private bool _localized = true; // also sets to the user expectation

	public TextLocalized(
		string localizationId,
		FONT font = FONT.NONE,
		TextAnchor anchor = TextAnchor.MiddleCenter, 
		int sortingOrder = 0, 
		float lineSpacing = 0, 
		int wordWrap = 0, 
		float x = 0, float y = 0, float z = 0, 
		float rotX = 0, float rotY = 0, float rotZ = 0, 
		float scale = 1, float scaleX = 0, float scaleY = 0, float scaleZ = 0,
		string layer = "")
	: base(localizationId, anchor, sortingOrder, lineSpacing, wordWrap, WMCloud.instance.localization.getFontOrLocalizedFont(localizationId, font), string.Empty,	x,y,z,rotX,rotY,rotZ,scale,scaleX,scaleY,scaleZ, layer )
	{
	}

	public void enableLocalization(){
		_localized = true;
	}

	public void disableLocalization(){
		_localized = false;
	}

	protected override void _addEventListeners(){
		base._addEventListeners();

		// Registered from the base constructor, so the listener exists before this class's
		// constructor body runs; dispose removes it.
		WMCloud.instance.dispatcher.addEventListener(EVENT.UPDATE_TEXT, _updateText);
	}

	protected override void _removeEventListeners(){
		base._removeEventListeners();

		WMCloud.instance.dispatcher.removeEventListener(EVENT.UPDATE_TEXT, _updateText);
	}

	private void _updateText(WMEvent pEvent){
		// Reapplies the stored key, so the text follows the current language whenever UPDATE_TEXT
		// is dispatched.
		setText(_id);
	}

	public override void setText(string pText){
		if(_text == null) return;
		// Stored before the branch. With localization off, _id holds the raw text, and re-enabling
		// localization then treats that text as a key.
		_id = pText;

		if (_localized) {
			WMLocalizedData ld = WMCloud.instance.localization.getTranslationData(_id);
			
			if(ld == null){
				// A missing translation shows the key with a "**_" prefix.
				_text.text = "**_" + _id;
			} else {
				string t = ld.data;
				t = t.Replace("<br>", "\n"); // add breakline if needed
				_text.text = t;
				
				// don't forget offset
				offsetX = ld.offsetX;
				// Offsets and scale go through the properties, so the element is marked dirty and
				// the next render applies them. Scale is the entry's scale times the global
				// multiplier. Example: 0.8 × 1.25 gives 1.
				offsetY = ld.offsetY;

				// and scale!
				scale = scaleX = scaleY = ld.scale * WMCloud.instance.localization.getTextGlobalScaleMult();
				_text.scale.Set(scaleX, scaleY, scaleZ);
			}

			ld = null;
			
			_text.Commit();
		} else {
			// call base function to set the text (used in _box)
			base.setText(pText);
		}
	}
}
