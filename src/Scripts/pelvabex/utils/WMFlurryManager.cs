// Stand-in for the Flurry analytics service, which is not rebuilt: the sessions and events it is given are logged and
// sent nowhere.
using UnityEngine;
using System.Collections.Generic;

public class WMFlurryManager
{
	private static WMFlurryManager _instance;

	public static WMFlurryManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new WMFlurryManager();
			}
			return _instance;
		}
	}

	private bool _inSession;

	public void startSession()
	{
		if (_inSession)
		{
			return;
		}
		_inSession = true;
		Debug.Log("[WMFlurryManager](startSession)");
	}

	public void endSession()
	{
		if (!_inSession)
		{
			return;
		}
		_inSession = false;
		Debug.Log("[WMFlurryManager](endSession)");
	}

	public void fireEvent(string pEvent, Dictionary<string, string> pParams)
	{
		string text = "[WMFlurryManager](fireEvent) " + pEvent;
		foreach (KeyValuePair<string, string> param in pParams)
		{
			text += " " + param.Key + "=" + param.Value;
		}
		Debug.Log(text);
	}
}
