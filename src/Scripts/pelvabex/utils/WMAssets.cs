using UnityEngine;
using System.Collections.Generic;

// The manifest's prefabs, sprites, fonts and animation names, text resources and level loading
public class WMAssets
{
	private WMManifest _manifest;
	private Dictionary<SPRITE, Sprite> _sprites;
	private AsyncOperation _loadOperation;
	private string _loadName;

	public WMAssets(WMManifest pManifest)
	{
		_manifest = pManifest;
		_sprites = new Dictionary<SPRITE, Sprite>();
		_loadName = string.Empty;
	}

	public GameObject getAsset(ASSET pAsset)
	{
		string path = _manifest.getPath(pAsset);
		Object prefab = path != string.Empty ? Resources.Load(path) : null;
		if (prefab == null)
		{
			Debug.Log("[WMAssets](getAsset) No prefab for '" + pAsset + "'");
			return new GameObject(pAsset.ToString());
		}
		return Object.Instantiate(prefab) as GameObject;
	}

	public Sprite getSprite(SPRITE pSprite)
	{
		Sprite sprite;
		if (_sprites.TryGetValue(pSprite, out sprite))
		{
			return sprite;
		}

		SpriteIndex index = _manifest.getSprite(pSprite);
		if (index == null)
		{
			Debug.Log("[WMAssets](getSprite) No sprite for '" + pSprite + "'");
			return null;
		}

		Sprite[] sheet = Resources.LoadAll<Sprite>(index.path);
		if (index.index < sheet.Length)
		{
			sprite = sheet[index.index];
		}
		else
		{
			// The sheet is not cut here (missing art): a copy of what the path gives, named for the sprite
			Sprite blank = Resources.Load<Sprite>(index.path);
			if (blank != null)
			{
				sprite = Object.Instantiate(blank);
				sprite.name = pSprite.ToString();
			}
		}

		_sprites.Add(pSprite, sprite);
		return sprite;
	}

	public ASSET getFontEnum(FONT pFont)
	{
		return _manifest.getFont(pFont);
	}

	public string getAnimationString(ANIM pAnim)
	{
		return _manifest.getAnimation(pAnim);
	}

	public string loadResourceText(string pPath)
	{
		TextAsset text = Resources.Load<TextAsset>(pPath);
		if (text == null)
		{
			Debug.Log("[WMAssets](loadResourceText) No text resource '" + pPath + "'");
			return string.Empty;
		}
		return text.text;
	}

	// The loader screen follows the progress and tells when the level is in (EVENT.LOAD_SCENE_COMPLETE with loadName)
	public void loadLevelAsync(string pName)
	{
		_loadName = pName;
		_loadOperation = Application.LoadLevelAsync(pName);
	}

	public string loadName()
	{
		return _loadName;
	}

	public float loadAsyncProgress()
	{
		if (_loadOperation == null || _loadOperation.isDone)
		{
			return 1f;
		}
		return _loadOperation.progress;
	}
}
