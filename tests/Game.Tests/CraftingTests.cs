// Crafting from the armory, from the host; in this process, each station's scoring of a good and a bad play
// (the crafting level built and played as Main and a player do) and the quality the result draws from it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CraftingTests
{
	private static CraftDriver _last;
	private static float _unitScore;

	/// <summary>Updates the crafting HUD and the world each frame, as Main does.</summary>
	private class CraftDriver : MonoBehaviour
	{
		public ScreenBase hud;
		public World world;
		private TimeKeeper _time = new TimeKeeper();

		private void Update()
		{
			hud.update(Time.unscaledDeltaTime);
			world.update(_time.deltaTime);
		}
	}

	[Fact]
	public void theArmoryCraftsTheWeaponsNextStationWithItsMaterialsThenRefusesWhatTheyNoLongerPay()
	{
		string _data = Play.savedGame(pGame => { pGame.invCoins = 150; pGame.invBronze = 20; pGame.tutorialForge = false; });
		string _output = Play.host(_data, "wait 10", "tap 130 130", "wait 3", "scene", "tap 121 106", "wait 10", "tap 512 384", "down 200 268", "wait 45", "up 200 268", "scene",
			"wait 10", "tap 120 120", "wait 3", "tap 121 106", "wait 2", "scene", "tap 512 299", "wait 1", "tap 963 703", "wait 3", "scene");
		string[] _scenes = _output.Split("> scene\n");
		Assert.Contains("\"Barbarian Sword\"", _scenes[1]);
		Assert.Contains("\"POW\"", _scenes[1]);
		Assert.Contains("\"100\"", _scenes[1]);
		Assert.Contains("\"A crude weapon.\"", _scenes[2]);
		Assert.Contains("\"Not enough materials\"", _scenes[3]);
		Assert.Contains("ElementManager COLLECTION", _scenes[4]);
		Assert.Contains("\"Tier II\"", _scenes[4]);

		Play.loaded(_data);
		Assert.Equal(50, SaveData.savedGame.invCoins);
		Assert.Equal(0, SaveData.savedGame.invBronze);
		Assert.Equal(2, SaveData.savedGame.weapons[WEAPON.SWORD_CONAN].getTierCurrent());
		Assert.Equal(STATION.STATION_HAMMER, SaveData.savedGame.weapons[WEAPON.SWORD_CONAN].getCurrentStation());
	}

	[Theory]
	[InlineData(WEAPON.SWORD_CONAN, 0)]
	[InlineData(WEAPON.SWORD_CONAN, 1)]
	[InlineData(WEAPON.SWORD_CONAN, 2)]
	[InlineData(WEAPON.SWORD_CONAN, 3)]
	[InlineData(WEAPON.SWORD_FROST, 4)]
	public void aStationScoresAGoodPlayAboveABadOneAndTheQualityFollows(WEAPON pWeapon, int pStation)
	{
		float _bad = craft(pWeapon, pStation, false);
		Assert.Equal((int)SCORE.BRONZE, WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY));
		float _good = craft(pWeapon, pStation, true);
		Assert.True(_good > _bad, _good + " > " + _bad);
		Assert.True(WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY) >= (int)SCORE.SILVER, _good + " / " + _bad);
	}

	[Fact]
	public void theAdvancedGrinderRunsWhileTheBladeIsHeldThroughTapsOfTheSpinButtonAndStopsWhenTheBladeIsLetGoOnIt()
	{
		scene(WEAPON.SWORD_SHAMSHIR, 3); // a rare weapon's grind: the advanced one, with the spin button (904, 120)
		SaveData.savedGame.tutorialGrindAdv = false;
		begin();
		for (int i = 0; i < 35; i++) Play.frame();
		finger(0, 512, 300, true);
		finger(1, 904, 120, true);
		finger(1, 904, 120, false);
		Assert.True(WMCloud.instance.sound.isPlaying(SOUND.maa_sfx_grinder_loop));
		finger(0, 904, 120, true);
		finger(0, 904, 120, false);
		Assert.False(WMCloud.instance.sound.isPlaying(SOUND.maa_sfx_grinder_loop));
	}

	[Fact]
	public void aCommonWeaponIsForgedAtTheBasicForge()
	{
		string _data = Play.savedGame(pGame => { pGame.invCoins = 150; pGame.invBronze = 20; });
		string _output = Play.host(_data, "wait 10", "tap 130 130", "wait 3", "tap 121 106", "wait 10", "tap 512 384", "wait 2", "scene");
		Assert.Contains("\"Heat the metal: hold left or right to keep the heat inside the moving zone.\"", _output);
	}

	[Fact]
	public void aHammerTapOnABigRingIsGoodAndOnlyOnceTheRingHasShrunkIsItPerfect()
	{
		scene(WEAPON.SWORD_CONAN, 1);
		begin();
		GameObject _ring = null;
		for (int i = 0; i < 35 * 5 && _ring == null; i++) { Play.frame(); _ring = seen("glow_round").FirstOrDefault(); }
		for (int i = 0; i < 8; i++) Play.frame();
		WMCloud.instance.sound.stopClip(SOUND.Ilmarinen_hammer); // still playing from an earlier crafting in this process
		WMCloud.instance.sound.stopClip(SOUND.sword_small_clang07);
		Play.tap(screen(_ring).x, screen(_ring).y);
		Assert.True(WMCloud.instance.sound.isPlaying(SOUND.sword_small_clang07));
		Assert.False(WMCloud.instance.sound.isPlaying(SOUND.Ilmarinen_hammer));
		Action _perfect = player(STATION.STATION_HAMMER, true);
		for (int i = 0; i < 35 * 2 && !WMCloud.instance.sound.isPlaying(SOUND.Ilmarinen_hammer); i++) _perfect();
		Assert.True(WMCloud.instance.sound.isPlaying(SOUND.Ilmarinen_hammer));
	}

	[Fact]
	public void theResultAddsTheXpOfTheQualityAndNamesIt()
	{
		foreach (SCORE _quality in new SCORE[] { SCORE.GOLD, SCORE.BRONZE }) {
			scene(WEAPON.SWORD_CONAN, 0);
			WMCloud.instance.setInt(CLOUD.INT_WEAPON_QUALITY, (int)_quality);
			ScreenBase _result = new ScreenCraftingResult(SCREEN.CRAFTING_RESULT, GameObject.Find("UI Content").transform);
			Assert.Equal(_quality == SCORE.GOLD ? 90 - 50 : 58 - 50, SaveData.savedGame.currWeapon.getTierXP());
			Assert.Contains(Scene.objects, pObject => pObject.activeInHierarchy && pObject.GetComponents<tk2dTextMesh>().Length > 0
				&& pObject.GetComponents<tk2dTextMesh>()[0].text == (_quality == SCORE.GOLD ? "A masterpiece!" : "A crude weapon."));
			_result.dispose();
		}
	}

	/// <summary>A saved game with pWeapon at its station pStation (each crafting moves it on one), that station's tutorial seen; the start scene.</summary>
	private static void scene(WEAPON pWeapon, int pStation)
	{
		if (_last != null) {
			_last.hud.dispose();
			_last.world.dispose();
			_last = null;
		}
		Play.savedGame(pGame => {
			pGame.currWeapon = pGame.weapons[pWeapon];
			for (int i = 0; i < pStation; i++) pGame.currWeapon.upgrade(0);
			pGame.tutorialForge = pGame.tutorialHammer = pGame.tutorialQuench = pGame.tutorialGrind = pGame.tutorialWrap = false;
		});
		Play.scene();
		WMCloud.instance.localization.init();
		ConstantsPool.instance.init();
	}

	/// <summary>The crafting level built and begun as Main and the armory leave it, its station played well or not at all; answers the unit score it ends with.</summary>
	private static float craft(WEAPON pWeapon, int pStation, bool pGood)
	{
		scene(pWeapon, pStation);
		_unitScore = -1;
		WMCloud.instance.dispatcher.addEventListener(EVENT.STATION_COMPLETE, _onStationComplete);
		begin();
		Action _play = player(SaveData.savedGame.currWeapon.getCurrentStation(), pGood);
		for (int i = 0; i < 45 * 35 && _unitScore < 0; i++) _play();
		pointer(512, 384, false);
		Play.frame();
		WMCloud.instance.dispatcher.removeEventListener(EVENT.STATION_COMPLETE, _onStationComplete);
		return _unitScore;
	}

	/// <summary>The crafting level of the scene's weapon built and begun as Main and the armory leave it.</summary>
	private static void begin()
	{
		WMCloud.instance.setInt(CLOUD.INT_CRAFTING_DIFFICULTY, 1);
		WorldCrafting _world = new WorldCrafting();
		GameObject _ui = GameObject.Find("UI Content");
		_last = _ui.AddComponent<CraftDriver>();
		_last.world = _world;
		_last.hud = new ScreenCraftingHud(SCREEN.CRAFTING_HUD, _ui.transform);
		_last.hud.isOnTop = true;
		_world.start();
		Play.tap(512, 384);
	}

	private static void _onStationComplete(WMEvent pEvent) { _unitScore = pEvent.data.getFloat("unitScore"); }

	/// <summary>The shown (not transparent) objects of those names, in the order they were made.</summary>
	private static List<GameObject> seen(params string[] pNames)
	{
		return Scene.objects.FindAll(pObject => pObject.activeInHierarchy && Array.IndexOf(pNames, pObject.name) >= 0
			&& (pObject.GetComponents<SpriteRenderer>().Length == 0 || pObject.GetComponents<SpriteRenderer>()[0].color.a > 0));
	}

	/// <summary>The screen point of a world object of the crafting stage (its x, its y from the top).</summary>
	private static Vector3 screen(GameObject pObject) { return new Vector3(pObject.transform.position.x, 768 + pObject.transform.position.y, 0); }

	private static void pointer(float pX, float pY, bool pHeld) { Input.feedMouse(new Vector3(pX, pY, 0), pHeld); Play.frame(); }
	private static void finger(int pFinger, float pX, float pY, bool pHeld) { Input.feedTouch(pFinger, new Vector3(pX, pY, 0), pHeld); Play.frame(); }

	/// <summary>A good or a bad player of the station, as one frame's (or a gesture's) play. A bad one does nothing, or at
	/// the forge holds the heat against the left end of its bar.</summary>
	private static Action player(STATION pStation, bool pGood)
	{
		if (!pGood) return pStation == STATION.STATION_FORGE ? () => pointer(200, 268, true) : (Action)Play.frame;
		int _held = 0, _frames = 0;
		float _x = 512, _target = 1000, _was = float.NaN;
		GameObject _ring = null;
		Dictionary<GameObject, float> _before = new Dictionary<GameObject, float>();
		List<GameObject> _visited = new List<GameObject>();
		switch (pStation) {
			case STATION.STATION_FORGE:
				// hold the bellows on the side that brings the heat indicator's speed towards the gap to the nearest heat range
				return () => {
					float _heat = seen("forge_indicator_2")[0].transform.position.x;
					float _range = seen("forge_zone_green", "forge_zone_red").Select(pRange => pRange.transform.position.x).OrderBy(pX => Mathf.Abs(pX - _heat)).First();
					float _speed = float.IsNaN(_was) ? 0 : (_heat - _was) * 35;
					_was = _heat;
					int _side = _speed < Mathf.Clamp(4 * (_range - _heat), -500, 500) ? 1 : -1;
					if (_side != _held && _held != 0) pointer(512 + 312 * _held, 268, false);
					_held = _side;
					pointer(512 + 312 * _held, 268, true);
				};
			case STATION.STATION_HAMMER:
				// tap each ring's circle 0.75 s after the ring appears (it has shrunk to a perfect hit)
				return () => {
					List<GameObject> _rings = seen("glow_round");
					if (_rings.Count == 0 || _rings[0] != _ring) { _ring = _rings.Count > 0 ? _rings[0] : null; _frames = 0; }
					if (_ring != null && ++_frames >= 26) { Play.tap(screen(_ring).x, screen(_ring).y); _ring = null; }
					else Play.frame();
				};
			case STATION.STATION_QUENCH:
				// as a move comes onto the bar at the centre: swipe its way (begun a frame early), or hold from a tap to the next
				return () => {
					foreach (GameObject _move in seen("quench_button_swipe_up", "quench_button_swipe_down", "quench_button_tap")) {
						float _d = Mathf.Abs(_move.transform.position.x - 512);
						bool _coming = _before.ContainsKey(_move) && _d < _before[_move];
						_before[_move] = _d;
						if (!_coming) continue;
						if (_move.name == "quench_button_tap" && _d <= 6.8f) { pointer(512, 384, _held == 0); _held = 1 - _held; return; }
						if (_move.name != "quench_button_tap" && _d > 6.8f && _d <= 20.2f) {
							float _y = _move.name == "quench_button_swipe_up" ? 504 : 264;
							pointer(512, 384, true); pointer(512, _y, true); pointer(512, _y, false);
							return;
						}
					}
					pointer(512, 384, _held == 1);
				};
			case STATION.STATION_GRIND:
				// hold the blade to the wheel and drag it across every spot and back, then swipe up to flip it
				return () => {
					float _blade = GameObject.Find("GrindBlade").transform.position.x;
					if ((_blade - _target) * (_target - 512) >= 0) {
						_target = 1024 - _target;
						if (++_frames % 2 == 0) {
							pointer(_x, 300, false); pointer(512, 300, true); pointer(512, 420, true); pointer(512, 420, false);
							for (int i = 0; i < 18; i++) Play.frame();
							_x = 512;
						}
					}
					_x += _target > _blade ? 9 : -9;
					pointer(_x, 300, true);
				};
			default:
				// press on the lit point and drag to each next point as it lights up; then swipe down to tighten
				return () => {
					GameObject _next = seen("wrap_path_start", "wrap_path_joint").Find(pPoint => !_visited.Contains(pPoint));
					if (_next != null) { _visited.Add(_next); pointer(screen(_next).x, screen(_next).y, true); _frames = 0; return; }
					if (++_frames < 4) { Play.frame(); return; }
					pointer(512, 700, false); pointer(512, 700, true); pointer(512, 500, true); pointer(512, 500, false);
				};
		}
	}
}
