public class TutorialCountdown: Element 
{
	private float delayBeforeCountdown;
	private float delayBetweenNumbers;
	private TextLocalized _countdownText;
	public const float timeBeforeEnable = 3.3f;
	private const float textScale = 3f;

	public override void dispose()
	{
		base.dispose();
		_countdownText = null;
	}
}
