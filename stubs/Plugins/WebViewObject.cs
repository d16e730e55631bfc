// Stand-in for the web view plug-in (WebViewObject and the WebViewController that makes it):
// it prints the address it is asked to show and fetches nothing.
using UnityEngine;

public class WebViewController : MonoBehaviour
{
	public WebViewObject CreateWebView()
	{
		return new GameObject("WebViewObject").AddComponent<WebViewObject>();
	}
}

public class WebViewObject : MonoBehaviour
{
	// Nothing is drawn, so margins and visibility change nothing.
	public void SetMargins(int pLeft, int pTop, int pRight, int pBottom) {}
	public void SetVisibility(bool pVisible) {}

	public void LoadURL(string pUrl)
	{
		Debug.Log("[WebViewObject] show " + pUrl);
	}

	public void dispose()
	{
		Destroy(gameObject);
	}
}
