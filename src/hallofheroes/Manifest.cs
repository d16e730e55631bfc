/*
 * Holds the manifest's enum-keyed tables and answers lookups with a fallback value rather than
 * throwing on a missing key.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class WMManifest
{
	private Dictionary<ASSET, string> _paths;
	private Dictionary<ANIM, string> _anim;
	/// <summary>
	/// Fonts map to an ASSET key, which getPath then turns into a path.
	/// </summary>
	private Dictionary<FONT, ASSET> _fonts;
	private Dictionary<SOUND, string> _sounds;
	private Dictionary<SPRITE, SpriteIndex> _sprites;
	private Dictionary<SOUND_FOLDER, SOUND[]> _soundfolders;

	// Look-ups; what the manifest does not list reads as empty
	public string getPath(ASSET pAsset)
	{
		string path;
		return _paths.TryGetValue(pAsset, out path) ? path : string.Empty;
	}

	public string getAnimation(ANIM pAnim)
	{
		string name;
		return _anim.TryGetValue(pAnim, out name) ? name : string.Empty;
	}

	public ASSET getFont(FONT pFont)
	{
		ASSET asset;
		// ASSET.NONE marks a font the manifest does not list.
		return _fonts.TryGetValue(pFont, out asset) ? asset : ASSET.NONE;
	}

	public string getSound(SOUND pSound)
	{
		string path;
		return _sounds.TryGetValue(pSound, out path) ? path : string.Empty;
	}

	public SpriteIndex getSprite(SPRITE pSprite)
	{
		SpriteIndex index;
		// Unlisted sprites yield null, so callers must check before use.
		return _sprites.TryGetValue(pSprite, out index) ? index : null;
	}
}
