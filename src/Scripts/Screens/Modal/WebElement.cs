/*
 * Wraps a native web view in an Element. The constructor adds a WebViewController component to the
 * root, loadHTML records the page and calls initWebView, which creates a single web view, sets its
 * margins from the main camera and loads the URL. The view stays until dispose or the close
 * handler disposes it.
 */
using UnityEngine;

public class WebElement : Element
{
    /// <summary>
    /// Holds the last page given to loadHTML; OnPageUpdated reuses it as a file name.
    /// </summary>
    private string _fileName = string.Empty;

    private WebViewController webViewFactory;
    private WebViewObject webViewObject;

    public WebElement(WMTweener tweener, params object[] pParams) : base(ASSET.NONE, SPRITE.NONE)
    {
        // The factory must be attached before initWebView, which does nothing while it is null.
        webViewFactory = root.AddComponent<WebViewController>();
    }

    public override void dispose()
    {
        if(webViewObject != null)
        {
            webViewObject.dispose();
        }

        webViewFactory = null;
        webViewObject = null;
        base.dispose();
    }

    public void loadHTML(string page)
    {
        Debug.Log(page);

        _fileName = page;

        initWebView(_fileName);
    }

    public void initWebView(string pagePath)
    {
        // Creates a view only when none exists, so later calls leave the current view and page
        // unchanged.
        if (webViewFactory != null && webViewObject == null)
        {
            webViewObject = webViewFactory.CreateWebView();

            // Requires a GameObject named "MainCamera" with a Camera, or this throws.
            Camera lCamera = GameObject.Find("MainCamera").GetComponent<Camera>();

            // Only the second margin is nonzero: 20% of the camera's pixel height, e.g. 216 for a
            // 1080-pixel-tall camera.
            webViewObject.SetMargins((int)(lCamera.pixelWidth * 0f), (int)(lCamera.pixelHeight * .2f), (int)(Screen.width * 0f), (int)(lCamera.pixelHeight * 0f));
            
            webViewObject.SetVisibility(true);

            Debug.Log("Load file");
            webViewObject.LoadURL(pagePath);
        }
    }

    public void closeWebView()
    {
        // Disposes the view but keeps the reference, unlike _onEventClose.
        if(webViewObject != null)
        {
            webViewObject.dispose();
        }
    }

    public void OnPageUpdated(bool success)
    {
        // Builds a path under persistentDataPath from the stored name; it loads only if no view
        // exists at that moment.
        initWebView(Application.persistentDataPath + "/" + _fileName);
    }

    ////////////////////
    // EVENT LISTENERS
    ////////////////////

    private void _onEventClose(WMEvent pEvent)
    {
        visible = false;

        if(webViewObject != null)
        {
            webViewObject.dispose();
            // Clearing the field lets a later initWebView create a fresh view.
            webViewObject = null;
        }
    }
}
