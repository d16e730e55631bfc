// The fighting rules jobs rest on: quick-time events as the fighting HUD builds them, enemies as WorldFighting builds them.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RulesTests
{
	private static bool? _qtePass;

	private class HudDriver : MonoBehaviour
	{
		public ScreenBase hud;
		private void Update() { hud.update(Time.unscaledDeltaTime); }
	}

	private static void fightingHud()
	{
		Play.savedGame();
		Play.scene();
		WMCloud.instance.localization.init();
		WMCloud.instance.setInt(CLOUD.INT_HEALTH_MAX, 12);
		GameObject _ui = GameObject.Find("UI Content");
		_ui.AddComponent<HudDriver>().hud = new ScreenFightingHud(SCREEN.FIGHTING_HUD, _ui.transform);
		WMCloud.instance.setTutorial(TUTORIAL.ELITE_QTE, false);
		WMCloud.instance.dispatcher.addEventListener(EVENT.ELITE_QTE_END, pEvent => _qtePass = pEvent.data.getBool("pass"));
	}

	/// <summary>Starts an elite action of one QTE as WorldFighting does; answers the QTE's place on the screen and where its arrow points (screen, y up).</summary>
	private static Vector3 startQte(ACTION_QTE pAction, out Vector3 pArrow)
	{
		for (int i = 0; i < 35; i++) Play.frame();
		_qtePass = null;
		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.ELITE_QTE_START, "actions", new List<ACTION_QTE> { pAction }));
		Play.frame();
		Transform _qte = null;
		foreach (Transform _element in GameObject.Find("ElementManager FIGHTING_HUD").transform) {
			if (_element.gameObject.activeSelf && _element.gameObject.name == (pAction == ACTION_QTE.TAP ? "qte_tap_1" : "qte_swipe_1")) _qte = _element;
		}
		double _turn = -_qte.localEulerAngles.z * Math.PI / 180;
		pArrow = new Vector3((float)-Math.Sin(_turn), (float)-Math.Cos(_turn), 0);
		return GameObject.Find("UI Camera").GetComponent<Camera>().WorldToScreenPoint(_qte.position);
	}

	[Fact]
	public void aTapQtePassesOnItInTimeAndFailsBesideItOrWhenTimeRunsOut()
	{
		fightingHud();
		Vector3 _arrow;
		Vector3 _at = startQte(ACTION_QTE.TAP, out _arrow);
		Play.tap(_at.x, _at.y);
		Assert.True(_qtePass);

		_at = startQte(ACTION_QTE.TAP, out _arrow);
		Play.tap(_at.x + 120, _at.y);
		Assert.False(_qtePass);

		startQte(ACTION_QTE.TAP, out _arrow);
		for (int i = 0; i < 35 * 2; i++) Play.frame();
		Assert.Null(_qtePass);
		for (int i = 0; i < 35; i++) Play.frame();
		Assert.False(_qtePass);
	}

	[Fact]
	public void aSwipeQtePassesInTheDirectionItsArrowAsksAndFailsInAnother()
	{
		fightingHud();
		Vector3 _arrow;
		Vector3 _at = startQte(ACTION_QTE.SWIPE, out _arrow);
		Play.swipe(_at.x, _at.y, _at.x + _arrow.x * 150, _at.y + _arrow.y * 150);
		Assert.True(_qtePass == true, _at + " " + _arrow + " " + _qtePass);

		_at = startQte(ACTION_QTE.SWIPE, out _arrow);
		Play.swipe(_at.x, _at.y, _at.x - _arrow.x * 150, _at.y - _arrow.y * 150);
		Assert.False(_qtePass);
	}
}
