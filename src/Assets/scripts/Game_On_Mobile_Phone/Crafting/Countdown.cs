/// <summary>
/// Countdown text: with a 0.3 delay and 1 second between numbers, it shows 3 at 0.3, 2 at 1.3 and 1
/// at 2.3, then flags itself for deletion at timeBeforeEnable, 3.3. Each timer closure captures its
/// own tNumber, and the null check skips updates after dispose has cleared the text.
/// </summary>
public class TutorialCountdown: Element 
{
	private float delayBeforeCountdown;
	private float delayBetweenNumbers;
	private TextLocalized _countdownText;
	public const float timeBeforeEnable = 3.3f;
	private const float textScale = 3f;

	public TutorialCountdown(WMTweener pTween, float pX) : base(ASSET.NONE, SPRITE.NONE, "TutorialCountdown", pX, ConstantsApp.STAGE_CENTER_Y, -100)
	{
		delayBeforeCountdown = timeBeforeEnable - 3f;
		delayBetweenNumbers = 1f;
		_countdownText = addElement<TextLocalized>(new TextLocalized(string.Empty, FONT.Butch_Sundance, UnityEngine.TextAnchor.MiddleCenter, 0, 0, 0, 0, 0, 0, 0, 0, 0, textScale));
		_countdownText.disableLocalization();
		_countdownText.setText(string.Empty);
		for (int i = 0; i < 3; i++)
		{
			string tNumber = (3 - i).ToString();
			pTween.timer(delayBeforeCountdown + i * delayBetweenNumbers).onComplete(() => { if (_countdownText != null) _countdownText.setText(tNumber); });
		}
		pTween.timer(timeBeforeEnable).onComplete(() => { doDelete = true; });
	}

	public override void dispose()
	{
		base.dispose();
		_countdownText = null;
	}
}
