// The fighting rules jobs rest on, in this process: enemies as WorldFighting builds and judges them, and quick-time
// events as the fighting HUD builds them for an elite's action.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesTests
{
	/// <summary>
	/// Null until ELITE_QTE_END arrives. Both are static and outlive a test: _last holds the
	/// previous test's driver so it can be disposed.
	/// </summary>
	private static bool? _qtePass;
	private static FightDriver _last;

	/// <summary>Updates the HUD and the world each frame, as Main does.</summary>
	private class FightDriver : MonoBehaviour
	{
		public ScreenBase hud;
		public World world;
		/// <summary>
		/// The world gets its own TimeKeeper's delta, while the HUD gets unscaled time.
		/// </summary>
		private TimeKeeper _time = new TimeKeeper();

		private void Update()
		{
			hud.update(Time.unscaledDeltaTime);
			if (world != null) world.update(_time.deltaTime);
		}
	}

	/// <summary>The fighting HUD on top of the screens (with the player's health as the world's player leaves it, when no world is given).</summary>
	private static void hud(World pWorld = null)
	{
		GameObject _ui = GameObject.Find("UI Content");
		// With no world, nothing else sets the maximum health, so it is set to 12 here.
		if (pWorld == null) WMCloud.instance.setInt(CLOUD.INT_HEALTH_MAX, 12);
		FightDriver _driver = _ui.AddComponent<FightDriver>();
		_driver.hud = new ScreenFightingHud(SCREEN.FIGHTING_HUD, _ui.transform);
		_driver.hud.isOnTop = true;
		_driver.world = pWorld;
		_last = _driver;
	}

	/// <summary>The start scene with what Main readies before a fight; the previous test's world and HUD are let go first, as Main lets a world go.</summary>
	private static void scene(Action<GameData> pChange = null)
	{
		if (_last != null) {
			_last.hud.dispose();
			if (_last.world != null) _last.world.dispose();
			_last = null;
		}
		Play.savedGame(pChange);
		Play.scene();
		WMCloud.instance.localization.init();
		ConstantsPool.instance.init();
	}

	/// <summary>A level with pWeapon, its fighting tutorials seen, built and started as Main does once its scene is loaded; the tap that begins it.</summary>
	private static void fight(int pWorld, int pLevel, WEAPON pWeapon = WEAPON.SWORD_CONAN)
	{
		scene(pGame => {
			pGame.currWeapon = pGame.weapons[pWeapon];
			// Every fighting tutorial is cleared, since a tutorial holds the fight until its move
			// is made.
			pGame.tutorialHigh = pGame.tutorialLow = pGame.tutorialRight = pGame.tutorialWrong = pGame.tutorialCounter = false;
			pGame.tutorialSpearAtk1 = pGame.tutorialSpearAtk2 = pGame.tutorialSpearAtk3 = false;
			pGame.tutorialShieldAtk1 = pGame.tutorialShieldAtk2 = pGame.tutorialShieldAtk3 = false;
			pGame.tutorialEliteQTE = pGame.tutorialWall = pGame.tutorialFalling = pGame.tutorialNuke = false;
		});
		WMCloud.instance.setInt(CLOUD.INT_WORLD, pWorld);
		WMCloud.instance.setInt(CLOUD.INT_LEVEL, pLevel);
		WorldFighting _world = new WorldFighting();
		hud(_world);
		_world.start();
		Play.tap(512, 384);
	}

	/// <summary>Runs frames until pReady (at most 10 s) for the first enemy of a prefab of pEnemies ("A|B"), given its distance ahead; answers its Animator.</summary>
	private static Animator until(string pEnemies, Func<float, Animator, bool> pReady)
	{
		// 350 frames at 1/35 s make 10 s.
		for (int i = 0; i < 350; i++) {
			GameObject _enemy = null;
			// Keeps the first prefab found, in the order given.
			foreach (string _prefab in pEnemies.Split('|')) _enemy = _enemy ?? GameObject.Find(_prefab + "(Clone)");
			if (_enemy != null) {
				Animator _animator = _enemy.GetComponent<Animator>();
				// Distance is the enemy's x minus the player's, so it is positive ahead.
				if (pReady(_enemy.transform.position.x - GameObject.Find("Player(Clone)").transform.position.x, _animator)) return _animator;
			}
			Play.frame();
		}
		// Throws rather than returning null, so a condition never met fails with the prefab names.
		throw new Exception("not reached: " + pEnemies);
	}

	private static void send(EVENT pEvent) { WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(pEvent)); }

	/// <summary>The player's attack (pAttack, as the HUD's buttons send it) lands: its clip's hit frame comes.</summary>
	private static void strike(EVENT pAttack)
	{
		send(pAttack);
		// One frame starts the attack, then its hit frame comes, then 10 frames (about 0.29 s) let
		// the result play out.
		Play.frame();
		EngineLoop.animationEvent("AnimationAttackHit", "");
		for (int i = 0; i < 10; i++) Play.frame();
	}

	private static int kills { get { return WMCloud.instance.getInt(CLOUD.INT_LEVEL_KILLS); } }
	private static int health { get { return WMCloud.instance.getInt(CLOUD.INT_HEALTH); } }

	[Fact]
	public void anEnemyHitWithTheAttackItCallsForDiesAndCountsAsAKillWhileAWrongAttackIsThrownBack()
	{
		fight(1, 1);
		int _kills = kills;
		until("Enemy_Axe_HIGH|Enemy_Sword_HIGH", (pDistance, pAnimator) => pDistance < 200);
		// A low strike at a high enemy must change neither kills nor health.
		strike(EVENT.INPUT_LOW);
		Assert.Equal(_kills, kills);
		Assert.Equal(12, health);

		Animator _enemy = until("Enemy_Axe_HIGH|Enemy_Sword_HIGH", (pDistance, pAnimator) => pAnimator.stateName == "prepare" && pDistance < 200);
		strike(EVENT.INPUT_HIGH);
		Assert.Equal(_kills + 1, kills);
		Assert.Equal("die", _enemy.stateName);
	}

	[Fact]
	public void aCounteredSpearmanFallsToTheAttackHeTurnsToAndStrikesBackAtAnotherOrStumblesBeforeASpear()
	{
		fight(5, 3);
		int _kills = kills;
		until("Enemy_SPEAR_COUNTER", (pDistance, pAnimator) => pDistance < 400);
		send(EVENT.COUNTER_START);
		Animator _enemy = until("Enemy_SPEAR_COUNTER", (pDistance, pAnimator) => pAnimator.stateName == "counter");
		strike(EVENT.INPUT_HIGH);
		Assert.Equal(_kills + 1, kills);
		Assert.Equal("die", _enemy.stateName);
		Assert.Equal(12, health);

		fight(5, 3);
		until("Enemy_SPEAR_COUNTER", (pDistance, pAnimator) => pDistance < 400);
		send(EVENT.COUNTER_START);
		until("Enemy_SPEAR_COUNTER", (pDistance, pAnimator) => pAnimator.stateName == "counter");
		strike(EVENT.INPUT_LOW);
		// Striking low at the countering spearman costs one health: 12 becomes 11.
		Assert.Equal(11, health);

		// With a spear, he stumbles and dies without a strike.
		fight(5, 3, WEAPON.SPEAR_SPARTAN);
		_kills = kills;
		until("Enemy_SPEAR_COUNTER", (pDistance, pAnimator) => pDistance < 400);
		send(EVENT.COUNTER_START);
		until("Enemy_SPEAR_COUNTER", (pDistance, pAnimator) => pAnimator.stateName == "stumble");
		until("Enemy_SPEAR_COUNTER", (pDistance, pAnimator) => pAnimator.stateName == "die");
		Assert.Equal(_kills + 1, kills);
		Assert.Equal(12, health);
	}

	[Fact]
	public void anElitesEndLeavesTheBattalionButtonTakingNoTapWithNoBattalionLeft()
	{
		scene(pGame => { pGame.numNukes = 0; pGame.tutorialNuke = true; });
		WMCloud.instance.setInt(CLOUD.INT_WORLD, 1);
		hud();
		int _tutorials = 0;
		WMEventDispatcher.EventDelegate _count = pEvent => _tutorials++;
		// HELP_PAUSE is counted; 0 means the tap opened no tutorial.
		WMCloud.instance.dispatcher.addEventListener(EVENT.HELP_PAUSE, _count);
		send(EVENT.BEGIN_ELITE_FIGHT);
		for (int i = 0; i < 35; i++) Play.frame();
		send(EVENT.END_ELITE_FIGHT);
		// 35 × 3 frames make 3 s after the elite ends.
		for (int i = 0; i < 35 * 3; i++) Play.frame();
		Play.tap(300, 110);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.HELP_PAUSE, _count);
		Assert.Equal(0, _tutorials);
	}

	/// <summary>Starts an elite action of one QTE as WorldFighting does; answers the QTE's place on the screen and where its arrow points (screen, y up).</summary>
	private static Vector3 startQte(ACTION_QTE pAction, out Vector3 pArrow)
	{
		// A second of frames first. _qtePass is reset so that a QTE which does not end reads as
		// null.
		for (int i = 0; i < 35; i++) Play.frame();
		_qtePass = null;
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.ELITE_QTE_START, "actions", new List<ACTION_QTE> { pAction }));
		Play.frame();
		Transform _qte = null;
		foreach (Transform _element in GameObject.Find("ElementManager FIGHTING_HUD").transform) {
			// Only active elements count; the last match wins.
			if (_element.gameObject.activeSelf && _element.name == (pAction == ACTION_QTE.TAP ? "qte_tap_1" : "qte_swipe_1")) _qte = _element;
		}
		// Degrees to radians, negated. The arrow is (-sin, -cos): a z of 0 points down (0, -1); a
		// z of 90 points right (1, 0).
		double _turn = -_qte.localEulerAngles.z * Math.PI / 180;
		pArrow = new Vector3((float)-Math.Sin(_turn), (float)-Math.Cos(_turn), 0);
		// Screen coordinates with y up, as Play.tap and Play.swipe take them.
		return GameObject.Find("UI Camera").GetComponent<Camera>().WorldToScreenPoint(_qte.position);
	}

	private static void qteHud()
	{
		scene();
		hud();
		WMCloud.instance.setTutorial(TUTORIAL.ELITE_QTE, false);
		// Removed before it is added, so repeated calls do not stack the static handler.
		WMCloud.instance.dispatcher.removeEventListener(EVENT.ELITE_QTE_END, onQteEnd);
		WMCloud.instance.dispatcher.addEventListener(EVENT.ELITE_QTE_END, onQteEnd);
	}

	private static void onQteEnd(WMEvent pEvent) { _qtePass = pEvent.data.getBool("pass"); }

	[Fact]
	public void aTapQtePassesOnItInTimeAndFailsBesideItOrWhenTimeRunsOut()
	{
		qteHud();
		Vector3 _arrow;
		Vector3 _at = startQte(ACTION_QTE.TAP, out _arrow);
		Play.tap(_at.x, _at.y);
		Assert.True(_qtePass);

		_at = startQte(ACTION_QTE.TAP, out _arrow);
		// 120 px to the right lies beside the QTE.
		Play.tap(_at.x + 120, _at.y);
		Assert.False(_qtePass);

		startQte(ACTION_QTE.TAP, out _arrow);
		// Not ended after 2 s, failed by 3 s, so the time runs out between the two.
		for (int i = 0; i < 35 * 2; i++) Play.frame();
		Assert.Null(_qtePass);
		for (int i = 0; i < 35; i++) Play.frame();
		Assert.False(_qtePass);
	}

	[Fact]
	public void aSwipeQtePassesInTheDirectionItsArrowAsksAndFailsInAnother()
	{
		qteHud();
		Vector3 _arrow;
		Vector3 _at = startQte(ACTION_QTE.SWIPE, out _arrow);
		// 150 px along the arrow, then 150 px against it.
		Play.swipe(_at.x, _at.y, _at.x + _arrow.x * 150, _at.y + _arrow.y * 150);
		Assert.True(_qtePass);

		_at = startQte(ACTION_QTE.SWIPE, out _arrow);
		Play.swipe(_at.x, _at.y, _at.x - _arrow.x * 150, _at.y - _arrow.y * 150);
		Assert.False(_qtePass);
	}
}
