/*
 * Builds an Element from a font asset and draws its content through a tk2dTextMesh found on the
 * root or its children. The constructor hands the font's asset to the base with no sprite, then
 * applies the text and anchor; zero or empty optional arguments keep the mesh's own settings.
 * Setters change the mesh and then call Commit so the change takes effect. Colour goes to the text
 * mesh using the element's colour and multiplied alpha, replacing the sprite tinting of the base.
 */
using UnityEngine;

/**
 * Base class to handle all text operations and data
 */
public class TextElement : Element {
	
	protected tk2dTextMesh _text;

	private TextAnchor _anchor;

	public TextElement(string text,
		TextAnchor anchor = TextAnchor.MiddleCenter, 
		int sortingOrder = 0, 
		float lineSpacing = 0, 
		int wordWrap = 0, 
		FONT font = FONT.NONE,
		string id = "", 
		float x = 0, float y = 0, float z = 0, 
		float rotX = 0, float rotY = 0, float rotZ = 0, 
		float scale = 1, float scaleX = 0, float scaleY = 0, float scaleZ = 0,
		string layer = "")
	: base(WMCloud.instance.assets.getFontEnum(font), SPRITE.NONE, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ, layer)
	{
		_text = _root.GetComponentInChildren<tk2dTextMesh>() as tk2dTextMesh;
		
		if(_text == null){
			Debug.Log("[FontElement](new) No text in element '" + font + "'");
		}
		
		setText(text);
		setAnchor(anchor);
		if(sortingOrder!=0)setSortingOrder(sortingOrder);
		if(lineSpacing!=0) setLineSpacing(lineSpacing);
		if(wordWrap!=0) setWordWrapWidth(wordWrap);
		if(layer != string.Empty) setSortingLayer(layer);
	}
	
	public Bounds bounds { get { return _text.GetComponent<Renderer>().bounds; } }

	public void setAnchor(TextAnchor a){
		// Skips Commit when the anchor is unchanged or no mesh was found.
		if(_text == null || a == _text.anchor) return;
			
		_text.anchor = a;
		
		_text.Commit();
	}
	
	public virtual void setText(string pText){
		
		// Skipping unchanged text avoids a needless Commit; subclasses reuse this through
		// base.setText.
		if(_text == null || pText == _text.text) return;
		_text.text = pText;
		
		_text.Commit();
	}

	public virtual void replaceChar(string oldVal, string newVal){
		if(_text == null) return;
		_text.text = _text.text.Replace(oldVal, newVal);
		
		_text.Commit();
	}
	
	public void setWordWrapWidth(int pWidth){
		if(_text == null) return;
		// Formatting is switched on because the wrap width has no effect without it.
		_text.formatting = true;
		_text.wordWrapWidth = pWidth;
		
		_text.Commit();
	}
	
	public void setMaxCharLength(int charLength){
		if(_text == null) return;
		_text.maxChars = charLength;
		
		_text.Commit();
	}
	
	public void setSortingOrder(int pOrder){
		_text.SortingOrder = pOrder;
	}
	
	/// <summary>
	/// The layer is recorded only when a text mesh exists, and the root's SpriteRenderer is not
	/// touched.
	/// </summary>
	public override string setSortingLayer(string pLayer, bool setChildrenToo = true){
		if(_text != null){
			_text.SortingLayer = pLayer;
			_sortingLayer = pLayer;
		}

		if(setChildrenToo){
			foreach(Element e in _children){
				e.setSortingLayer(pLayer);
			}
		}

		return pLayer;
	}
	
	public void setLineSpacing(float pSpacing){
		_text.LineSpacing = pSpacing;
		
		_text.Commit();
	}
	
	/// <summary>
	/// The base is not called, so any sprite or sprite-mask children keep their colour.
	/// </summary>
	protected override void _applyColor(){
		if(_text != null){
			_text.color = new Color (_color.r, _color.g, _color.b, _multipliedAlpha);
		}
	}
}
