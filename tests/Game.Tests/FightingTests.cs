// A level fought from the host. The clips are art, so the hits their keyframes would send come by `event`:
// the player's swing lands 0.3 s after the input (its attack time in player_attacks.xml), as the clip would.
// Fighting controls (screen): tap anywhere to start, direction buttons up (831, 200) and down (831, 157) or swipes,
// battalion attack (300, 110). The first enemy of level 1-1 (high) is in reach of a swing begun 3 s after the start.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

public class FightingTests
{
	private const string _LEVEL_1 = "wait 10\ntap 894 130\nwait 3\ntap 322 613\nwait 3\ntap 152 659\nwait 2\ntap 903 112\nwait 8\ntap 512 384";
	private const string _LEVEL_4 = "wait 10\ntap 894 130\nwait 3\ntap 322 613\nwait 3\ntap 692 629\nwait 2\ntap 903 112\nwait 8\ntap 512 384";
	private const string _SWING_HIGH = "wait 3\nkey UpArrow\nwait 0.3\nevent AnimationAttackHit\nwait 0.5\nscene";

	// a player past the fighting tutorials (a tutorial holds the fight until its move is made)
	private static void _veteran(GameData pGame)
	{
		foreach (PropertyInfo _tutorial in typeof(GameData).GetProperties()) {
			if (_tutorial.Name.StartsWith("tutorial") && _tutorial.PropertyType == typeof(bool)) _tutorial.SetValue(pGame, false);
		}
	}

	// what each `scene` printed, in order
	private static List<string> _scenes(string pOutput)
	{
		return Regex.Matches(pOutput, "> scene\n((?:(?!> ).*\n)*)").Select(pMatch => pMatch.Groups[1].Value).ToList();
	}

	private static string _combo(string pScene)
	{
		Match _combo = Regex.Match(pScene, "Butch_Sundance\\(Clone\\) \\(839, \\d+\\)(?: rot \\d+)? \"(\\d+)\"");
		return _combo.Success ? _combo.Groups[1].Value : "0";
	}

	private static int _health(string pScene) { return Regex.Matches(pScene, "button_block_health_\\d+ ").Count; }

	[Fact]
	public void aLevelFromTheOverworldIsFoughtToAWinWhoseRewardsAreSaved()
	{
		string _data = Play.savedGame(_veteran);
		List<string> _scene = _scenes(Play.host(_data, _LEVEL_1, _SWING_HIGH, "wait 25", "scene"));
		Assert.Equal("1", _combo(_scene[0]));
		Assert.Contains("ElementManager FIGHTING_RESULT_WIN", _scene[1]);
		Assert.Contains("\"Victory!\"", _scene[1]);
		GameData _game = Play.loaded(_data);
		Assert.True(_game.levels[0][1].complete);
		Assert.Equal(5, _game.levels[0][1].bestScore);
		Assert.True(_game.levels[0][2].unlocked);
		Assert.Equal(2, _game.worlds[1].selectedLevel);
		Assert.Equal(505, _game.invCoins);
		Assert.Equal(101, _game.invBronze);
	}

	[Fact]
	public void aLevelIsFoughtUnderAVirtualButtonLayoutOfTheControls()
	{
		string _data = Play.savedGame(pGame => { _veteran(pGame); pGame.setToNextControl(); });
		Assert.Equal("1", _combo(_scenes(Play.host(_data, _LEVEL_1, _SWING_HIGH))[0]));
	}

	[Fact]
	public void aSwipeOfTheWrongKindThrowsThePlayerBackAndOfTheRightKindKills()
	{
		string _data = Play.savedGame(pGame => { _veteran(pGame); pGame.controlType = CONTROL_TYPE.SWIPES; });
		List<string> _scene = _scenes(Play.host(_data, _LEVEL_1, "wait 3", "swipe 600 500 600 300", "wait 0.3", "event AnimationAttackHit", "wait 0.5", "scene",
			"wait 1.6", "swipe 600 300 600 500", "wait 0.3", "event AnimationAttackHit", "wait 0.5", "scene"));
		Assert.Equal("0", _combo(_scene[0]));
		Assert.Contains("Smoke_Collsion", _scene[0]);
		Assert.Equal("1", _combo(_scene[1]));
	}

	[Fact]
	public void anEnemyHitLowersHealthAndDeathLosesTheLevel()
	{
		string _data = Play.savedGame(pGame => { _veteran(pGame); pGame.levels[0][4].unlocked = true; });
		const string _ROUND = "wait 3\nevent AnimationAttackHit\nscene\nevent AnimationQTEComplete";
		string _output = Play.host(_data, _LEVEL_4, "wait 25", _ROUND, _ROUND, string.Join("\n", Enumerable.Repeat(_ROUND, 8)), "wait 5", "scene");
		List<string> _scene = _scenes(_output);
		Assert.True(_health(_scene[1]) > 0);
		Assert.Equal(_health(_scene[0]) - 1, _health(_scene[1]));
		Assert.Contains("GameOver Level=1-4 KilledBy=elite", _output);
		Assert.Contains("ElementManager FIGHTING_RESULT_LOSE", _scene.Last());
	}

	[Fact]
	public void theButtonsAnswerAgainAfterThePlayerIsHit()
	{
		// at 1-4 a falling arrow and the shieldbearer hit the player in the first 9 s; the high enemy after them is in
		// reach of a swing begun at 11.2 s; with no battalion left, its button takes no tap (its tutorial would open)
		string _data = Play.savedGame(pGame => { _veteran(pGame); pGame.levels[0][4].unlocked = true; pGame.numNukes = 0; pGame.tutorialNuke = true; });
		List<string> _scene = _scenes(Play.host(_data, _LEVEL_4, "wait 9", "scene", "wait 2.2", "tap 831 200", "wait 0.3", "event AnimationAttackHit", "wait 0.5", "scene",
			"tap 300 110", "wait 0.5", "scene"));
		Assert.True(_health(_scene[0]) < 12);
		Assert.Equal("1", _combo(_scene[1]));
		Assert.DoesNotContain("\"Surrounded?", _scene[2]);
	}

	[Fact]
	public void aBattalionAttackIsUsedUpAndCutsDownTheEnemiesAhead()
	{
		string _data = Play.savedGame(_veteran);
		List<string> _scene = _scenes(Play.host(_data, _LEVEL_1, "wait 1", "tap 300 110", "wait 4", "scene"));
		Assert.Contains("Avenir_White(Clone) (353, 162) \"2\"", _scene[0]);
		Assert.Contains("\"hits left\"", _scene[0]);
		Assert.True(int.Parse(_combo(_scene[0])) >= 2);
		Assert.Equal(2, Play.loaded(_data).numNukes);
	}

	[Fact]
	public void aLevelsPerfectScoreAndStarsComeFromItsData()
	{
		// a kill scores 5 and the combo before it; a general 20 more; a barricade goes on with the combo (world_1.xml)
		Assert.Equal(263, new LevelDef(0, 5, false).perfectScore);
		LevelDef _level = new LevelDef(0, 1, true);
		Assert.Equal(5 + 6 + 7 + 8 + 9 + 10 + 11, _level.perfectScore);
		_level.levelComplete(28, 40, 3, 0, 4);
		_level.levelComplete(14, 30, 2, 0, 2);
		Assert.Equal(2, _level.stars);
		Assert.Equal(28, _level.bestScore);
		Assert.False(_level.perfect);
		_level.levelComplete(56, 35, 7, 0, 7);
		Assert.Equal(3, _level.stars);
		Assert.True(_level.perfect);
	}
}
