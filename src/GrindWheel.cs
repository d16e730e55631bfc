/*
 * Toggles _frame1 each time its countdown drops below zero, then restarts the countdown at 0.05.
 */
using UnityEngine;


class GrindWheel: AnimatedElement
{
	private float _timer;
	private bool _frame1;

	public override void update(float dt)
	{
		_timer -= dt;

		if(_timer < 0)
		{
			_frame1 = !_frame1;
			_timer = 0.05f;
		}
	}
}
