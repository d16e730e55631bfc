using System.Collections.Generic;
using UnityEngine;

/**
 * Swipe QTE: an arrow (qte_swipe_1, which points down unrotated) shows the direction asked: rotationZ 0 down,
 * 180 up, -90 right, 90 left. The direction is random, and left during the elite QTE tutorial (the HUD's hand
 * swipes left over the arrow); passing the tutorial's swipe ends that tutorial.
 * A gesture that goes down while the QTE is live, anywhere, is judged once it has gone MIN_SWIPE_SCREEN of the
 * screen's height (WorldFighting's swipe distance): in the asked direction it passes (where the arrow is, with the
 * gesture's angle), in another it fails. A gesture let go shorter than that is no swipe and is not judged.
 */
public class QTESwipeBase : QTEBase
{
	public const float MIN_SWIPE_SCREEN = 0.08f;

	private POINTER_SWIPE _direction;
	private bool _isTutorial;
	private string _pointerId;

	public QTESwipeBase(WMTweener pTween, QteResult pOnResult, List<QTEBase> pSiblings, int pIndex, int pNum)
		: base(QTE_TYPE.SWIPE, SPRITE.qte_swipe_1, pTween, pOnResult, pSiblings, pIndex, pNum)
	{
		pos.toPoint(_spreadPos(pIndex, pNum));

		_isTutorial = WMCloud.instance.getTutorial(TUTORIAL.ELITE_QTE);
		_pointerId = null;

		if (_isTutorial)
		{
			_direction = POINTER_SWIPE.LEFT;
		}
		else
		{
			switch (WMCloud.instance.random.getRandomInt(0, 3))
			{
				case 0:
					_direction = POINTER_SWIPE.UP;
					break;
				case 1:
					_direction = POINTER_SWIPE.DOWN;
					break;
				case 2:
					_direction = POINTER_SWIPE.LEFT;
					break;
				default:
					_direction = POINTER_SWIPE.RIGHT;
					break;
			}
		}

		switch (_direction)
		{
			case POINTER_SWIPE.UP:
				rotationZ = 180;
				break;
			case POINTER_SWIPE.DOWN:
				rotationZ = 0;
				break;
			case POINTER_SWIPE.LEFT:
				rotationZ = 90;
				break;
			case POINTER_SWIPE.RIGHT:
				rotationZ = -90;
				break;
		}
	}

	protected override void _onPointer(INPUT_PHASE pPhase, WMPointer pPointer, WMPoint pPoint)
	{
		switch (pPhase)
		{
			case INPUT_PHASE.DOWN:
				_pointerId = pPointer.id;
				break;

			case INPUT_PHASE.MOVE:
			case INPUT_PHASE.UP:
				if (_pointerId != pPointer.id)
				{
					return;
				}

				if (pPointer.deltaLine.length >= MIN_SWIPE_SCREEN * Screen.height && pPointer.swipe != POINTER_SWIPE.NONE)
				{
					_pointerId = null;
					if (pPointer.swipe == _direction)
					{
						if (_isTutorial)
						{
							_endTutorial();
						}
						_pass(pos.x, pos.y, WMMath.angleBetweenPoints(pPointer.originPos, pPointer.currentPos));
					}
					else
					{
						_fail();
					}
				}
				else if (pPhase == INPUT_PHASE.UP)
				{
					_pointerId = null;
				}
				break;
		}
	}

	// As WorldFighting ends a tutorial once its move is done
	private void _endTutorial()
	{
		SaveData.savedGame.tutorialEliteQTE = false;
		WMCloud.instance.setTutorial(TUTORIAL.ELITE_QTE, false);
		WMCloud.instance.dispatcher.dispatchEvent(new WMEvent(EVENT.END_HELP_PAUSE));
	}
}
