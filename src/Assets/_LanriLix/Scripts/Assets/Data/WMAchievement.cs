/*
 * Tracks one achievement's id and progress, and marks it complete as a side effect of setting
 * progress; reset() is the only way back to incomplete.
 */
using System;
using UnityEngine;

[Serializable]
public class WMAchievement
{
	// ____________________________________________________________ PRIVATES

	private string                                              _id;
    private float                                               _percentComplete;
    private bool                                                _complete;

	// ____________________________________________________________ CLASS

	public WMAchievement(string pId)
	{
		_id                 = pId;
		_complete           = false;
		_percentComplete    = 0f;
	}

	public string id                            { get { return _id; } }
	/// <summary>
	/// Completion is set only when the value equals 100f exactly, so 99.9f or 150f leave it
	/// incomplete, and lowering progress later never clears it.
	/// </summary>
	public float percentCompleted               { get { return _percentComplete; } set { _percentComplete = value; if (_percentComplete == 100f) { _complete = true; } } }
    public bool completed                       { get { return _complete; } }

    // ____________________________________________________________ PUBLIC

    public void reset()
    {
        _complete           = false;
        _percentComplete    = 0f;
    }
}
