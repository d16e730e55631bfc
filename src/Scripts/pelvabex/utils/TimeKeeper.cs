/*
 * Gives a frame delta that ignores Time.timeScale. While timeScale is 0 it measures real time
 * between reads, so it should be read once per frame; resetRealTime makes the next paused read
 * return 0.
 */
using UnityEngine;

public class TimeKeeper
{
	private float _prevRealTime;

	public TimeKeeper()
	{
		_prevRealTime = 0;
	}

	public float deltaTime
	{
		get
		{
			if (Time.timeScale > 0)
				return Time.deltaTime / Time.timeScale;

			if (_prevRealTime == 0)
			{
				_prevRealTime = Time.realtimeSinceStartup;
				return 0;
			}

			var deltaTime = Mathf.Max(Time.realtimeSinceStartup - _prevRealTime, 0);
			_prevRealTime = Time.realtimeSinceStartup;
			return deltaTime;
		}
	}

	public void resetRealTime()
	{
		_prevRealTime = 0;
	}
}
