// Job 1 and 12: the start, from the host, and progress saved and loaded across runs.
using Xunit;

public class StartTests
{
	[Fact]
	public void aFirstPlayShowsTheLogosThenTheSplashWhoseTapLoadsTheStoryIntro()
	{
		string _output = Play.host(Play.newData(), "wait 1", "scene", "wait 10", "scene", "tap 512 384", "wait 5", "scene");
		Assert.Contains("ElementManager LOGOS", Play.after(_output, "wait 1"));
		string _splash = Play.after(_output, "wait 10");
		Assert.Contains("ElementManager SPLASH", _splash);
		Assert.Contains("\"Tap anywhere to begin\"", _splash);
		string _story = Play.after(_output, "wait 5");
		Assert.Contains("ElementManager STORY_HUD", _story);
		Assert.DoesNotContain("ElementManager SPLASH", _story);
	}

	[Fact]
	public void aSavedGameLoadsBackWithItsValues()
	{
		Play.savedGame(pGame => { pGame.invCoins = 1234; pGame.isSfxMuted = true; });
		typeof(SaveData).GetField("_savedGame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		SaveData.Load();
		Assert.Equal(1234, SaveData.savedGame.invCoins);
		Assert.True(SaveData.savedGame.isSfxMuted);
		Assert.False(SaveData.savedGame.firstTimePlay);
	}
}
