// The start, from the host, and progress saved and loaded across runs.
using Xunit;

public class StartTests
{
	[Fact]
	public void aFirstPlayShowsTheLogosThenTheSplashWhoseTapLoadsTheStoryIntro()
	{
		// Starts from new data, so the host runs a first play; the tap at 512 384 falls after the
		// splash wait and before the story wait.
		string _output = Play.host(Play.newData(), "wait 1", "scene", "wait 10", "scene", "tap 512 384", "wait 5", "scene");
		Assert.Contains("ElementManager LOGOS", Play.after(_output, "wait 1"));
		string _splash = Play.after(_output, "wait 10");
		Assert.Contains("ElementManager SPLASH", _splash);
		Assert.Contains("\"Tap anywhere to begin\"", _splash);
		string _story = Play.after(_output, "wait 5");
		Assert.Contains("ElementManager STORY_HUD", _story);
		// The splash must be gone once the story HUD is up, not just shown alongside it.
		Assert.DoesNotContain("ElementManager SPLASH", _story);
	}

	[Fact]
	public void aSavedGameLoadsBackWithItsValues()
	{
		// Only coins and the SFX mute are set before saving, yet firstTimePlay is expected to come
		// back false after the load.
		GameData _game = Play.loaded(Play.savedGame(pGame => { pGame.invCoins = 1234; pGame.isSfxMuted = true; }));
		Assert.Equal(1234, _game.invCoins);
		Assert.True(_game.isSfxMuted);
		Assert.False(_game.firstTimePlay);
	}
}
