/*
 * Turns screen fades, scene-load notices and particle spawns into events sent through WMCloud's
 * dispatcher. It also offers a direct particle request that calls a delegate registered from
 * outside. The spawn overloads differ only in whether an ASSET, SPRITE or ANIM is given; the
 * others are filled with NONE and everything goes through _dispatchTwoStageSpawnParticle. The
 * requestParticle overloads all funnel into the full one, which works only after ConstantsPool's
 * constructor has registered its delegate.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Constant Event
/// </summary>
public class ConstantsEvent : MonoBehaviour
{
	/// <summary>
	/// Set only through setSpawnParticleDelegate; each call replaces the previous delegate, and
	/// null is stored as given.
	/// </summary>
	private static SpawnParticleDelegate	_spawnParticleDelegate		= null;
	public static void setSpawnParticleDelegate(SpawnParticleDelegate pSpriteDelegate) {
		_spawnParticleDelegate = pSpriteDelegate;
	}

	/// <summary>
	/// pDelegate, possibly null, is passed on under the key "delegate".
	/// </summary>
	public static void fadeScreenOut (FadeDelegate pDelegate = null) {
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.BEGIN_FADE_OUT, "delegate", pDelegate));
	}

	public static void fadeScreenIn (FadeDelegate pDelegate = null) {
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.BEGIN_FADE_IN, "delegate", pDelegate));
	}

	/// <summary>
	/// The scene name travels under the key "name".
	/// </summary>
	public static void notifyLoadSceneComplete(string pLoadName) {
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.LOAD_SCENE_COMPLETE, "name", pLoadName));
	}

	/// <summary>
	/// Raises EVENT.LOAD_BAR_FINISHED with no keys.
	/// </summary>
	public static void notifyLoadBarCompelte() {
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.LOAD_BAR_FINISHED));
	}

	/// <summary>
	/// Defaults are a z of -150, a scale of 1, and per-axis scales and rotations of 0. The screen
	/// and world families differ only in the event they send.
	/// </summary>
	public static void spawnScreenFightingParticle(TYPE_PARTICLE pParticle, ASSET pAsset, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		_dispatchTwoStageSpawnParticle(EVENT.SPAWN_SCREEN_FIGHTING_PARTICLE, pParticle, SPRITE.NONE, ANIM.NONE, pAsset, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	public static void spawnScreenFightingParticle(TYPE_PARTICLE pParticle, SPRITE pSprite, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		_dispatchTwoStageSpawnParticle(EVENT.SPAWN_SCREEN_FIGHTING_PARTICLE, pParticle, pSprite, ANIM.NONE, ASSET.NONE, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	public static void spawnScreenFightingParticle(TYPE_PARTICLE pParticle, ANIM pAnim, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		_dispatchTwoStageSpawnParticle(EVENT.SPAWN_SCREEN_FIGHTING_PARTICLE, pParticle, SPRITE.NONE, pAnim, ASSET.NONE, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	public static void spawnWorldFightingParticle(TYPE_PARTICLE pParticle, ASSET pAsset, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		_dispatchTwoStageSpawnParticle(EVENT.SPAWN_WORLD_FIGHTING_PARTICLE, pParticle, SPRITE.NONE, ANIM.NONE, pAsset, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	public static void spawnWorldFightingParticle(TYPE_PARTICLE pParticle, SPRITE pSprite, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		_dispatchTwoStageSpawnParticle(EVENT.SPAWN_WORLD_FIGHTING_PARTICLE, pParticle, pSprite, ANIM.NONE, ASSET.NONE, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	/// <summary>
	/// Only the world family has an overload taking both a sprite and an animation.
	/// </summary>
	public static void spawnWorldFightingParticle(TYPE_PARTICLE pParticle, SPRITE pSprite, ANIM pAnim, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		_dispatchTwoStageSpawnParticle(EVENT.SPAWN_WORLD_FIGHTING_PARTICLE, pParticle, pSprite, pAnim, ASSET.NONE, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	/// <summary>
	/// Every value is sent under a fixed string key ("type", "sprite", "anim", "asset", "x" through
	/// "rotZ"), so a key renamed here no longer matches anything that reads the old name.
	/// </summary>
	private static void _dispatchTwoStageSpawnParticle(EVENT pEvent, TYPE_PARTICLE pParticle, SPRITE pSprite, ANIM pAnim, ASSET pAsset, float pX, float pY, float pZ, float pScale, float pScaleX, float pScaleY, float pScaleZ, float pRotX, float pRotY, float pRotZ) {
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(pEvent, "type", pParticle, "sprite", pSprite, "anim", pAnim, "asset", pAsset, "x", pX, "y", pY, "z", pZ, "scale", pScale, "scaleX", pScaleX, "scaleY", pScaleY, "scaleZ", pScaleZ, "rotX", pRotX, "rotY", pRotY, "rotZ", pRotZ));
	}

	/// <summary>
	/// Sprite and animation are NONE, and ConstantsPool picks the pool class from the asset.
	/// </summary>
	public static ParticleBase requestParticle(WMTweener pTween, TYPE_PARTICLE pParticle, ASSET pAsset, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		return requestParticle(pTween, pParticle, SPRITE.NONE, ANIM.NONE, pAsset, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	/// <summary>
	/// Passing ASSET.NONE makes ConstantsPool hand out a ParticleSprite.
	/// </summary>
	public static ParticleBase requestParticle(WMTweener pTween, TYPE_PARTICLE pParticle, SPRITE pSprite, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		return requestParticle(pTween, pParticle, pSprite, ANIM.NONE, ASSET.NONE, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	public static ParticleBase requestParticle(WMTweener pTween, TYPE_PARTICLE pParticle, ANIM pAnim, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 0, float pScaleY = 0, float pScaleZ = 0, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		// Also passes ASSET.NONE, so animated particles come from the same ParticleSprite pool.
		return requestParticle(pTween, pParticle, SPRITE.NONE, pAnim, ASSET.NONE, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}

	/// <summary>
	/// The shorter overloads default scaleX, scaleY and scaleZ to 0 and pass that on, so the
	/// defaults of 1 here apply only when this overload is called directly without them.
	/// </summary>
	public static ParticleBase requestParticle(WMTweener pTween, TYPE_PARTICLE pParticle, SPRITE pSprite, ANIM pAnim, ASSET pAsset, float pX = 0, float pY = 0, float pZ = -150, float pScale = 1, float pScaleX = 1, float pScaleY = 1, float pScaleZ = 1, float pRotX = 0, float pRotY = 0, float pRotZ = 0) {
		// Returns null when no delegate is registered, for example before ConstantsPool.instance
		// is first read, so callers must expect null.
		if(_spawnParticleDelegate == null) {
			Debug.Log("[ConstantsEvent](spawnParticle) Particle Spawn delegate is null, not sure how this happened? Can't spawn particle '"+pParticle.ToString()+"'");
			return null;
		}
		// Synchronous: the particle comes straight back from the registered delegate, whereas the
		// spawn methods only raise an event.
		return _spawnParticleDelegate(pTween, pParticle, pSprite, pAnim, pAsset, pX, pY, pZ, pScale, pScaleX, pScaleY, pScaleZ, pRotX, pRotY, pRotZ);
	}
}
