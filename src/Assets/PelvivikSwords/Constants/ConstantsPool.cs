/*
 * Pools particle objects in one CacheManager that holds a named cache per particle class.
 * Constructing the pool registers its caches and hands _requestParticle to ConstantsEvent as the
 * spawn delegate, and init then calls processFill. Each request picks a cache from the particle's
 * ASSET and initializes the element it gets.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
/// Constants Pool
/// </summary>
public class ConstantsPool : MonoBehaviour
{
	#region properties

	// singleton
	private static ConstantsPool __instance;
	public static ConstantsPool instance {
		get {
			// The cast to object skips UnityEngine.Object's overloaded ==, which reports a
			// MonoBehaviour made with new as null; without the cast, a new pool would be built on
			// every read.
			if((object)__instance == null) {
				__instance = new ConstantsPool();
			}
			return __instance;
		}
	}
	#endregion

	/// <summary>
	/// Until this runs, ConstantsEvent.requestParticle has no delegate and returns null, so
	/// instance must be read before any particles are requested.
	/// </summary>
	public ConstantsPool() {
		_cache = new CacheManager("ConstantsPool");

		// spawn pieces
		_cache.addCache<ParticleSprite>("ParticleSpriteCache", 50, 10, 50);
		_cache.addCache<ParticleEnemyPiece1>("ParticleEnemyPart1Cache", 10, 2, 5);
		_cache.addCache<ParticleEnemyPiece2>("ParticleEnemyPart2Cache", 10, 2, 5);
		_cache.addCache<ParticleEnemyPiece3>("ParticleEnemyPart3Cache", 10, 2, 5);
		_cache.addCache<ParticleEnemyPiece4>("ParticleEnemyPart4Cache", 10, 2, 5);
		_cache.addCache<ParticleEnemyHead>("ParticleEnemyHeadCache", 10, 2, 5);

		// barricade pieces
		_cache.addCache<ParticleBarricadeBarrel>("ParticleBarricadeBarrelCache", 10, 10, 5);
		_cache.addCache<ParticleBarricadePost1>("ParticleBarricadePost1Cache", 10, 10, 5);
		_cache.addCache<ParticleBarricadePost2>("ParticleBarricadePost2Cache", 10, 10, 5);
		_cache.addCache<ParticleBarricadePost3>("ParticleBarricadePost3Cache", 10, 10, 5);
		_cache.addCache<ParticleBarricadeRope>("ParticleBarricadeRopeCache", 10, 10, 5);

		// set delegate
		ConstantsEvent.setSpawnParticleDelegate(_requestParticle);
	}

	// initialize
	public void init() {
		// Caches are registered at construction, but processFill is only reached through this
		// call.
		_cache.processFill(0);
	}

	private CacheManager _cache;

	///////////////////////////////////////////////////////////////////
	// REQUESTING
	///////////////////////////////////////////////////////////////////
	private ParticleBase _requestParticle(WMTweener pTween, TYPE_PARTICLE pType, SPRITE pSprite, ANIM pAnim, ASSET pAsset, float x, float y, float z, float scale, float scaleX, float scaleY, float scaleZ, float rotX, float rotY, float rotZ) {
		// Only pAsset chooses the cache: ASSET.NONE gives a ParticleSprite whatever the sprite or
		// animation. The type, sprite and animation go to init unchanged.
		ParticleBase particle = null;
		switch(pAsset) {
		case ASSET.NONE 				: particle = _cache.requestElement<ParticleSprite>(); break;
		// enemy pieces
		case ASSET.Enemy_Part_1 		: particle = _cache.requestElement<ParticleEnemyPiece1>(); break;
		case ASSET.Enemy_Part_2 		: particle = _cache.requestElement<ParticleEnemyPiece2>(); break;
		case ASSET.Enemy_Part_3 		: particle = _cache.requestElement<ParticleEnemyPiece3>(); break;
		case ASSET.Enemy_Part_4 		: particle = _cache.requestElement<ParticleEnemyPiece4>(); break;
		case ASSET.Enemy_Head 			: particle = _cache.requestElement<ParticleEnemyHead>(); break;

		// barricade pieces
		case ASSET.Barricade_Barrel 	: particle = _cache.requestElement<ParticleBarricadeBarrel>(); break;
		case ASSET.Barricade_Post_1 	: particle = _cache.requestElement<ParticleBarricadePost1>(); break;
		case ASSET.Barricade_Post_2 	: particle = _cache.requestElement<ParticleBarricadePost2>(); break;
		case ASSET.Barricade_Post_3 	: particle = _cache.requestElement<ParticleBarricadePost3>(); break;
		case ASSET.Barricade_Rope	 	: particle = _cache.requestElement<ParticleBarricadeRope>(); break;

		// Assets without a cache are logged and return null without requesting anything.
		default:
			Debug.Log("[ConstantsPool](_requestParticle) Unhandled Pool - ASSET."+pAsset.ToString());
			return null;
		}

		// The asset is not passed to init, and the method returns whatever init returns.
		return particle.init(pTween, pType, pSprite, pAnim, x, y, z, scale, scaleX, scaleY, scaleZ, rotX, rotY, rotZ);
	}
}
