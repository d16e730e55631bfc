/// <summary>
/// Runs one crafting session. `_initWorld` queues the weapon's current station and builds that one
/// station: the basic variant for common or uncommon weapons, otherwise the advanced one. It also
/// places the camera and starts music. Each frame, `update` counts down the shared `FLOAT_TIME`
/// while the current station is active, raises `TIME_UP` when it reaches zero, forwards updates to
/// the station and applies a short horizontal camera shake. Completing a station waits 1.5 seconds,
/// then dequeues the next one and enters it through `_setStation`. `_initWorld` must run before
/// `update` or input, because it creates `_stations` and `_stableCameraPos`.
/// </summary>
public class WorldCrafting : World {
    /// <summary>
    /// Key of the station that receives updates and input. It is set to the queue head in
    /// `_initWorld` and replaced in `_setStation`.
    /// </summary>
    private STATION _currentStation;

    /// <summary>
    /// Holds only the stations built in `_initWorld`, which is one entry for the first queued
    /// station. Indexing by any other key throws `KeyNotFoundException`.
    /// </summary>
    private System.Collections.Generic.Dictionary<STATION, Station> _stations;

    /// <summary>
    /// Seconds of shake remaining. Zero means the camera is not shaking.
    /// </summary>
    private float _timerShake;

    /// <summary>
    /// Camera position without shake. The x offset is applied to it during a shake and restored
    /// from it when the shake ends.
    /// </summary>
    private WMPoint _stableCameraPos;

    /// <summary>
    /// Stations still to visit. `_queueStations` fills it with a single entry.
    /// </summary>
    private System.Collections.Generic.Queue<STATION> _stationQueue;

    public WorldCrafting()
    {
        // A quality of 0 makes `_setStation` enable a station at once instead of after a 5 second
        // delay.
        WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, 0);
    }

    public override void dispose()
    {
        // After this the `_stations` field is null, so the world must not be updated or sent input
        // again.
        base.dispose();
        foreach (System.Collections.Generic.KeyValuePair<STATION, Station> stationPair in this._stations)
        {
            stationPair.Value.dispose();
        }
        this._stations.Clear();
        this._stations = null;
        this._stableCameraPos = null;
    }

    /// <summary>
    /// Disables every built station, then enables the target. It does this at once when
    /// `INT_WEAPON_QUALITY` is 0, otherwise when a 5 second tween timer completes. In the meantime
    /// the station is already shown and the camera is already moving. It also records the station
    /// as current and mirrors it into `STATION_CURRENT` as an int.
    /// </summary>
    private void _setStation(STATION pStation)
    {
        if (object.ReferenceEquals(this._currentStation, null))
        {
            return;
        }
        foreach (System.Collections.Generic.KeyValuePair<STATION, Station> stationPair in this._stations)
        {
            stationPair.Value.disable();
        }
        if (WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) == 0)
        {
            this._stations[pStation].enable();
        }
        else
        {
            this._tween.timer(5f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
            {
                this._stations[pStation].enable();
            }));
        }
        this._stations[pStation].Show();
        this._moveCameraTo(this._stations[pStation]);
        this._currentStation = pStation;
        WMCloud.instance.setInt(CLOUD.STATION_CURRENT, (int)pStation);
    }

    /// <summary>
    /// Tweens the camera over 0.25 seconds, linearly, to the station's offset plus the stage
    /// centre. For example, an offset of (100, 0) ends at `STAGE_CENTER_X` + 100, `STAGE_CENTER_Y`.
    /// </summary>
    private void _moveCameraTo(Station pStation)
    {
        this._stableCameraPos.toVector3(pStation.posOffset);
        this._tween.tween(this._camera.pos, 0.25f, new System.Collections.Generic.Dictionary<string, float>
            {
                {
                    "x",
                    pStation.posOffset.x+ConstantsApp.STAGE_CENTER_X
                },

                {
                    "y",
                    pStation.posOffset.y+ConstantsApp.STAGE_CENTER_Y
                }
,
            }, true, EASE.LINEAR, 0f, string.Empty);
    }

    public override void update(float dt)
    {
        // While paused, the method returns before the tween and camera updates, so running tweens
        // and camera motion freeze as well.
        if (ConstantsApp.isPaused)
        {
            return;
        }
        WORLD_STATE state = this._state;
        if (state != WORLD_STATE._STATE_INITIALIZING)
        {
            if (state == WORLD_STATE._STATE_GAMEPLAY)
            {
                // An ended game or a locked world also skips the base, tween and camera updates
                // for this frame.
                if (WMCloud.instance.getBool(CLOUD.BOOL_GAME_ENDED) || this._flagLocked)
                {
                    return;
                }
                // Time runs down only while positive. `TIME_UP` is raised on the one frame it
                // crosses to zero or below, because this check fails from then on.
                if (WMCloud.instance.getFloat(CLOUD.FLOAT_TIME) > 0f)
                {
                    // Time is spent only while the current station reports itself active.
                    if (this._stations[this._currentStation].isActive())
                    {
                        WMCloud.instance.modifyFloat(CLOUD.FLOAT_TIME, -dt);
                        if (WMCloud.instance.getFloat(CLOUD.FLOAT_TIME) <= 0f)
                        {
                            WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.TIME_UP, new object[0]));
                        }
                    }
                    if (!object.ReferenceEquals(this._currentStation, null))
                    {
                        // The station is updated only while time remains.
                        this._stations[this._currentStation].update(dt);
                    }
                }
                if (this._timerShake > 0f)
                {
                    this._timerShake -= dt;
                    // Uniform offset in [-20, 20]: a random value of 0 gives -20 and 1 gives +20.
                    // Only x is shaken.
                    float shakeOffset = -20f + WMCloud.instance.random.getRandomFloat(0f, 1f, string.Empty) * 40f;
                    this._camera.pos.x = this._stableCameraPos.x + shakeOffset;
                    if (this._timerShake <= 0f)
                    {
                        this._timerShake = 0f;
                        // Snaps back exactly, so no leftover offset remains after the last shaken
                        // frame.
                        this._camera.pos.x = this._stableCameraPos.x;
                    }
                }
                else
                {
                    // Follows the camera's x while not shaking, so a later shake centres on
                    // wherever the tween has moved the camera.
                    this._stableCameraPos.x = this._camera.pos.x;
                }
            }
        }
        base.update(dt);
        this._tween.update(dt);
        this._camera.update(dt);
    }

    /// <summary>
    /// Each listener added here has a matching removal in `_removeEventListeners`, built from the
    /// same method.
    /// </summary>
    protected override void _addEventListeners()
    {
        base._addEventListeners();
        WMCloud.instance.dispatcher.addEventListener(EVENT.STATION_COMPLETE, new WMEventDispatcher.EventDelegate(this._onStationComplete));
        WMCloud.instance.dispatcher.addEventListener(EVENT.SCREEN_SHAKE_HAMMER_EXPLOSION, new WMEventDispatcher.EventDelegate(this._doScreenShake));
        WMCloud.instance.dispatcher.addEventListener(EVENT.CRAFTING_TRANSITION_SCREEN_INIT, new WMEventDispatcher.EventDelegate(this._sendStationQueue));
    }

    protected override void _removeEventListeners()
    {
        base._removeEventListeners();
        WMCloud.instance.dispatcher.removeEventListener(EVENT.STATION_COMPLETE, new WMEventDispatcher.EventDelegate(this._onStationComplete));
        WMCloud.instance.dispatcher.removeEventListener(EVENT.SCREEN_SHAKE_HAMMER_EXPLOSION, new WMEventDispatcher.EventDelegate(this._doScreenShake));
        WMCloud.instance.dispatcher.removeEventListener(EVENT.CRAFTING_TRANSITION_SCREEN_INIT, new WMEventDispatcher.EventDelegate(this._sendStationQueue));
    }

    /// <summary>
    /// Re-enters the current station through `_setStation` when input unlocks. This re-enables it,
    /// subject to the quality delay, and re-runs the camera move.
    /// </summary>
    protected override void _onInputUnlock(WMEvent pEvent)
    {
        base._onInputUnlock(pEvent);
        this._setStation(this._currentStation);
    }

    private void _onStationComplete(WMEvent pEvent)
    {
        // After a 1.5 second pause the next queued station is entered. If the queue is empty,
        // nothing happens.
        if (!object.ReferenceEquals(this._currentStation, null))
        {
            this._tween.timer(1.5f, 0f).onComplete(new WMTweenDef.TweenCompleteDelegate(() =>
            {
                if (this._stationQueue.Count > 0)
                {
                    STATION nextStation = this._stationQueue.Dequeue();
                    this._setStation(nextStation);
                }
            }));
        }
    }

    private void _doScreenShake(WMEvent pEvent)
    {
        // Sets rather than adds, so repeated hammer explosions restart the 0.2 second shake
        // instead of lengthening it.
        this._timerShake = 0.2f;
    }

    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        // Paused input is dropped before the base handler sees it.
        if (ConstantsApp.isPaused)
        {
            return;
        }
        base._onEventInput(pInput, pPhase, pPointer);
        if (!object.ReferenceEquals(this._currentStation, null))
        {
            this._stations[this._currentStation].onInput(pInput, pPhase, pPointer);
        }
    }

    protected override void _initWorld()
    {
        base._initWorld();
        // Counts the session and sends a `"CraftStart"` analytics event carrying the current
        // weapon's display name.
        WMCloud.instance.modifyInt(CLOUD.INT_CRAFTING_SESSIONS, 1);
        WMFlurryManager.instance.fireEvent("CraftStart", new System.Collections.Generic.Dictionary<string, string>
            {
                {
                    "Weapon",
                    Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name)
                }
            });
        // Must exist before `update` reads it during a shake.
        this._stableCameraPos = new WMPoint(0f, 0f, 0f);
        WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, 0);
        // The queue must be built before the `Peek` calls below. `Peek` would throw on an empty
        // queue, but `_queueStations` always enqueues one station.
        this._queueStations();
        this._camera.setForWorldCrafting();
        this._camera.pos.x = ConstantsApp.STAGE_CENTER_X;
        this._camera.pos.y = ConstantsApp.STAGE_CENTER_Y;
        this._stations = new System.Collections.Generic.Dictionary<STATION, Station>();
        STATION firstStation = this._stationQueue.Peek();
        // Builds only the first queued station. Each constructor receives the shared tween and
        // element manager plus that station's saved tutorial state. A station value not listed
        // here builds nothing, and later lookups would throw.
        switch (firstStation)
        {
            case STATION.STATION_FORGE:
                if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.COMMON || SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.UNCOMMON)
                {
                    this._stations[STATION.STATION_FORGE] = new TutorialForge(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialForge);
                }
                else
                {
                    this._stations[STATION.STATION_FORGE] = new TutorialForgeAdv(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialForgeAdv);
                }
                break;
            case STATION.STATION_HAMMER:
                if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.COMMON || SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.UNCOMMON)
                {
                    this._stations[STATION.STATION_HAMMER] = new TutorialHammer(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialHammer);
                }
                else
                {
                    this._stations[STATION.STATION_HAMMER] = new TutorialHammerAdv(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialHammerAdv);
                }
                break;
            case STATION.STATION_QUENCH:
                if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.COMMON || SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.UNCOMMON)
                {
                    this._stations[STATION.STATION_QUENCH] = new TutorialQuench(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialQuench);
                }
                else
                {
                    this._stations[STATION.STATION_QUENCH] = new TutorialQuenchAdv(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialQuenchAdv);
                }
                break;
            case STATION.STATION_GRIND:
                if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.COMMON || SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.UNCOMMON)
                {
                    this._stations[STATION.STATION_GRIND] = new TutorialGrind(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialGrind);
                }
                else
                {
                    this._stations[STATION.STATION_GRIND] = new TutorialGrindAdv(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialGrindAdv);
                }
                break;
            case STATION.STATION_WRAP:
                if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.COMMON || SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.UNCOMMON)
                {
                    this._stations[STATION.STATION_WRAP] = new TutorialWrap(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialWrap);
                }
                else
                {
                    this._stations[STATION.STATION_WRAP] = new TutorialWrapAdv(this._tween, this._elementManager, 0f, 0f, SaveData.savedGame.tutorialWrapAdv);
                }
                break;
        }
        WMCloud.instance.sound.stopMusic();
        WMCloud.instance.sound.playMusic(SOUND.maa_music_menu_hammerhitsonly, 0.25f, true);
        // The head is not removed here. `_sendStationQueue` dequeues it once the transition screen
        // asks for the queue.
        this._currentStation = this._stationQueue.Peek();
    }

    /// <summary>
    /// Publishes the queue instance itself, not a copy, then drops its head. The station already in
    /// use is therefore not re-entered by `_onStationComplete`. Dequeue throws
    /// `InvalidOperationException` if the queue is empty.
    /// </summary>
    private void _sendStationQueue(WMEvent pEvent)
    {
        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.CRAFTING_QUEUE_READY, new object[]
            {
                new WMDictionary<string, object>
                {
                    {
                        "queue",
                        this._stationQueue
                    }
                }
            }));
        this._stationQueue.Dequeue();
    }

    private void _queueStations()
    {
        this._stationQueue = new System.Collections.Generic.Queue<STATION>();
        UnityEngine.Debug.Log("Queueing crafting stations @ difficulty: " + WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY));
        // Cycles the saved index through 1 to 5: 5 becomes 6, which wraps to 1. The index is not
        // read anywhere else here.
        SaveData.savedGame.craftingStationIndex++;
        if (SaveData.savedGame.craftingStationIndex > 5)
        {
            SaveData.savedGame.craftingStationIndex = 1;
        }
        // Only one station is queued, and it is chosen by the current weapon.
        this._stationQueue.Enqueue(SaveData.savedGame.currWeapon.getCurrentStation());
    }
}
