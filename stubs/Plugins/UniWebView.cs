// Stand-in for the UniWebView plug-in, not its code: there is no browser here. It keeps the url,
// the scripts added and evaluated (logged), Load reports completion, Show and Hide keep the
// visible state, and a page message the host hands in reaches OnReceivedMessage.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
    public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    // No page asks to close and no screen turns here, so those two events are never raised.
#pragma warning disable CS0067
    public event ReceivedMessageDelegate OnReceivedMessage;
    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
    public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;
#pragma warning restore CS0067

    public readonly List<string> addedScripts = new List<string>();
    public readonly List<string> evaluatedScripts = new List<string>();

    public string url { get; set; }
    public bool visible { get; private set; }

    public void CleanCache() { }

    public void AddJavaScript(string javaScript)
    {
        addedScripts.Add(javaScript);
        Debug.Log("web view script: " + javaScript);
    }

    public void EvaluatingJavaScript(string javaScript)
    {
        evaluatedScripts.Add(javaScript);
        Debug.Log("web view evaluates: " + javaScript);
        OnEvalJavaScriptFinished?.Invoke(this, "");
    }

    public void Load()
    {
        Debug.Log("web view loads " + url);
        OnLoadComplete?.Invoke(this, true, null);
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        visible = true;
        finishAction?.Invoke();
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration, Action finishAction)
    {
        visible = false;
        finishAction?.Invoke();
    }

    // The host's side: a message from the page, as a uniwebview:// address.
    public void ReceiveMessage(string rawMessage)
    {
        OnReceivedMessage?.Invoke(this, new UniWebViewMessage(rawMessage));
    }
}

public struct UniWebViewMessage
{
    // uniwebview://path?key=value&key=value, with the values url-decoded.
    public UniWebViewMessage(string rawMessage)
    {
        this.rawMessage = rawMessage;
        int schemeEnd = rawMessage.IndexOf("://", StringComparison.Ordinal);
        scheme = schemeEnd < 0 ? "" : rawMessage.Substring(0, schemeEnd);
        string rest = schemeEnd < 0 ? rawMessage : rawMessage.Substring(schemeEnd + 3);
        int query = rest.IndexOf('?');
        path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query)).TrimEnd('/');
        args = new Dictionary<string, string>();
        if (query < 0) return;
        foreach (string pair in rest.Substring(query + 1).Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
            args[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
        }
    }

    public string rawMessage { get; }
    public string scheme { get; }
    public string path { get; }
    public Dictionary<string, string> args { get; }
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }
}
