/*
 * Drives a loading bar through three timed phases: scene loading, world generation and a final
 * wait. Each phase owns a slice of the bar (0 to 0.75, 0.75 to 0.95, 0.95 to 1), and update fills
 * that slice by the phase's progress, which is capped by the phase's minimum time. The scene phase
 * also waits on the async asset load, and the generation phase waits on the WORLD_LOAD_COMPLETE
 * event. Entering generation sends the scene-load-complete notice, and finishing the wait sends
 * the bar-finished notice once.
 */
using UnityEngine;


public class DisplayLoader : DisplayBase
{
   private enum LOAD_PHASE
    {
        SCENE,
        GENERATION,
        END_WAIT
    }

    private const float _SCENE_MIN_TIME = 1.5f; 
    private const float   _SCENE_PERCENT_THRESHOLD = 0.75f;  // the load bar will suspend once it gets to this point, waiting on the loader to reach this point
    private const float _GEN_MIN_TIME = 0.5f;
    private const float   _GEN_PERCENT_THRESHOLD = 0.95f;  // the load bar will suspend once it gets to this point, waiting on the world to reach this point
    private const float _WAIT_MIN_TIME = 2f;
    private const float   _WAIT_PERCENT_THRESHOLD = 1.25f;

    // Assets

    /** Loading bar Element */
    private Element _bar = null;
    /** Loading bar particle fx for leading edge of progress bar. */
    private Element _barParticles = null;

    // internal
    private LOAD_PHASE _loadPhase = LOAD_PHASE.SCENE;
    private bool _worldGenComplete;                 // if world generation is complete
    private bool _loadBarFinished = false;         // if the load bar has completed and the scene has started
    private float _timer = 0;                      
    /// <summary>
    /// Only ever grows, so the bar never moves backward when a new phase restarts _timer at 0.
    /// </summary>
    private float _realBarPercent = 0;
    private float _minBarPercent;
    private float _maxBarPercent;


    public DisplayLoader(WMTweener pTween, float pX, float pY) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayLoader", pX, pY)
    {
        // The listener registered here is removed in dispose.
        WMCloud.instance.dispatcher.addEventListener(EVENT.WORLD_LOAD_COMPLETE, _onWorldFinishedLoading);
        _setLoadPhase(LOAD_PHASE.SCENE);
    }

    // dispose

    public override void dispose ()
    {
        _bar = null;
        _barParticles = null;
        WMCloud.instance.dispatcher.removeEventListener(EVENT.WORLD_LOAD_COMPLETE, _onWorldFinishedLoading);
        base.dispose ();
    }


    // display

    protected override void _buildDisplay ()
    {
        _root.layer = 8;
        // bg
        addElement<Element>(new Element(ASSET.NONE, SPRITE.timer_bg, "Element", -411, -42, -1, 0, 0, 0, 1, 0, 0, 0, "Default"));
        // bar
        _bar = new Element(ASSET.masked_bar, SPRITE.NONE, "Element", -366, -40,  -2, 0, 0, 0, 1f, 0, 0, 0, "Default");
        addElement<Element>(_bar);
        // frame
        addElement<Element>(new Element(ASSET.NONE, SPRITE.timer_frame, "Element", -411, -40,  -5, 0, 0, 0, 1, 0, 0, 0, "Default"));
        // The bar starts with a zero-width mask; update widens it up to 733 units at 100 percent.
        _bar.spriteMask.size = new Vector2(0,63);
        _bar.root.GetComponentInChildren<SpriteRenderer>().sprite = WMCloud.instance.assets.getSprite(SPRITE.timer_fill_red);
        _bar.root.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "Player";

        _barParticles = addElement<Element>(new Element(ASSET.Transition_exp_bar_edge_fill, SPRITE.NONE, "Element", -367.5f, -40,  -7, 0, 0, 0, 1, 0, 0, 0, "Default"));
        _barParticles.root.GetComponent<ParticleSystem>().Play();
    }

    private void _setLoadPhase(LOAD_PHASE pPhase)
    {
        _loadPhase = pPhase;
        _timer = 0;
        switch (_loadPhase)
        {
        case LOAD_PHASE.SCENE:
            _minBarPercent = 0;
            _maxBarPercent = _SCENE_PERCENT_THRESHOLD;
            break;
        case LOAD_PHASE.GENERATION:
            // The flag is cleared on entry, so only a WORLD_LOAD_COMPLETE that arrives after this
            // point lets the generation phase end.
            _worldGenComplete = false;
            ConstantsEvent.notifyLoadSceneComplete(WMCloud.instance.assets.loadName());
            _minBarPercent = _SCENE_PERCENT_THRESHOLD;
            _maxBarPercent = _GEN_PERCENT_THRESHOLD;
            break;
        case LOAD_PHASE.END_WAIT:
            _loadBarFinished = false;
            _minBarPercent = _GEN_PERCENT_THRESHOLD;
            _maxBarPercent = 1f;
            break;
        }
    }

    // message handling

    private void _onWorldFinishedLoading(WMEvent pEvent)
    {
        _worldGenComplete = true;
    }


    // events

    public override void update (float dt)
    {
        base.update (dt);
        _timer += dt;
        float _phasePercent = 0;
        switch (_loadPhase)
        {
        case LOAD_PHASE.SCENE:
            // Progress is the smaller of the real load progress and elapsed time over 1.5 s, so
            // even an instant load takes 1.5 s to fill the bar to 0.75.
            _phasePercent = Mathf.Min(WMCloud.instance.assets.loadAsyncProgress(), _timer / _SCENE_MIN_TIME);
            if (_phasePercent >= 1)
            {
                _setLoadPhase(LOAD_PHASE.GENERATION);
            }
            break;
        case LOAD_PHASE.GENERATION:
            _phasePercent = _timer / _GEN_MIN_TIME;
            // Generation needs both 0.5 s elapsed and the world-load event. Until the event
            // arrives, the fraction is clamped to 1 below and the bar holds at 0.95.
            if (_phasePercent >= 1 && _worldGenComplete)
            {
                _setLoadPhase(LOAD_PHASE.END_WAIT);
            }
            break;
        case LOAD_PHASE.END_WAIT:
            _phasePercent = _timer / _WAIT_MIN_TIME;
            // _loadBarFinished makes the completion notice fire once, while update keeps running
            // in this phase afterward.
            if (_phasePercent >= 1 && !_loadBarFinished)
            {
                _loadBarFinished = true;
                ConstantsEvent.notifyLoadBarCompelte();
            }
            break;
        }
        _phasePercent = Mathf.Clamp(_phasePercent, 0, 1);
        // Maps the phase fraction into the phase's slice. For example, in generation with _timer
        // at 0.25 s the fraction is 0.5, giving 0.75 + 0.5 × 0.2 = 0.85; taking the max with the
        // previous value keeps the bar from shrinking.
        _realBarPercent = Mathf.Clamp(Mathf.Max(_realBarPercent, _minBarPercent + _phasePercent * (_maxBarPercent - _minBarPercent)), 0, 1);
        _bar.spriteMask.size = new Vector2(_realBarPercent * 733,63);
        // Keeps the leading-edge particles on the bar's right end: the bar's x plus the masked
        // width.
        _barParticles.pos.x = _bar.pos.x + _realBarPercent * 733;
    }
}
