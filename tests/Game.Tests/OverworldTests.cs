// The story intro into the first fight, and the overworld's world and level choice with its locked and
// requirement messages, from the host. Overworld controls (screen): battle on the main menu (894, 130), Germania
// (322, 613), Shogun (702, 532), level flags 1-5 (152, 659) (332, 629) (512, 599) (692, 629) (872, 659), fight (903, 112).
using Xunit;

public class OverworldTests
{
	[Fact]
	public void aFirstPlayRunsTheStoryIntoTheFirstFightWhoseWinEndsTheFirstPlay()
	{
		// A new empty folder holds no saved game, so the host starts a first play.
		string _data = Play.newData();
		// the first fight's tutorials ask for high, low and forward in turn; the clips' hits come by `event`
		const string _WIN = "tap 512 384\nwait 4\nkey UpArrow\nwait 0.3\nevent AnimationAttackHit\nwait 3\nkey DownArrow\nwait 0.3\nevent AnimationAttackHit"
			+ "\nwait 3.5\nkey RightArrow\nwait 0.3\nevent AnimationAttackHit\nwait 30\ntap 512 384\nwait 3";
		// Tapping starts the story, shown after 5 s; a second tap and 12 s lead to the first
		// fight, which _WIN then plays through.
		string _output = Play.host(_data, "wait 10", "tap 512 384", "wait 5", "scene", "tap 512 384", "wait 12", "scene", _WIN);
		string _story = Play.after(_output, "wait 5");
		Assert.Contains("ElementManager STORY_HUD", _story);
		Assert.Contains("\"My father was the finest blacksmith in all the land.\"", _story);
		// This line appears when the story transitions out into the fight.
		Assert.Contains("[WorldStory] (transtionOut)", _output);
		string _fight = Play.after(_output, "wait 12");
		Assert.Contains("ElementManager FIGHTING_HUD", _fight);
		Assert.DoesNotContain("ElementManager STORY_HUD", _fight);
		// The finish line for level 0-1 must appear in the output that follows the fight scene.
		Assert.Contains("LevelFinish Level=0-1", _fight);
		// A third start on the same folder opens the main menu, so the won fight ended the first
		// play and it was saved.
		Assert.Contains("ElementManager MAIN_MENU", Play.after(Play.host(_data, "wait 10", "scene"), "wait 10"));
	}

	[Fact]
	public void aLockedLevelShowsItsMessageAndAnOpenOneLoads()
	{
		// The second flag's level is locked; 512 309 closes the message, then the first flag's
		// level is fought.
		string _output = Play.host(Play.savedGame(), "wait 10", "tap 894 130", "wait 3", "tap 322 613", "wait 3", "tap 332 629", "wait 2", "scene",
			"tap 512 309", "wait 2", "tap 152 659", "wait 2", "tap 903 112", "wait 6", "scene");
		// Only the first "wait 2" is followed by "scene", so this finds the locked message.
		string _locked = Play.after(_output, "wait 2\n> scene");
		Assert.Contains("ElementManager LEVEL_LOCKED", _locked);
		Assert.Contains("\"Win the previous level to unlock this one.\"", _locked);
		string _fight = Play.after(_output, "wait 6");
		Assert.Contains("ElementManager FIGHTING_HUD", _fight);
		Assert.DoesNotContain("ElementManager OVERWORLD", _fight);
	}

	[Fact]
	public void aWeaponBelowTheLevelsTierIsRefusedWithTheRequirements()
	{
		// Unlocks the world and level the taps choose, so only the weapon's requirements can
		// refuse the fight.
		string _data = Play.savedGame(pGame => { pGame.worlds[2].unlocked = true; pGame.levels[1][4].unlocked = true; });
		string _output = Play.host(_data, "wait 10", "tap 894 130", "wait 3", "tap 702 532", "wait 3", "tap 692 629", "wait 2", "tap 903 112", "wait 3", "scene");
		string _refused = Play.after(_output, "wait 3");
		Assert.Contains("ElementManager LEVEL_REQUIREMENTS", _refused);
		Assert.Contains("\"Tier II\"", _refused);
		Assert.Contains("\"or higher\"", _refused);
		Assert.DoesNotContain("ElementManager LOADING", _refused);
		// Neither a loading screen nor a "[World]()" line appears anywhere in the output, so no
		// level began to load.
		Assert.DoesNotContain("[World]()", _output);
	}

	[Fact]
	public void aLevelRefusesAWeaponOfAnotherTypeOrALowerClassAndTakesAHigherOne()
	{
		Play.savedGame();
		LevelDef _level = SaveData.savedGame.levels[2][4]; // Crusade 4: an uncommon axe of tier 2
		// The required type and class at tier 2 pass, and so does a higher class at tier 4;
		// another type fails, as does a lower class at the same tier.
		Assert.True(_level.checkLevelRequirements(TYPE_WEAPON.AXE, WEAPON_CLASS.UNCOMMON, 2));
		Assert.True(_level.checkLevelRequirements(TYPE_WEAPON.AXE, WEAPON_CLASS.LEGENDARY, 4));
		Assert.False(_level.checkLevelRequirements(TYPE_WEAPON.SWORD, WEAPON_CLASS.UNCOMMON, 2));
		Assert.False(_level.checkLevelRequirements(TYPE_WEAPON.AXE, WEAPON_CLASS.COMMON, 2));
	}
}
