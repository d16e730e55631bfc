/*
 * Loads UI strings from an XML resource picked by language, keyed by string id, each with a font,
 * scale, offsets and text. The constructor only picks the language data; _data stays null until
 * init or forceNewLanguage parses a file, so getTranslationData must not be called before that.
 * Every language currently falls back to the English file. forceLanguage swaps the language and
 * parses again, and forceNewLanguage also broadcasts UPDATE_TEXT so shown text can refresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using UnityEngine;

public class WMLanguageData
{
	public SUPPORTED_LANGUAGE language;
	public string translationXml;

	public WMLanguageData(SUPPORTED_LANGUAGE pLanguage, string pTranslationXml)
	{
		language = pLanguage;
		translationXml = pTranslationXml;
	}
}

public class WMLocalization
{
	SystemLanguage 							_systemLanguage		= SystemLanguage.Unknown;

	WMLanguageData							_language			= null;

	Dictionary<string, WMLocalizedData>		_data				= null;
	
	public WMLocalization()
	{
		_systemLanguage = Application.systemLanguage;
		
		_buildLanguageFromSystemLanguage(_systemLanguage);		
	}

	public SystemLanguage getLanguage()
	{
		return _systemLanguage;
	}

	/// <summary>
	/// Does nothing if the language is unchanged; otherwise it rebuilds the language data and
	/// parses the file again through init.
	/// </summary>
	public void forceLanguage(SystemLanguage language)
	{
		if (_systemLanguage == language)
		{
			return;
		}
		
		_systemLanguage = language;
		
		_buildLanguageFromSystemLanguage(_systemLanguage);

		init();
	}

	void _buildLanguageFromSystemLanguage(SystemLanguage language)
	{	
		switch (language)
		{
		case SystemLanguage.English:
			_buildLanguage(SUPPORTED_LANGUAGE.ENGLISH, "translation_en");
			break;
		default:
			Debug.Log("[WMLocalization](new) Unhandled language '" + Application.systemLanguage.ToString() + "' defaulting to English.");

			_buildLanguage(SUPPORTED_LANGUAGE.ENGLISH, "translation_en");
			break;
		}
	}
	
	/// <summary>
	/// Returns an empty string for every language; only the log differs.
	/// </summary>
	public string getSuffix()
	{
		switch (_systemLanguage)
		{
		case SystemLanguage.English:
			return string.Empty;
		default:
			Debug.Log("[WMLocalization](getSoundContainerByLanguage) Unhandled language '" + Application.systemLanguage.ToString() + "' defaulting to English.");
			return string.Empty;
		}
	}

	/// <summary>
	/// Every value, "english" included, loads translation_en. _language and _systemLanguage are
	/// left as they were.
	/// </summary>
	public void forceNewLanguage(string lang)
	{		
		string translationXml = "translation_en";

		switch(lang)
		{
		case "english":
			translationXml = "translation_en";
			break;
		default:
			translationXml = "translation_en";
			break;
		}
		
		_parseTranslationXml(translationXml);

		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.UPDATE_TEXT));
	}
	
	public void init()
	{
		_parseTranslationXml(this._language.translationXml);
	}
	
	/// <summary>
	/// A missing id is logged and gives null, so callers must check the result.
	/// </summary>
	public WMLocalizedData getTranslationData(string pId)
	{
		if (!_data.ContainsKey(pId))
		{
			Debug.Log("[WMLocalization](getTranslationData) No data exists for id '" + pId + "'");
			return null;
		}
		
		return _data[pId];
	}
	
	/// <summary>
	/// Falls back to pFont when the id is missing or its entry has font NONE.
	/// </summary>
	public FONT getFontOrLocalizedFont(string pId, FONT pFont)
	{
		WMLocalizedData d = this.getTranslationData(pId);
		
		if (d == null)
		{
			return pFont;
		}
		
		if (d.font == FONT.NONE)
		{
			d = null;
			return pFont;
		}
		
		FONT translatedFont = d.font;
		
		d = null;
		return translatedFont;
	}
	
	/// <summary>
	/// Gives 1 for every language.
	/// </summary>
	public float getTextGlobalScaleMult()
	{
		switch (_systemLanguage)
		{
		default:
			break;
		}
		
		return 1.00f;
	}
	
	public FONT getFONTByLocale(FONT pFont)
	{
		return pFont;
	}
	
	void _buildLanguage(SUPPORTED_LANGUAGE pLanguage, string pTranslationXml)
	{
		_language = new WMLanguageData(pLanguage, pTranslationXml);
	}

	/// <summary>
	/// Replaces _data, so entries from the earlier file are dropped. The root must be
	/// &lt;strings&gt; with &lt;string&gt; children, each carrying id, fontName, fontScale, offsetX
	/// and offsetY. A missing attribute fails when it is dereferenced, and a repeated id throws
	/// from Dictionary.Add. Invariant culture makes "1.5" parse the same on any device locale.
	/// </summary>
	void _parseTranslationXml(string pXml)
	{
		_data = new Dictionary<string, WMLocalizedData>();
		
		XmlDocument xmlDoc = WMUtils.createXml(WMCloud.instance.assets.loadResourceText("Data/xml/" + pXml));
		
		XmlNodeList nodes = xmlDoc.SelectSingleNode("strings").SelectNodes("string");
		foreach (XmlNode node in nodes)
		{
			_data.Add(node.Attributes.GetNamedItem("id").InnerText, new WMLocalizedData(node.Attributes.GetNamedItem("fontName").InnerText, float.Parse(node.Attributes.GetNamedItem("fontScale").InnerText, CultureInfo.InvariantCulture), float.Parse(node.Attributes.GetNamedItem("offsetX").InnerText, CultureInfo.InvariantCulture), float.Parse(node.Attributes.GetNamedItem("offsetY").InnerText, CultureInfo.InvariantCulture), node.InnerText));
		}
	}
}

public class WMLocalizedData
{
	public FONT font;
	public float scale;
	public float offsetX;
	public float offsetY;
	public string data;

	/// <summary>
	/// A font name that isn't a FONT member becomes FONT.NONE, and each "&lt;br&gt;" in the text
	/// becomes a newline.
	/// </summary>
	public WMLocalizedData(string pFont, float pScale, float pOffsetX, float pOffsetY, string pData)
	{
		try
		{
			font = (FONT)Enum.Parse(typeof(FONT), pFont);
		}
		catch (ArgumentException)
		{
			font = FONT.NONE;
		}
			
		scale = pScale;
		offsetX = pOffsetX;
		offsetY = pOffsetY;
		
		data = pData;
		data = data.Replace("<br>", "\n");
	}
}
