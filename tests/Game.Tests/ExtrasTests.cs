// Settings kept across runs, reset data, an achievement's unlock rule, the store's paid and unpaid answers.
using System.Collections.Generic;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class ExtrasTests
{
	/// <summary>
	/// Updates one screen each frame with unscaled delta time, so a screen built here without Main
	/// still animates and takes input while Play.frame runs frames.
	/// </summary>
	private class ScreenDriver : MonoBehaviour
	{
		public ScreenBase screen;
		private void Update() { screen.update(Time.unscaledDeltaTime); }
	}

	/// <summary>The screen position of the active text mesh that reads pText, or null.</summary>
	private static Vector3? textAt(string pText)
	{
		// Walks a copy of Scene.objects; the first active object whose text mesh reads pText wins,
		// and its world position goes through the UI Camera to screen pixels.
		foreach (GameObject _object in Scene.objects.ToArray())
			if (_object.activeInHierarchy && _object.GetComponents<tk2dTextMesh>().Length > 0 && _object.GetComponent<tk2dTextMesh>().text == pText)
				return GameObject.Find("UI Camera").GetComponent<Camera>().WorldToScreenPoint(_object.transform.position);
		// Null when no active text mesh reads pText, so callers can test HasValue before using the
		// position.
		return null;
	}

	[Fact]
	public void settingsChangedOnTheSettingsScreenAreThereAtTheNextStart()
	{
		// One data folder serves both host runs below, so the second start loads what the first
		// run saved before it quit.
		string _data = Play.savedGame();
		// music, sound, the control scheme's right arrow (its help opens; its check closes it), the attack direction's arrow
		Play.host(_data, "wait 10", "tap 954 698", "wait 3", "tap 954 698", "tap 824 698", "tap 372 474", "wait 2", "tap 652 234", "wait 2", "tap 952 474", "wait 2", "tap 652 234", "wait 2", "quit");
		// Play.after keeps only the output after the last "> scene" line, so the checks see the
		// settings screen the second start drew from the saved values.
		string _settings = Play.after(Play.host(_data, "wait 10", "tap 954 698", "wait 3", "scene"), "scene");
		Assert.Contains("ElementManager SETTINGS", _settings);
		Assert.Contains("\"Swipes\"", _settings);
		Assert.Contains("\"Inverted\"", _settings);
		// Reads the file back as the next start would, so the saved values themselves are checked
		// as well as the screen.
		GameData _game = Play.loaded(_data);
		Assert.True(_game.isMusicMuted);
		Assert.True(_game.isSfxMuted);
		Assert.Equal(CONTROL_TYPE.SWIPES, _game.controlType);
		Assert.True(_game.invertedControls);
	}

	[Fact]
	public void resetDataAsksFirstAndResetsProgressOnlyWhenConfirmed()
	{
		// 1234 differs from the 500 coins a reset leaves, so the final count shows whether a reset
		// happened.
		string _data = Play.savedGame(pGame => pGame.invCoins = 1234);
		// Per the checks below, 587 309 declines the reset question and 437 309 confirms it; each
		// dialog is opened by the same tap on 222 204.
		string _output = Play.host(_data, "wait 10", "tap 954 698", "wait 3", "tap 222 204", "wait 1.5", "scene", "tap 587 309", "wait 1", "scene",
			"tap 222 204", "wait 1.5", "tap 437 309", "wait 0.2", "scene", "wait 2", "quit");
		// Only the first reset press is followed by "wait 1.5" and then "scene", so this match
		// finds the question the first time it is shown.
		Assert.Contains("\"Reset all progress? Your weapons, materials and levels will be lost.\"", Play.after(_output, "wait 1.5\n> scene"));
		string _afterNo = Play.after(_output, "wait 1\n> scene");
		// The slice ends at the second reset press, so only the output after declining is checked
		// and no RESET_DATA screen may remain there.
		Assert.DoesNotContain("ElementManager RESET_DATA", _afterNo.Substring(0, _afterNo.IndexOf("> tap 222 204")));
		Assert.Contains("\"Your data has been reset.\"", Play.after(_output, "wait 0.2"));
		GameData _game = Play.loaded(_data);
		// 500 coins and firstTimePlay set back to true are what a confirmed reset leaves in the
		// saved file.
		Assert.Equal(500, _game.invCoins);
		Assert.True(_game.firstTimePlay);
	}

	[Fact]
	public void familyHonorIsEarnedOnceWithTheLastLevelWonPopsUpOnTheFightingHudAndIsSaved()
	{
		string _data = Play.savedGame(pGame => {
			// Every level of every world is won, then level 5 of the last world is cleared again,
			// so exactly that level is missing.
			foreach (var _world in pGame.levels) foreach (LevelDef _level in _world.Values) _level.levelComplete(1, 1, 1, 1, 1);
			pGame.levels[pGame.levels.Count - 1][5].resetResults();
		});
		Play.scene();
		WMCloud.instance.localization.init();
		WMCloud.instance.setInt(CLOUD.INT_HEALTH_MAX, 12);
		GameObject _ui = GameObject.Find("UI Content");
		ScreenFightingHud _hud = new ScreenFightingHud(SCREEN.FIGHTING_HUD, _ui.transform);
		_ui.AddComponent<ScreenDriver>().screen = _hud;
		int _popups = 0;
		WMEventDispatcher.EventDelegate _count = pEvent => _popups++;
		WMCloud.instance.dispatcher.addEventListener(EVENT.OPEN_ACHIEVEMENT_POPUP, _count);
		SaveData.savedGame.checkAllLevelsComplete();
		// With one level still unwon, the check grants nothing.
		Assert.False(AchievementManager.instance.getAchievement(ACHIEVEMENT.FAMILY_HONOR).completed);

		SaveData.savedGame.levels[SaveData.savedGame.levels.Count - 1][5].levelComplete(1, 1, 1, 1, 1);
		SaveData.savedGame.checkAllLevelsComplete();
		// The second check after the last win must not grant or pop up the achievement again; the
		// count of 1 below proves it.
		SaveData.savedGame.checkAllLevelsComplete();
		WMCloud.instance.dispatcher.removeEventListener(EVENT.OPEN_ACHIEVEMENT_POPUP, _count);
		Assert.Equal(1, _popups);
		// 35 frames make one second at Play.frame's step of 1/35 s; by then the popup text must
		// lie within the 768-pixel screen height.
		for (int i = 0; i < 35; i++) Play.frame();
		Vector3? _shown = textAt("Family Honor");
		Assert.True(_shown.HasValue && _shown.Value.y > 0 && _shown.Value.y < 768, "" + _shown);
		// Four more seconds move the popup above the top of the screen.
		for (int i = 0; i < 35 * 4; i++) Play.frame();
		Assert.True(textAt("Family Honor").Value.y > 768);
		_hud.dispose();
		// Reloading the folder shows the achievement saved under its key, "achievement_" plus the
		// enum value.
		Assert.True(Play.loaded(_data).achievements["achievement_" + (int)ACHIEVEMENT.FAMILY_HONOR].completed);
	}

	[Fact]
	public void theStoreGivesNothingForAnUnpaidPurchaseAndWhatItSellsForAPaidOne()
	{
		Play.savedGame(pGame => pGame.numNukes = 3);
		Play.scene();
		WMCloud.instance.localization.init();
		// The store is initialized with IAPManager before ScreenIAP is built, as the purchases
		// below go through it.
		SoomlaStore.Initialize(new IAPManager());
		GameObject _ui = GameObject.Find("UI Content");
		ScreenIAP _store = new ScreenIAP(SCREEN.IAP, _ui.transform);
		_store.isOnTop = true;
		_ui.AddComponent<ScreenDriver>().screen = _store;
		List<FLOW> _flows = new List<FLOW>();
		WMEventDispatcher.EventDelegate _flow = pEvent => _flows.Add((FLOW)pEvent.data.getInt("id"));
		WMCloud.instance.dispatcher.addEventListener(EVENT.FLOW, _flow);
		for (int i = 0; i < 35; i++) Play.frame();

		Play.tap(137, 119); // the five pack's price: the market answers unpaid
		Assert.Equal(3, SaveData.savedGame.numNukes);
		Assert.Equal(0, StoreInventory.GetItemBalance(ConstantsApp.BATTALION_ATTACKS_5));
		// An unpaid answer leaves the nukes at 3, the pack's balance at 0 and sends no flow event.
		Assert.Empty(_flows);

		Assert.True(SoomlaStore.testMarkPurchasePaid(ConstantsApp.BATTALION_ATTACKS_5));
		// Marking the pack paid adds its five: 3 + 5 = 8, with a single ITEM_PURCHASE_OPEN flow.
		Assert.Equal(8, SaveData.savedGame.numNukes);
		Assert.Equal(new List<FLOW> { FLOW.ITEM_PURCHASE_OPEN }, _flows);
		Assert.True(SoomlaStore.testMarkPurchasePaid(ConstantsApp.IAP_WHISKER));
		WMCloud.instance.dispatcher.removeEventListener(EVENT.FLOW, _flow);
		_store.dispose();
		// The paid whisker purchase leaves the spear both unlocked and purchased.
		Assert.True(SaveData.savedGame.weapons[WEAPON.SPEAR_WHISKER].unlocked);
		Assert.True(SaveData.savedGame.weapons[WEAPON.SPEAR_WHISKER].purchased);
	}
}
