using UnityEngine;

/**
 * A black cover over the whole stage: the fade between screens and the dimmer behind popups.
 * Callers tween its alpha. With a mask it also blocks the input to what lies behind it while it shows.
 */
public class TransitionBase : Element
{
	private BoxCollider _mask;

	public TransitionBase(float x = 0, float y = 0, float elDepth = 0, bool useMask = true) : base(ASSET.NONE, SPRITE.blank_bg, "TransitionBase", x, y, elDepth, 0, 0, 0, ConstantsApp.STAGE_WIDTH / 1024f)
	{
		setColor(0, 0, 0, 1);

		if (useMask)
		{
			_mask = _root.AddComponent<BoxCollider>();
			_mask.size = new Vector3(ConstantsApp.STAGE_WIDTH / scale, ConstantsApp.STAGE_HEIGHT / scale, 1);
		}
	}

	public override void dispose()
	{
		_mask = null;
		base.dispose();
	}

	public override void render()
	{
		base.render();

		// only block the input while it can be seen
		if (_mask != null)
		{
			_mask.enabled = visible && _multipliedAlpha > 0;
		}
	}
}
