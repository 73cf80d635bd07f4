// Stand-in for the UniWebView plug-in (stubs/UniWebView): a web view that records what it loads and whether it is shown; it fetches nothing (stand-in-only: LoadedUrls, IsShown, settings read-back, Navigate, RequestClose).
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate bool ShouldCloseDelegate(UniWebView webView);
    public delegate void PageStartedDelegate(UniWebView webView, string url);

    public event ShouldCloseDelegate OnShouldClose;
    public event PageStartedDelegate OnPageStarted;

    /// <summary>Stand-in-only: every URL loaded, in order.</summary>
    public readonly List<string> LoadedUrls = new List<string>();

    public RectTransform ReferenceRectTransform { get; set; }

    public string Url { get; private set; }

    /// <summary>Stand-in-only.</summary>
    public bool IsShown { get; private set; }
    public bool IsToolbarShown { get; private set; }
    public bool OpensLinksInExternalBrowser { get; private set; }
    public bool ShowsSpinnerWhileLoading { get; private set; }
    public bool IsHorizontalScrollBarEnabled { get; private set; }
    public bool IsVerticalScrollBarEnabled { get; private set; }
    public bool IsZoomEnabled { get; private set; }

    public void SetShowToolbar(bool show, bool animated = false, bool onTop = true, bool adjustInset = false)
    {
        IsToolbarShown = show;
    }

    public void SetOpenLinksInExternalBrowser(bool flag)
    {
        OpensLinksInExternalBrowser = flag;
    }

    public void SetShowSpinnerWhileLoading(bool flag)
    {
        ShowsSpinnerWhileLoading = flag;
    }

    public void SetHorizontalScrollBarEnabled(bool enabled)
    {
        IsHorizontalScrollBarEnabled = enabled;
    }

    public void SetVerticalScrollBarEnabled(bool enabled)
    {
        IsVerticalScrollBarEnabled = enabled;
    }

    public void SetZoomEnabled(bool enabled)
    {
        IsZoomEnabled = enabled;
    }

    public void Show()
    {
        IsShown = true;
    }

    public void Load(string url)
    {
        LoadedUrls.Add(url);
        Navigate(url);
    }

    /// <summary>Stand-in-only (Load uses it too): the page at url starts loading.</summary>
    public void Navigate(string url)
    {
        Url = url;
        OnPageStarted?.Invoke(this, url);
    }

    /// <summary>Stand-in-only: the page asks to close the view; it closes when the handler agrees.</summary>
    public void RequestClose()
    {
        if (OnShouldClose == null || OnShouldClose(this))
        {
            IsShown = false;
            Destroy(this);
        }
    }
}
