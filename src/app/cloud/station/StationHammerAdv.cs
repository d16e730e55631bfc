/*
 * Hammer station variant that passes true as the _adv argument to each TapCircle and, after each
 * base enable, sets _NUM_CIRCLES to 10 + 4 × difficulty.
 */
using UnityEngine;


class StationHammerAdv : StationHammer {
	public StationHammerAdv(WMTweener pTween, ElementManager pElementManager, float pOffsetX, float pOffsetY, bool pTutorialBool) : base(pTween, pElementManager, pOffsetX, pOffsetY, pTutorialBool) {
		_adv = true;
	}

	public override void enable() {
		base.enable();

		_NUM_CIRCLES = 10 + ( 4 * WMCloud.instance.getInt(CLOUD.INT_CRAFTING_DIFFICULTY));
	}
}
