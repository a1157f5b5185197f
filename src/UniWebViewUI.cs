/*
 * UI controller that shows web pages in a UniWebView that is created on the first open request.
 * MSG_UI_OPENURL carries the URL as its string value, and message 15011 closes the view. The page
 * event handlers keep isloading in step with page start, finish and error. A page error hides the
 * view and shows the "error" child, whose button clears the cache and reloads the last requested
 * URL.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UniWebViewUI : UIControllerBase {

    private UniWebView webview;

/// <summary>
/// True from page start until the page finishes or fails; openUrl skips Load while it is set, and
/// closeWebView clears it.
/// </summary>
private bool isloading;
    private string curUrl;
    // Use this for initialization

    private void Awake() {
        msgids = new ushort[] {
            MessageConst.MSG_UI_OPENURL,
            15011
        };
        RegisterSelf(this, msgids);
    }

    // Use this for init
    void Start() {
        GetUI("error/Button").GetComponent<Button>().onClick.AddListener(() => {
            webview.CleanCache();
            openUrl(curUrl);
        });
    }

    void init() {
        // Runs only while webview is null, so the component is added once and each handler is
        // subscribed once.
        webview = gameObject.AddComponent<UniWebView>();
        webview.ReferenceRectTransform = GetComponent<RectTransform>();
        webview.SetImmersiveModeEnabled(false);

        webview.OnMessageReceived += OnReceivedMessage;
        webview.SetBackButtonEnabled(true);
        webview.OnShouldClose += Webview_OnShouldClose;
        webview.OnPageStarted += Webview_OnPageStarted;
        webview.OnPageFinished += Webview_OnPageFinished;
        webview.OnPageErrorReceived += Webview_OnPageErrorReceived;
    }

    private void Webview_OnPageFinished(UniWebView webView, int statusCode, string url) {
    // The view is shown only after a page finishes, so a failed load stays hidden behind the error
    // panel.
    webview.Show(transitionType: UniWebViewTransitionEdge.None);
    isloading = false;
    }

    private void Webview_OnPageStarted(UniWebView webView, string url) {
        isloading = true;
    }

    private bool Webview_OnShouldClose(UniWebView webView) {
        // Returning false keeps the view open when it asks to close; closing goes through
        // closeWebView instead.
        return false;
    }

    private void Webview_OnPageErrorReceived(UniWebView webView, int errcode, string errormsg) {
    isloading = false;
        Debug.Log("WebView errorcode=" + errcode + "  errormsg =" + errormsg);
        webview.Hide(transitionType: UniWebViewTransitionEdge.None);
        webview.Stop();
        GetUI("error").show();

    }

    // Update is called once per frame
    void Update() {
        if(webview != null) {
            webview.UpdateFrame();
        }
    }

    public override bool HandleMessage(MessageBase msg) {
        switch(msg.msgID) {
            case MessageConst.MSG_UI_OPENURL:
                string url = (msg as StringMessage).value;
                openUrl(url);
                break;
            case 15011:
                closeWebView();
                break;
        }
        return true;
    }

    void openUrl(string url) {
        curUrl = url;
        Debug.Log("UniWebView url = " + url);
        GetUI("error").hide();
        if(webview == null) {
            init();
        }
        // A URL requested while another page is loading is not loaded now, but curUrl still holds
        // it for the retry button.
        if(!isloading) {
            webview.Load(url, cleanCache: false);
        }
     
        webview.SetBackButtonEnabled(true);
    }

    void closeWebView() {
        // no URL has created the view yet: nothing to close
        if(webview == null) {
            return;
        }
        isloading = false;
        webview.SetBackButtonEnabled(false);
        GetUI("error").hide();
        webview.Stop();
        webview.Hide(transitionType: UniWebViewTransitionEdge.None, duration: 0.4f);
    }

    private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
        // A page can close the view by sending a UniWebView message whose path is close.
        if(message.Path == "close") {
            closeWebView();
        }

    }
}
