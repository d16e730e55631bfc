// hands a pooled particle to ConstantsEvent.requestParticle (ConstantsPool sets it)
public delegate ParticleBase SpawnParticleDelegate(WMTweener pTween, TYPE_PARTICLE pParticle, SPRITE pSprite, ANIM pAnim, ASSET pAsset, float pX, float pY, float pZ, float pScale, float pScaleX, float pScaleY, float pScaleZ, float pRotX, float pRotY, float pRotZ);
