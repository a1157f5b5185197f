// Stands in for the UniWebView plug-in (no web view): Load records the URL, raises OnPageStarted, reads the page as WWW does (http(s) through STANDIN_HTTP's routing), then raises OnPageFinished(200) or, when it can't be read, OnPageErrorReceived; tests can raise a message.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge { None = 0, Top, Left, Bottom, Right }

public struct UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage)
    {
        RawMessage = rawMessage ?? "";
        Args = new Dictionary<string, string>();
        int sep = RawMessage.IndexOf("://", StringComparison.Ordinal);
        Scheme = sep < 0 ? "" : RawMessage.Substring(0, sep);
        string rest = sep < 0 ? RawMessage : RawMessage.Substring(sep + 3);
        int q = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(q < 0 ? rest : rest.Substring(0, q));
        if (q >= 0)
            foreach (var pair in rest.Substring(q + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                Args[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
    }
    public string RawMessage { get; }
    public string Scheme { get; }
    public string Path { get; }
    public Dictionary<string, string> Args { get; }
}

public class UniWebView : MonoBehaviour
{
    public delegate void PageStartedDelegate(UniWebView webView, string url);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageStartedDelegate OnPageStarted;
    public event PageFinishedDelegate OnPageFinished;
    public event PageErrorReceivedDelegate OnPageErrorReceived;
    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    int loadGeneration;

    /// <summary>The last URL given to Load.</summary>
    public string Url { get; private set; }
    public bool Shown { get; private set; }
    public bool BackButtonEnabled { get; private set; }
    public bool ImmersiveModeEnabled { get; private set; }
    public RectTransform ReferenceRectTransform { get; set; }

    public void SetImmersiveModeEnabled(bool enabled) { ImmersiveModeEnabled = enabled; }
    public void SetBackButtonEnabled(bool enabled) { BackButtonEnabled = enabled; }
    /// <summary>
    /// CleanCache and UpdateFrame do nothing here, while UniWebView clears the web view's cache and
    /// resizes the view to its frame or ReferenceRectTransform.
    /// </summary>
    public void CleanCache() { }
    public void UpdateFrame() { }

    public void Load(string url, bool cleanCache = false)
    {
        Url = url;
        int gen = ++loadGeneration;
        OnPageStarted?.Invoke(this, url);
        StartCoroutine(LoadPage(url, gen));
    }

    IEnumerator LoadPage(string url, int gen)
    {
        WWW page = new WWW(url);
        yield return page;
        if (gen != loadGeneration) yield break;
        // A page read without error always reports status 200 here, while UniWebView passes the
        // HTTP status the page returned.
        if (page.error == null) OnPageFinished?.Invoke(this, 200, url);
        else OnPageErrorReceived?.Invoke(this, int.TryParse(page.error.Split(' ')[0], out int code) ? code : -1, page.error);
    }

    /// <summary>Stops the current load: its OnPageFinished or OnPageErrorReceived is not raised.</summary>
    public void Stop() { loadGeneration++; }

    public bool Show(bool fade = false, UniWebViewTransitionEdge transitionType = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        // Show and Hide only set Shown and call completionHandler at once, ignoring fade, edge and
        // duration, while UniWebView calls it when the animation ends.
        Shown = true; completionHandler?.Invoke(); return true;
    }

    public bool Hide(bool fade = false, UniWebViewTransitionEdge transitionType = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Shown = false; completionHandler?.Invoke(); return true;
    }

    /// <summary>Test hook: the page sent a message, e.g. "uniwebview://close" or just "close".</summary>
    public void RaiseMessage(string message)
    {
        if (message != null && !message.Contains("://")) message = "uniwebview://" + message;
        OnMessageReceived?.Invoke(this, new UniWebViewMessage(message));
    }
}
