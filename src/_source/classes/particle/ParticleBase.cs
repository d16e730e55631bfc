/*
 * Reusable particle on top of AnimatedElement. The constructor puts the sprite on the Particles
 * layer once. init resets every motion and display value, then applies a per-type recipe of
 * lifetime, gravity, spin, random velocity and scripted tweens. update then runs each frame until
 * the lifetime runs out. init must run before each use, because it reactivates the root and takes
 * the tweener that dispose later clears. Recipes read shared game state (combo count, current
 * speed, equipped weapon class) and the shared random source.
 */
using System.Collections.Generic;

public class ParticleBase : AnimatedElement
{
    /// <summary>
    /// Spawn position snapshot taken at the end of init, after any random jitter; the delayed HEAD
    /// and COIN/BRONZE/IRON/STEEL tweens aim relative to its x.
    /// </summary>
    private WMPoint _origPos;
    private WMTweener _tween;
    private TYPE_PARTICLE _type;
    /// <summary>
    /// Remaining lifetime, counted down by dt in update; at zero or below the particle is flagged
    /// for deletion.
    /// </summary>
    private float _life;
    private bool _useGravity;
    /// <summary>
    /// Pushed to the animator only for HIT and SLASH particles, see update.
    /// </summary>
    private float _animationSpeed;
    /// <summary>
    /// Spin added to rotation per unit of dt; init resets it to zero, so types that set no spin
    /// stay still.
    /// </summary>
    private float _rotationSpeed;

    /// <summary>
    /// Passes an empty id, zero position and rotation, and scale 1, since real placement comes from
    /// init; sorting is set only here, so init never changes the layer.
    /// </summary>
    public ParticleBase(ASSET pAsset) : base(pAsset, string.Empty, 0f, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f)
    {
        if (_sprite != null)
        {
            _sprite.sortingOrder = 0;
            _sprite.sortingLayerName = "Particles";            
        }
        this._origPos = new WMPoint(0f, 0f, 0f);
    }

    /// <summary>
    /// Returns this for chaining. Every field that any type recipe touches is reset first, so a
    /// recycled particle carries nothing over from its previous type.
    /// </summary>
    public ParticleBase init(WMTweener pTween, TYPE_PARTICLE pType, SPRITE pSprite, ANIM pAnim, float pX, float pY, float pZ, float pScale, float pScaleX, float pScaleY, float pScaleZ, float pRotX, float pRotY, float pRotZ)
    {
        this._type = pType;
        this._pos.to(pX, pY, pZ);
        this.rotationX = pRotX;
        this.rotationY = pRotY;
        this.rotationZ = pRotZ;
        this.alpha = 1f;
        this._tween = pTween;
        this.doDelete = false;
        // pScale sets all four scales, then each nonzero per-axis value overrides its axis, e.g.
        // pScale 2 with pScaleY 3 and the others 0 gives scaleX 2, scaleY 3, scaleZ 2.
        this.scale = pScale;
        this.scaleZ = pScale;
        this.scaleY = pScale;
        this.scaleX = pScale;
        if (pScaleX != 0f)
        {
            this.scaleX = pScaleX;
        }
        if (pScaleY != 0f)
        {
            this.scaleY = pScaleY;
        }
        if (pScaleZ != 0f)
        {
            this.scaleZ = pScaleZ;
        }
        this._life = 1f;
        this._animationSpeed = 1f;
        this._rotationSpeed = 0f;
        this._useGravity = false;
        this._velocity.to(0f, 0f, 0f);
		// Reactivates the root that dispose switched off.
		this._root.gameObject.SetActive(true);
        // With only a sprite requested, the animator is stopped before the sprite is set; when an
        // animation is also given, it is started after the sprite.
        if (this._sprite != null && pSprite != SPRITE.NONE)
        {
            if (this._animator != null && pAnim == ANIM.NONE)
            {
                this._animator.Stop();
            }
            this.setSprite(pSprite, false);
        }
        if (this._animator != null && pAnim != ANIM.NONE)
        {
            this.animate(pAnim);
        }
        // Recipes run after the defaults above and override them; a type with no case keeps life
        // 1, no gravity, no spin and zero velocity.
        switch (this._type)
        {
            case TYPE_PARTICLE.HIT:
                // The hit flash shrinks on X and Y by weapon class. With pScale 1, COMMON gives
                // 1/1.75 ≈ 0.57, UNCOMMON 0.67, RARE 0.8 and LEGENDARY 1; any other class uses the
                // UNCOMMON divisor.
                switch (SaveData.savedGame.currWeapon.weaponClass)
                {
                    case WEAPON_CLASS.COMMON:
                        this.scaleX /= 1.75f;
                        this.scaleY /= 1.75f;
                        break;
                    case WEAPON_CLASS.UNCOMMON:
                        this.scaleX /= 1.5f;
                        this.scaleY /= 1.5f;
                        break;
                    case WEAPON_CLASS.RARE:
                        this.scaleX /= 1.25f;
                        this.scaleY /= 1.25f;
                        break;
                    case WEAPON_CLASS.LEGENDARY:
                        this.scaleX /= 1f;
                        this.scaleY /= 1f;
                        break;
                    default:
                        this.scaleX /= 1.5f;
                        this.scaleY /= 1.5f;
                        break;
                }
                this._life = 0.2f;
                // Starts invisible, then after a near-zero timer pops to 0.7 alpha and tweens
                // alpha to 0 and scale to 1 over the 0.2 lifetime, so the fade ends as the
                // particle expires.
                this.alpha = 0f;
                this._tween.timer(0.0001f, 0f).onComplete(delegate
                {
                    this.alpha = 0.7f;
                    this._tween.tween(this, this._life, new Dictionary<string, float>
                    {
                        {
                            "alpha",
                            0f
                        },
                        {
                            "scale",
                            1f
                        }
                    }, true, EASE.EASE_EXPO_IN, 0f, string.Empty);
                });
                // update pushes this value to the animator, so the hit animation plays at double
                // speed.
                this._animationSpeed = 2f;
                break;
            case TYPE_PARTICLE.SLASH:
                // Random tilt of up to 35 either way, added on top of pRotZ.
                this.rotationZ += WMCloud.instance.random.getRandomFloat(-35f, 35f, string.Empty);
                this._life = 0.3f;
                break;
            case TYPE_PARTICLE.SHRAPNEL:
                this._life = 3f;
                this._useGravity = true;
                this.scale = 100f;
                this.pos.z = 0f;
                this._rotationSpeed = WMCloud.instance.random.getRandomFloat(-80f, 80f, string.Empty);
                // The spread grows with the combo count. Both counts are cast to float before
                // dividing, so with the combo at half of MAX_COMBO the upper x bound is 600 + 0.5
                // × 1800 = 1500 and the y bound reaches -900 - 800 = -1700.
                this._velocity.x = WMCloud.instance.random.getRandomFloat(50f, 600f + (float)WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO * 1800f, string.Empty);
                this._velocity.y = WMCloud.instance.random.getRandomFloat(-300f, -900f - (float)WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) / (float)ConstantsApp.MAX_COMBO * 1600f, string.Empty);
                break;
            // Scripted arc: a fixed launch under gravity for 1, then gravity and spin stop and x
            // velocity follows the current speed minus 5 for 0.1. After that velocity clears and
            // the head tweens to spawn x + 900, y 50, scale 0 over 0.5. The 1.6 total ends inside
            // the 3 lifetime.
            case TYPE_PARTICLE.HEAD:
                this._life = 3f;
                this._useGravity = true;
                this.scale = 160f;
                this.pos.z = 0f;
                this.rotationY = -180f;
                this._rotationSpeed = WMCloud.instance.random.getRandomFloat(-80f, 80f, string.Empty);
                this._velocity.x = 300f;
                this._velocity.y = -900f;
                this._velocity.z = -300f;
                // These closures read _origPos when they fire, which is after init has filled it
                // at its end.
                this._tween.timer(1f, 0f).onComplete(delegate
                {
                    this._useGravity = false;
                    this._rotationSpeed = 0f;
                    this._velocity.x = WMCloud.instance.getFloat(CLOUD.FLOAT_SPEED_CURRENT) - 5f;
                    this._velocity.y = 0f;
                    this._velocity.z = 0f;
                    this._tween.timer(0.1f, 0f).onComplete(delegate
                    {
                        this._velocity.x = 0f;
                        this._tween.tween(this, 0.5f, new Dictionary<string, float>
                        {
                            {
                                "x",
                                this._origPos.x + 900f
                            },
                            {
                                "y",
                                50f
                            },
                            {
                                "scale",
                                0f
                            }
                        }, true, EASE.EASE, 0f, string.Empty);
                    });
                });
                break;
            // EXPLOSION and BURST differ only in their ranges. EXPLOSION spins up to 500 either
            // way with x 100–1000 and y -600 to -1800; BURST spins up to 100 with x 50–500 and y
            // -400 to -900.
            case TYPE_PARTICLE.EXPLOSION:
                this._life = 3f;
                this._useGravity = true;
                this.pos.z = 0f;
                this.scale = 1f;
                this._rotationSpeed = WMCloud.instance.random.getRandomFloat(-500f, 500f, string.Empty);
                this._velocity.x = WMCloud.instance.random.getRandomFloat(100f, 1000f, string.Empty);
                this._velocity.y = WMCloud.instance.random.getRandomFloat(-600f, -1800f, string.Empty);
                break;
            case TYPE_PARTICLE.BURST:
                this._life = 3f;
                this._useGravity = true;
                this.scale = 1f;
                this.pos.z = 0f;
                this._rotationSpeed = WMCloud.instance.random.getRandomFloat(-100f, 100f, string.Empty);
                this._velocity.x = WMCloud.instance.random.getRandomFloat(50f, 500f, string.Empty);
                this._velocity.y = WMCloud.instance.random.getRandomFloat(-400f, -900f, string.Empty);
                break;
            // Keeps the pScale scale and leaves pos.z as given, unlike the other gravity recipes;
            // the x spread is symmetric, so pieces go both ways.
            case TYPE_PARTICLE.SHOWER:
                this._life = 3f;
                this._useGravity = true;
                this.scale = this.scale;
                this._rotationSpeed = WMCloud.instance.random.getRandomFloat(-100f, 100f, string.Empty);
                this._velocity.x = WMCloud.instance.random.getRandomFloat(-300f, 300f, string.Empty);
                this._velocity.y = WMCloud.instance.random.getRandomFloat(-400f, -900f, string.Empty);
                break;
            // Currency pickups jitter up to 20 around the spawn point and drift with a random
            // velocity while fading to 0.9 and growing to 0.3 over 0.15. They then stop and, after
            // a random 0.1–0.4 delay, fly to spawn x + 800, y 50, shrinking to 0. The longest path
            // is 0.15 + 0.4 + 0.425 = 0.975, inside the 2 lifetime.
            case TYPE_PARTICLE.COIN:
            case TYPE_PARTICLE.BRONZE:
            case TYPE_PARTICLE.IRON:
            case TYPE_PARTICLE.STEEL:
                this._life = 2f;
                this.alpha = 0.5f;
                this.scale = 0.1f;
                this.pos.x += WMCloud.instance.random.getRandomFloat(-20f, 20f, string.Empty);
                this.pos.y += WMCloud.instance.random.getRandomFloat(-20f, 20f, string.Empty);
                this._velocity.x = WMCloud.instance.random.getRandomFloat(-400f, 400f, string.Empty);
                this._velocity.y = WMCloud.instance.random.getRandomFloat(-400f, 400f, string.Empty);
                this._tween.tween(this, 0.15f, new Dictionary<string, float>
                {
                    {
                        "alpha",
                        0.9f
                    },
                    {
                        "scale",
                        0.3f
                    }
                }, true, EASE.LINEAR, 0f, string.Empty).onComplete(delegate
                {
                    // Velocity is cleared first, so update stops adding drift while the position
                    // tween runs.
                    this._velocity.x = 0f;
                    this._velocity.y = 0f;
                    this._tween.tween(this, WMCloud.instance.random.getRandomFloat(0.375f, 0.425f, string.Empty), new Dictionary<string, float>
                    {
                        {
                            "x",
                            this._origPos.x + 800f
                        },
                        {
                            "y",
                            50f
                        },
                        {
                            "scale",
                            0f
                        }
                    }, true, EASE.EASE, WMCloud.instance.random.getRandomFloat(0.1f, 0.4f, string.Empty), string.Empty);
                });
                break;
            case TYPE_PARTICLE.LOSE_SCREEN:
                this._life = 3f;
                this._useGravity = true;
                this.scale = 1f;
                this.pos.z = 0f;
                this._rotationSpeed = WMCloud.instance.random.getRandomFloat(-80f, 80f, string.Empty);
                this._velocity.x = WMCloud.instance.random.getRandomFloat(50f, (float)(400 + WMCloud.instance.getInt(CLOUD.INT_COMBO_COUNT) * 90), string.Empty);
                this._velocity.y = WMCloud.instance.random.getRandomFloat(300f, 500f, string.Empty);
                break;
            case TYPE_PARTICLE.FIGHTING_DEATH:
                this._life = 2f;
                this._useGravity = true;
                this.scale = WMCloud.instance.random.getRandomFloat(0.25f, 0.75f, string.Empty);
                this._rotationSpeed = WMCloud.instance.random.getRandomFloat(-80f, 80f, string.Empty);
                this._velocity.x = WMCloud.instance.random.getRandomFloat(-250f, 250f, string.Empty);
                this._velocity.y = WMCloud.instance.random.getRandomFloat(-750f, -1000f, string.Empty);
                break;
            // Both tweens start together. The first fades in to a random scale over 0.15 and then
            // stops the drift; the second moves to a random point (x -300 to -200, y 155 to 225)
            // at scale 0.25. That point is absolute, not relative to the spawn.
            case TYPE_PARTICLE.WIN_SCREEN:
                this._life = 2f;
                this.alpha = 0.5f;
                this.scale = 0.25f;             
                this.pos.x += WMCloud.instance.random.getRandomFloat(-25f, 25f, string.Empty);
                this.pos.y += WMCloud.instance.random.getRandomFloat(-25f, 25f, string.Empty);
                this._velocity.x = WMCloud.instance.random.getRandomFloat(-400f, 400f, string.Empty);
                this._velocity.y = WMCloud.instance.random.getRandomFloat(-400f, 400f, string.Empty);
                this._tween.tween(this, 0.15f, new Dictionary<string, float>
                {
                    {
                        "alpha",
                        0.9f
                    },
                    {
                        "scale",
                        WMCloud.instance.random.getRandomFloat(0.25f, 0.6f, string.Empty)
                    }
                }, true, EASE.LINEAR, 0f, string.Empty).onComplete(delegate
                {
                    this._velocity.x = 0f;
                    this._velocity.y = 0f;
                });
                this._tween.tween(this, WMCloud.instance.random.getRandomFloat(0.275f, 0.375f, string.Empty), new Dictionary<string, float>
                {
                    {
                        "scale",
                        0.25f
                    },
                    {
                        "x",
                        WMCloud.instance.random.getRandomFloat(-300f, -200f, string.Empty)
                    },
                    {
                        "y",
                        WMCloud.instance.random.getRandomFloat(155f, 225f, string.Empty)
                    }
                }, false, EASE.EASE, 0f, string.Empty).onComplete(delegate
                {                    
                    // On arrival the particle hides and raises TWEEN_WIN_CHEST, once per particle;
                    // it still lives until its 2 lifetime expires.
                    this.alpha = 0f;
                    WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.TWEEN_WIN_CHEST, null));
                });
                break;
            // Fades in while flying to a per-currency target at x -290, z 5 and scale 0.35;
            // velocity and gravity stay at their reset values, so motion comes only from the
            // tweens.
            case TYPE_PARTICLE.ARMORY_CURRENCY:
                this._life = 2f;
                this.scale = WMCloud.instance.random.getRandomFloat(0.35f, 0.75f, string.Empty);
                this.alpha = 0f;
                // Target row chosen by currency sprite; any other sprite, including NONE, uses
                // 265.
                float _yPos = 265f;
                switch (pSprite)
                {
                    case SPRITE.material_coin:
                        _yPos = 210f;
                        break;
                    case SPRITE.material_bronze:
                        _yPos = 250f;
                        break;
                    case SPRITE.material_iron:
                        _yPos = 290f;
                        break;
                    case SPRITE.material_titanium:
                        _yPos = 340f;
                        break;
                    default:
                        break;
                }

                this.pos.x += WMCloud.instance.random.getRandomFloat(-25f, 25f, string.Empty);
                this.pos.y += WMCloud.instance.random.getRandomFloat(-25f, 25f, string.Empty);
                alpha = 0f;
                // All three tweens are started here at once, not chained through onComplete.
                this._tween.tween(this, 0.25f, new Dictionary<string, float>
                {
                    {
                        "alpha",
                        1f
                    }
                }, true, EASE.LINEAR, 0f, string.Empty);
                this._tween.tween(this, WMCloud.instance.random.getRandomFloat(0.275f, 0.375f, string.Empty), new Dictionary<string, float>
                {
                    {
                        "scale",
                        0.35f
                    },
                    {
                        "x",
                        -290f
                    },
                    {
                        "y",
                        _yPos
                    },
                    {
                        "z",
                        5f
                    }
                }, false, EASE.EASE, 0f, string.Empty);
                this._tween.tween(this, 0.1f, new Dictionary<string, float>
                {
                    {
                        "alpha",
                        0f
                    }
                }, false, EASE.LINEAR, 0f, string.Empty);
                break;
        }
        // Taken after the switch, so it includes the random jitter and any z reset.
        this._origPos.to(this._pos.x, this._pos.y, this._pos.z);
        // One tiny step applies the new state at once; subtracting 0.0001 cannot end any recipe,
        // the shortest life being 0.2.
        this.update(0.0001f);

        return this;
    }

    /// <summary>
    /// Stops this particle's tweens on the tweener and drops the reference before hiding the root;
    /// init takes a fresh tweener and reactivates the root, and subclasses then hand the object
    /// back to their cache.
    /// </summary>
    public override void dispose()
    {
        if (!ReferenceEquals(_tween, null) && _tween != null && this != null)
        {
            _tween.stopObject(this);
            _tween = null;
        }
		_root.gameObject.SetActive(false);
    }

    public TYPE_PARTICLE type
    {
        get
        {
            return this._type;
        }
    }

    /// <summary>
    /// update reads this only for HIT and SLASH; init resets it to 1, or 2 for HIT.
    /// </summary>
    public float animationSpeed
    {
        get
        {
            return this._animationSpeed;
        }
        set
        {
            this._animationSpeed = value;
        }
    }


    /// <summary>
    /// Per-frame step: the base update runs first, then life drops by dt. At or below 0 the
    /// particle is flagged doDelete and that frame skips motion. Otherwise gravity adds GRAVITY ×
    /// dt to y velocity, spin adds rotationSpeed × dt to rotation (e.g. 80 × 0.5 = 40), and
    /// position advances from velocity.
    /// </summary>
    public override void update(float dt)
    {
        base.update(dt);
        this._life -= dt;
        if (this._life <= 0f)
        {
            this.doDelete = true;
        }
        else
        {
            if (this._animator != null)
            {
                if (this._type == TYPE_PARTICLE.HIT || this._type == TYPE_PARTICLE.SLASH)
                {
                    this._animator.speed = this._animationSpeed;
                }
            }
            if (this._useGravity)
            {
                this._velocity.y += ConstantsApp.GRAVITY * dt;
            }
            this.rotation += this._rotationSpeed * dt;
            this._updatePosFromVelocity(dt);
        }
    }

    
}
