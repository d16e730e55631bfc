using UnityEngine;
using System.Collections.Generic;

public partial class WMManifest
{
	private Dictionary<ASSET, string> _paths;
	private Dictionary<ANIM, string> _anim;
	private Dictionary<FONT, ASSET> _fonts;
	private Dictionary<SOUND, string> _sounds;
	private Dictionary<SPRITE, SpriteIndex> _sprites;
	private Dictionary<SOUND_FOLDER, SOUND[]> _soundfolders;
}
