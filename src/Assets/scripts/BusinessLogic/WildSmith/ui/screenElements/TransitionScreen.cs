/*
 * Runs the animated transition between crafting stations. It shows each station's score as a
 * counting percentage, a filling bar and up to three stars. When CRAFTING_QUEUE_READY arrives,
 * `_SetCraftingQueue` stores the station order and builds every element. Each `nextStation` call
 * then drives a chain of tween callbacks: slide in, slam the doors, pop the number, count up and
 * fill the bar, enable continue, and `goToResults`. `update` runs every frame, advancing the
 * count-up and firing each star when the growing bar passes its threshold. `_stationIndex` is
 * shared by all steps; it is incremented before the chain starts, so the chain reads the current
 * station's frame at `_stationIndex - 1`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TransitionScreen : Element
{
	/// <summary>
	/// Duration in seconds of the number count-up, the bar fill, the highlight fade-in and the
	/// automatic continue delay.
	/// </summary>
	private const float TOTAL_COUNTUP_TIME = 1.5f;
	/// <summary>
	/// Horizontal distance between big station frames inside `_middleTray`; scrolling the tray by
	/// multiples of it brings a given frame to the centre.
	/// </summary>
	private const float spacingBigIcon = 575;
	
	private TextLocalized _stationName;
	private STATION[] _stations;
	private int _stationIndex;
	
	private float _countupScore;
	
	private List<Element> _bigFrames;
	private List<Element> _bigIcons;
	private List<Element> _smallIcons;
	
	private Element _upperTray;
	private Element _middleTray;
	
	private Element _highlight;
	
	private Element _door1;
	private Element _door2;
	
	private Element _smashParticles1;
	
	private float _unitScore;
	private SCORE_UNIT_TYPE _unitScoreType;
	
	private TextElement _scoreNumber;
	
	private Element _scoreBarFrame;
	private Element _scoreBar;
	private Element _starLow;
	private Element _starMed;
	private Element _starHigh;
	private ParticleElement _starParticles;
	
	private bool _enableContinueInput = false;
	private bool _countingUp = false;
	
	private float _countingTimePassed = 0;
	/// <summary>
	/// -1 marks "not yet computed"; `countUp` fills it on the first counting frame and restores -1
	/// when counting ends, so each station recomputes its rate.
	/// </summary>
	private float _countingIncrPerSec = -1;
	
	private WMTweener _tween;
	
	/// <summary>
	/// The screen starts at y 770, the same value `hideItAll` treats as hidden, so it is built out
	/// of view and slides to y 0 in `nextStation`.
	/// </summary>
	public TransitionScreen(WMTweener pTween) : base(ASSET.NONE, SPRITE.NONE, "Element", 0, 770f, -200, 0, 0, 0, 1, 0, 0, 0, "Default", 1)
	{
		_tween = pTween;
		_stationIndex = 0;
		root.layer = LayerMask.NameToLayer("HUD");
		_countingUp = false;
		_countingTimePassed = 0;
		_countingIncrPerSec = -1;
		
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.CRAFTING_TRANSITION_SCREEN_INIT));
	}

	public STATION curStation
	{
		get
		{
			// Once the index runs past the queue, quench is returned; with 3 stations, after the
			// third `nextStation` the index is 3 and this yields quench.
			return _stationIndex < _stations.Length ? _stations[_stationIndex] : STATION.STATION_QUENCH;
		}
	}
	
	public override void dispose()
	{
		base.dispose();
		_stationName = null;
		_stations = null;
		_bigFrames = null;
		_bigIcons = null;
		_smallIcons = null;
		_upperTray = null;
		_middleTray = null;
		_highlight = null;
		_door1 = null;
		_door2 = null;
		_smashParticles1 = null;
		_scoreNumber = null;
		_scoreBarFrame = null;
		_scoreBar = null;
		_starLow = null;
		_starMed = null;
		_starHigh = null;
		_starParticles = null;
		_tween = null;
	}
	
	protected override void _addEventListeners()
	{
		base._addEventListeners();
		
		WMCloud.instance.dispatcher.addEventListener(EVENT.CRAFTING_QUEUE_READY, _SetCraftingQueue);
	}
	
	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		
		WMCloud.instance.dispatcher.removeEventListener(EVENT.CRAFTING_QUEUE_READY, _SetCraftingQueue);
	}
	
	public override void update(float dt = 0)
	{
		base.update(dt);
		
		_checkStarBounce();
		
		countUp(dt);
	}
	
	
	private void _checkStarBounce(){
		
		// The stars below all follow one pattern. A star fires only if the quality level reaches
		// it, the bar has passed its threshold and the particles still sit left of it. Moving the
		// particles onto the star makes the last test false, so each star fires once per particle
		// position.
		float bounceInTime = 0.20f;
		float bounceOutTime = 0.3f;
		
			// 0.237 is the bar scale `ScaleUpBar` gives to a score exactly at the low requirement.
			if (WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) >= 1 && _scoreBar.scaleX >= 0.237 && _starParticles.x < _starLow.x) {
				_starParticles.pos.toPoint(_starLow.pos);
				_tween.tween(_starLow, bounceInTime, new Dictionary<string, float>() {{"scale", 1.1f}}, true, EASE.EASE_IN).onComplete(delegate {
					// Particles burst only on the highest star the quality earns; lower stars get
					// a smaller scale-down instead when a further star will follow.
					if (WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) <= 1.0) {
						_starParticles.Play();
					}
				});
				if (WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) >= 2) {
					_tween.tween(_starLow, bounceOutTime, new Dictionary<string, float>() { { "scale", 0.5f } }, false, EASE.EASE_BOUNCE_OUT);
				} else {
					_tween.tween(_starLow, bounceOutTime, new Dictionary<string, float>() { { "scale", 0.9f } }, false, EASE.EASE_BOUNCE_OUT);
				}
				WMCloud.instance.sound.playClip(SOUND.maa_sfx_starchoir_1, 0.5f);
			}
			// 0.625 on the bar needs more than half the span between low and high: with low 10 and
			// high 30, a score of 20 gives 0.6185 and this star stays unlit.
			if (WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) >= 2 && _scoreBar.scaleX >= 0.625 && _starParticles.x < _starMed.x) {
				
				_starParticles.pos.toPoint(_starMed.pos);
				
				_tween.tween(_starMed, bounceInTime, new Dictionary<string, float>() {{"scale", 1.1f}}, true, EASE.EASE_IN ).onComplete( delegate{
				if(WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) <= 2.0)
					{_starParticles.Play();}
				});
				if (WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) >= 3) {
					_tween.tween(_starMed, bounceOutTime, new Dictionary<string, float>() { { "scale", 0.5f } }, false, EASE.EASE_BOUNCE_OUT);
				} else {
					_tween.tween(_starMed, bounceOutTime, new Dictionary<string, float>() { { "scale", 0.9f } }, false, EASE.EASE_BOUNCE_OUT);
				}
				WMCloud.instance.sound.playClip(SOUND.maa_sfx_starchoir_2, 0.5f);
			}
			if (WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) >= 3 && _scoreBar.scaleX >= 0.99 && _starParticles.x < _starHigh.x) {
				
				_starParticles.pos.toPoint(_starHigh.pos);
				
				_tween.tween(_starHigh, bounceInTime, new Dictionary<string, float>() {{"scale", 1.1f}}, true, EASE.EASE_IN ).onComplete( delegate{
				_starParticles.Play();
				});
				
					_tween.tween(_starHigh, bounceOutTime, new Dictionary<string, float>() { { "scale", 0.9f } }, false, EASE.EASE_BOUNCE_OUT);

				WMCloud.instance.sound.playClip(SOUND.maa_sfx_starchoir_3, 0.5f);
			}
		
		// Reset every frame so the particles stay in front of the bar and stars.
		_starParticles.z = -25;
		
	}
	
	private void _SetCraftingQueue(WMEvent pEvent)
	{
		// `Queue.ToArray` copies the stations in dequeue order, so `_stations[0]` is the first
		// station; this must happen before `buildEverything`, which creates one big frame per
		// entry.
		this._stations = pEvent.data.getObject<Queue<STATION>>("queue").ToArray();
		
		buildEverything();
	}
	
	// Menu Elements
	#region
	private void buildEverything(){
		// Background
		Element bg;
		
		// For wide stages the background shifts down by three quarters of half the extra width; a
		// 1136 stage gives (112/2)*0.75 = 42.
		float myScale = ((ConstantsApp.STAGE_WIDTH - 1024) / 2f ) * 0.75f;
		
		bg = addElement(new Element(ASSET.NONE, SPRITE.transition_crafting_bg, "Element", 0, myScale, 0, 0, 0, 0, ConstantsApp.STAGE_WIDTH/1024f, 0, 0));
		// Narrower stages would shrink the background below full size, so it is clamped back to
		// scale 1 and y 0; a 960 stage gives 0.9375, which is clamped.
		if (bg.scale < 1.0f) {
			bg.scale = 1.0f;
			bg.y = 0;
		}
		
		_stationName = addElement(new TextLocalized("forge", FONT.Avenir_White, TextAnchor.MiddleCenter, 0, 0, 0, 0, -280f, -3));
		
		_upperTray = addElement(new Element(ASSET.NONE, SPRITE.ui_stations_frame, "Element", 0, -385, -50, 0, 0, 0, 1.0f, 0, 0));
		_middleTray = addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, -60, 0, 0, 0, 1, 0, 0));
		
		_bigFrames = new List<Element>();
		_bigIcons = new List<Element>();
		_smallIcons = new List<Element>();
		
		_scoreNumber = addElement(new TextElement(string.Empty, TextAnchor.MiddleCenter, 0, 3.5f, 0, FONT.Butch_Sundance, string.Empty, 0f, -15f, -100f));
		_scoreBarFrame = addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", -9, 0, 0, 0, 0, 0, 1, 0, 0));
		
		// The three XP labels sit above the low, medium and high stars, whose x positions are
		// -100, 65 and 230 under the -9 frame offset.
		_scoreBarFrame.addElement(new TextElement("+"+(Station.GetXpReward(1, WEAPON_CLASS.NONE)) + "XP", TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, -110f, 305.8f));
		_scoreBarFrame.addElement(new TextElement("+"+(Station.GetXpReward(2, WEAPON_CLASS.NONE)) + "XP", TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, 55f, 305.8f));
		_scoreBarFrame.addElement(new TextElement("+"+(Station.GetXpReward(3, WEAPON_CLASS.NONE)) + "XP", TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, 220f, 305.8f));
		
		_scoreBarFrame.addElement(new Element(ASSET.NONE, SPRITE.transition_score_meter_1, "Element", 7, 241.8f, -30, 0, 0, 0, 1.0f, 0, 0));
		// Its scaleX is the fill amount that `nextStation` zeroes, `ScaleUpBar` tweens and
		// `_checkStarBounce` tests against the star thresholds.
		_scoreBar = _scoreBarFrame.addElement(new Element(ASSET.NONE, SPRITE.transition_score_meter_2, "Element", -200, 241.8f, -20, 0, 0, 0, 1.0f, 0, 0));
		_scoreBarFrame.addElement(new Element(ASSET.NONE, SPRITE.transition_score_meter_3, "Element", 7, 241.8f, -10, 0, 0, 0, 1.0f, 0, 0));
		
		_starLow = _scoreBarFrame.addElement(new Element(ASSET.NONE, SPRITE.transition_score_star_1, "Element", -100, 235.8f, -100, 0, 0, 0, 0.7f, 0, 0));
		_starMed = _scoreBarFrame.addElement(new Element(ASSET.NONE, SPRITE.transition_score_star_2, "Element", 65, 235.8f, -100, 0, 0, 0, 0.7f, 0, 0));
		_starHigh = _scoreBarFrame.addElement(new Element(ASSET.NONE, SPRITE.transition_score_star_3, "Element", 230, 235.8f, -100, 0, 0, 0, 0.7f, 0, 0));
		
		// Starts at x -200, left of every star, so the first star test can pass; stopped until a
		// star is reached.
		_starParticles = _scoreBarFrame.addElement(new ParticleElement(ASSET.transition_star_glow, SPRITE.NONE, string.Empty, -200, 0, 0, 0, 0, 0, 1.0f, 0, 0));
		_starParticles.Stop();
		
		// Small icons
		var i = 0;
		foreach (STATION station in SaveData.savedGame.currWeapon.getStations()) {
			// Icons spread evenly from -280 to 280 using integer division; with 5 stations they
			// land at -280, -140, 0, 140 and 280.
			_smallIcons.Add(this._upperTray.addElement(new Element(ASSET.NONE, getMiniIcon(station), "Element", -280 + (560 * i / (SaveData.savedGame.currWeapon.getStations().Count-1)), -48, -1, 0, 0, 0, 1, 0, 0)));
			i++;
		}
		
		// Big icons
		for (var i2 = 0; i2 < _stations.Length; i2++) {
			// Frame i sits at x 575*i, matching the offsets `scrollStation` and `goToResults` use
			// for the tray.
			_bigFrames.Add(this._middleTray.addElement(new Element(ASSET.NONE, SPRITE.transition_station_frame, "Element", spacingBigIcon * i2, 0, 0, 0, 0, 0, 1, 0, 0)));
			_bigIcons.Add(this._bigFrames[i2].addElement(new Element(ASSET.NONE, getBigIcon(_stations[i2]), "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0)));
		}
		
		// Door things
		_smashParticles1 = addElement(new Element(ASSET.Transition_logo_smash_1, SPRITE.NONE, "Element", 0, 0, -35, 0, 0, 0, 1, 0, 0));
		
		// Also calls `hideItAll`, which does nothing here because the screen is still at y 770.
		addNewHighlight();
	}
	
	private void changeStationText()
	{
		// The label follows the first queued station, not `_stationIndex`; unknown values leave
		// the text unchanged.
		switch (_stations[0]) 
		{
			case STATION.STATION_FORGE:
				_stationName.setText("forge");
				break;
			case STATION.STATION_HAMMER:
				_stationName.setText("hammer");
				break;
			case STATION.STATION_QUENCH:
				_stationName.setText("quench");
				break;
			case STATION.STATION_GRIND:
				_stationName.setText("grind");
				break;
			case STATION.STATION_WRAP:
				_stationName.setText("wrap");
				break;
			default:
				break;
		}
	}
	
	private SPRITE getMiniIcon(STATION get) {
		switch (get) {
			case STATION.STATION_FORGE:
				return SPRITE.ui_stations_forge_frame;
			case STATION.STATION_HAMMER:
				return SPRITE.ui_stations_hammer_frame;
			case STATION.STATION_QUENCH:
				return SPRITE.ui_stations_quench_frame;
			case STATION.STATION_GRIND:
				return SPRITE.ui_stations_grind_frame;
			case STATION.STATION_WRAP:
				return SPRITE.ui_stations_wrap_frame;
			default:
				return SPRITE.ui_stations_forge_frame;
		}
	}
	
	private SPRITE getMiniIconHighlight(STATION get) {
		switch (get) {
			case STATION.STATION_FORGE:
				return SPRITE.ui_stations_forge;
			case STATION.STATION_HAMMER:
				return SPRITE.ui_stations_hammer;
			case STATION.STATION_QUENCH:
				return SPRITE.ui_stations_quench;
			case STATION.STATION_GRIND:
				return SPRITE.ui_stations_grind;
			case STATION.STATION_WRAP:
				return SPRITE.ui_stations_wrap;
			default:
				return SPRITE.ui_stations_forge;
		}
	}
	
	private SPRITE getBigIcon(STATION get) {
		switch (get) {
			case STATION.STATION_FORGE:
				return SPRITE.transition_station_forge;
			case STATION.STATION_HAMMER:
				return SPRITE.transition_station_hammer;
			case STATION.STATION_QUENCH:
				return SPRITE.transition_station_quench;
			case STATION.STATION_GRIND:
				return SPRITE.transition_station_grind;
			case STATION.STATION_WRAP:
				return SPRITE.transition_station_wrap;
			default:
				return SPRITE.transition_station_forge;
		}
	}
	
	/// <summary>
	/// Called once per station: it advances the index, prepares the score and starts the chain that
	/// ends in `countTheScore`.
	/// </summary>
	public void nextStation(int prevScore, string contratsString, float pUnitScore, SCORE_UNIT_TYPE pUnitScoreType){
		
		_stationIndex++;
		
		_unitScore = pUnitScore;
		
		// The score is clamped into [low, high] so the count-up never passes 100 and `ScaleUpBar`
		// never needs its below-low branch; clamping up from below forces quality 1.
		if (_unitScore > WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ)) { 
			_unitScore = WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ); 
		}
		if (_unitScore < WMCloud.instance.getFloat(CLOUD.FLOAT_LOW_UNIT_REQ)) { 
			_unitScore = WMCloud.instance.getFloat(CLOUD.FLOAT_LOW_UNIT_REQ); 
			WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, 1);
		}
		_unitScoreType = pUnitScoreType;
		
		// Emptying the bar before the slide-in lets the star checks in `update` fire again as the
		// bar refills.
		_scoreBar.scaleX = 0f;
		
		switch (_unitScoreType)
		{
			case SCORE_UNIT_TYPE.HITS:
				break;
			case SCORE_UNIT_TYPE.SECONDS_REMAINING:
				break;
			case SCORE_UNIT_TYPE.SECONDS_TAKEN:
				break;
			default:
				break;
		}
		
		changeStationText();
		
		// The screen slides from 770 to 0, then waits a quarter second before the doors close.
		_tween.tween(this, 1.15f, new Dictionary<string, float>(){{"y", 0}}, true, EASE.EASE_EXPO).onComplete( delegate {
			_tween.timer(0.25f).onComplete(this.slamTheDoors);
		});
	}
	
	public void TryContinue() {
		// Both the player and the automatic timer in `ScaleUpBar` call this; clearing the flag
		// makes only the first caller proceed to the results.
		if (!_enableContinueInput) { return; }
		_enableContinueInput = false;
		
		_tween.tween(_scoreNumber, 0.4f, new Dictionary<string, float>(){{"scale", 0}}, true, EASE.EASE_OUT).onComplete(goToResults);
		
	}
	
	private void addNewHighlight()
	{
		// The previous glow is flagged for deletion rather than removed at once.
		if (_highlight != null) {
			_highlight.doDelete = true;
		}
		
		// The glow goes on the small icon whose index matches the first station's type, forge 0
		// through wrap 4, which assumes the upper tray lists all five in that order.
		switch (_stations[0]) {
			case STATION.STATION_FORGE:
				_highlight = _smallIcons[0].addElement(new Element(ASSET.NONE, SPRITE.ui_stations_glow, "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0));
				break;
			case STATION.STATION_HAMMER:
				_highlight = _smallIcons[1].addElement(new Element(ASSET.NONE, SPRITE.ui_stations_glow, "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0));
				break;
			case STATION.STATION_QUENCH:
				_highlight = _smallIcons[2].addElement(new Element(ASSET.NONE, SPRITE.ui_stations_glow, "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0));
				break;
			case STATION.STATION_GRIND:
				_highlight = _smallIcons[3].addElement(new Element(ASSET.NONE, SPRITE.ui_stations_glow, "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0));
				break;
			case STATION.STATION_WRAP:
				_highlight = _smallIcons[4].addElement(new Element(ASSET.NONE, SPRITE.ui_stations_glow, "Element", 0, 0, -1, 0, 0, 0, 1, 0, 0));
				break;
		}
		
		// The icon inside the glow uses the station at `_stationIndex`, so it can differ from the
		// icon the glow is attached to.
		_highlight.addElement(new Element(ASSET.NONE, getMiniIconHighlight(_stations[_stationIndex]), "Element", 0, 0, -2, 0, 0, 0, 1, 0, 0));
		
		_tween.tween(_highlight, TOTAL_COUNTUP_TIME, new Dictionary<string, float>(){{"alpha", 1}}, true, EASE.EASE_IN);
		
		hideItAll();
	}
	
	private void slamTheDoors()
	{
		// `_stationIndex` was already incremented, so index - 1 is the frame of the station just
		// finished; doors start apart at x -251 and 269 and meet at 9.
		_door1 = _bigFrames[_stationIndex-1].addElement(new Element(ASSET.NONE, SPRITE.transition_logo_frame_1, "Element", -251, -14, -5, 0, 0, 0, 1, 0, 0, 0, "Default", 0.0f));
		_door2 = _bigFrames[_stationIndex-1].addElement(new Element(ASSET.NONE, SPRITE.transition_logo_frame_2, "Element", 269, -14, -5, 0, 0, 0, 1, 0, 0, 0, "Default", 0.0f));
		
		_tween.tween(_door1, 0.35f, new Dictionary<string, float>(){{"x", 9}, {"alpha", 1}}, false, EASE.EASE_EXPO_IN);
		// Only the second door's completion continues the chain, since both tweens last the same
		// 0.35 s.
		_tween.tween(_door2, 0.35f, new Dictionary<string, float>(){{"x", 9}, {"alpha", 1}}, false, EASE.EASE_EXPO_IN).onComplete (delegate {
			_smashParticles1.root.GetComponent<ParticleSystem>().Play();
			
			// Pitch varies randomly between 1.0 and 1.1 so repeated slams do not sound identical.
			WMCloud.instance.sound.playClip(SOUND.maa_sfx_starslam, 0.5f, false, false, false,
			1 + UnityEngine.Random.value*0.1f);
			WMCloud.instance.sound.playClip(SOUND.maa_sfx_rockhit, 0.15f, false, false, false,
			1 + UnityEngine.Random.value*0.1f);
			WMCloud.instance.sound.playClip(SOUND.maa_sfx_steambubbles_ending, 0.08f, true, false, false,
			0.6f + UnityEngine.Random.value*0.1f);
			
			countTheScore();
		});
	}
	
	private void countTheScore()
	{
		// The big icon is removed under the closed doors, which are left in its place.
		_bigIcons[_stationIndex-1].doDelete = true;
		
		_countupScore = 0;
		_scoreNumber.setText(string.Empty);
		_scoreNumber.scale = 0;
		
		// Counting and the bar fill begin only after the number has popped from scale 0 to 1.
		_tween.tween(_scoreNumber, 0.2f, new Dictionary<string, float>(){{"scale", 1}}, true, EASE.EASE_OUT, 0.15f)
		.onComplete (delegate {
			_countingUp = true;
			ScaleUpBar();
			
			Debug.Log(_unitScore + " / " + WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ) + " = " + (_unitScore/WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ)));
		});
	}
	
	/// <summary>
	/// Shows the score as a percentage of the high requirement, rising linearly over 1.5 s. With a
	/// score of 20 and a high requirement of 30, the target is 66.67 and the rate is 44.4 per
	/// second. After 0.75 s it shows 33, and it stops once the floored value reaches 66.
	/// </summary>
	private void countUp(float dt=0)
	{
		if (_countingUp)
		{
			if (_countingIncrPerSec == -1) { _countingIncrPerSec = (_unitScore / TOTAL_COUNTUP_TIME) / WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ) * 100; }
			
			if (_unitScore != _countupScore) 
			{
				if (_countingTimePassed < TOTAL_COUNTUP_TIME) {
					// The value comes from elapsed time, not from summing steps, so uneven frame
					// times cannot build up error; after 1.5 s the exact target is used.
					_countupScore = _countingIncrPerSec*_countingTimePassed;
				}else{
					_countupScore = (_unitScore/WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ))*100;
				}
			}
			_scoreNumber.setText(string.Format("{0:f0}", _countupScore));
			
			// Pitch rises with the shown value, from 1.0 at 0 to 1.5 at 100.
			WMCloud.instance.sound.playClip(SOUND.maa_sfx_pointcounter_shorter, 0.3f, false, false, false,
			1 + 0.005f*_countupScore);
			
			_countingTimePassed += dt;
			
			// A zero score stops at once, since its target of 0 gives nothing to count.
			if (Mathf.Floor(_countupScore) >= Mathf.Floor((_unitScore/WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ))*100) || _unitScore ==0)
			{
				_countingUp = false;
				
				_countingTimePassed = 0;
				_countingIncrPerSec = -1;
				Debug.Log("Done counting up");
			}
		}
	}
	
	private void ScaleUpBar()
	{
		float percentToSet = 0;
		
		// Below the low requirement the bar fills only up to 0.237. Above it, the span from low to
		// high maps onto the remaining 0.763. With low 10 and high 30, a score of 20 gives 0.237 +
		// 0.763*0.5 = 0.6185, short of the 0.625 medium-star threshold.
		if (_unitScore >= WMCloud.instance.getFloat(CLOUD.FLOAT_LOW_UNIT_REQ))
		{
			percentToSet = ((_unitScore - WMCloud.instance.getFloat(CLOUD.FLOAT_LOW_UNIT_REQ)) / (WMCloud.instance.getFloat(CLOUD.FLOAT_HIGH_UNIT_REQ) - WMCloud.instance.getFloat(CLOUD.FLOAT_LOW_UNIT_REQ)))*0.763f + 0.237f;
			
			if (percentToSet >= 1) { 
				percentToSet = 1; 
			}
		}
		else
		{
			percentToSet = (_unitScore / WMCloud.instance.getFloat(CLOUD.FLOAT_LOW_UNIT_REQ) ) * 0.237f;
		}
		
		// The bar fills over the same 1.5 s as the number; after it finishes, the player may
		// continue, and the screen moves on by itself after another 1.5 s.
		_tween.tween(_scoreBar, TOTAL_COUNTUP_TIME, new Dictionary<string, float>(){{"scaleX", percentToSet}}, true, EASE.LINEAR).onComplete( delegate {
			_enableContinueInput = true;
			_tween.timer(TOTAL_COUNTUP_TIME).onComplete(delegate{ TryContinue(); });
		});
	}
	
	private void scrollStation()
	{
		_tween.tween(_highlight, 1, new Dictionary<string, float>(){{"alpha", 0}}, true, EASE.EASE_OUT).onComplete( delegate {
			addNewHighlight();
		});
		_tween.tween(_stationName, 0.25f, new Dictionary<string, float>(){{"alpha", 0}}, true, EASE.EASE_OUT).onComplete( changeStationText);
		// Fades the label back in after the 0.25 s fade-out and text change.
		_tween.tween(_stationName, 0.25f, new Dictionary<string, float>(){{"alpha", 1}}, true, EASE.EASE_IN, 0.35f, "uniq");
		
		// Scrolls the tray so the frame at 575*index lands at x 0.
		_tween.tween(_middleTray, 0.6f, new Dictionary<string, float>(){{"x", -spacingBigIcon*_stationIndex}}, true, EASE.EASE_EXPO);
	}
	
	private void hideItAll()
	{
		// Skipping the tween when already hidden avoids restarting a slide that has nothing to
		// move.
		if (this.y != 770f)
		{
			_tween.tween(this, 1.15f, new Dictionary<string, float>(){{"y", 770f}}, true, EASE.EASE_EXPO);
		}
	}
	
	private void goToResults()
	{
		var dict = new Dictionary<string,string>();
		dict.Add("Weapon", Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name));
		WMFlurryManager.instance.fireEvent("CraftFinish", dict);
		
		_tween.tween(_stationName, 0.4f, new Dictionary<string, float>(){{"alpha", 0}}, true, EASE.EASE_OUT);
		// Scrolls 2.5 frame spacings past the current frame so the tray leaves the view before the
		// results flow opens.
		_tween.tween(_middleTray, 1.2f, new Dictionary<string, float>(){{"x", -spacingBigIcon*(_stationIndex+2.5f)}}, true, EASE.EASE).onComplete ( delegate {
			ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_RESULT_OPEN);
		});
	}
	#endregion
}
