// Stand-in for Android's WebView: it fetches pages (no rendering), keeps cookies per host and lets the page call
// the JavaScript interfaces and show a file chooser.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using Java.Interop;

namespace Android.Webkit
{
    public enum ClientError { Unknown = -1 }

    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback { void OnReceiveValue(object value); }

    public class WebViewClient
    {
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public class WebChromeClient
    {
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
        public class FileChooserParams { public bool IsCaptureEnabled { get; init; } }
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled, DomStorageEnabled, BuiltInZoomControls, DisplayZoomControls;
        public void SetSupportZoom(bool support) { }
    }

    public class WebView : View
    {
        private static readonly HttpClient http = new() { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Dictionary<string, Java.Lang.Object> interfaces = new();
        private WebViewClient client = new();
        private WebChromeClient chrome = new();
        public WebSettings Settings { get; } = new();
        public string Url { get; private set; }
        public string Html { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void SetWebChromeClient(WebChromeClient client) => chrome = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => interfaces[name] = obj;

        /// <summary>
        /// Fetches synchronously and returns only after the response or a failure, and it sends no
        /// stored cookies, whereas Android's WebView loads in the background and sends its cookie
        /// manager's cookies.
        /// </summary>
        public void LoadUrl(string url)
        {
            Url = url;
            Html = null;
            try
            {
                using var response = http.GetAsync(url).Result;
                Html = response.Content.ReadAsStringAsync().Result;
                Host.Print($"page: {url} ({(int)response.StatusCode})");
            }
            catch (Exception e)
            {
                Host.Print($"load failed: {url}: {e.GetBaseException().Message}");
                client.OnReceivedError(this, ClientError.Unknown, e.GetBaseException().Message, url);
            }
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = historyUrl;
            Html = data;
            Host.Print($"page: {historyUrl} ({data.Length} chars of {mimeType})");
        }

        // Host side: the page calls name.method(args); only [JavascriptInterface] [Export] methods are seen.
        public void CallJs(string name, string method, params object[] args)
        {
            try
            {
                var target = interfaces[name];
                var m = target.GetType().GetMethods().First(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null && m.GetCustomAttribute<ExportAttribute>()?.Name == method);
                Host.Print($"js {name}.{method}: {m.Invoke(target, args) ?? "undefined"}");
            }
            catch (Exception e)
            {
                Host.Print($"js error: {name}.{method}: {e.GetBaseException().Message}");
            }
        }

        // Host side: the page's file input (capture asks for the camera).
        public void ShowFileChooser(bool capture) =>
            chrome.OnShowFileChooser(this, new PageFiles(), new WebChromeClient.FileChooserParams { IsCaptureEnabled = capture });

        private class PageFiles : IValueCallback
        {
            public void OnReceiveValue(object value) =>
                Host.Print("page got files: " + (value is Array files ? string.Join(", ", files.Cast<object>()) : value ?? "null"));
        }
    }

    public class CookieManager
    {
        private readonly Dictionary<string, Dictionary<string, (string Value, bool Session)>> hosts = new();
        private bool accept = true;
        public static CookieManager Instance { get; } = new();

        private static string HostOf(string url) => url.Contains("://") ? new Uri(url).Host : url.Split('/')[0];

        public void SetCookie(string url, string value)
        {
            var pair = value.Split(';')[0].Split('=', 2);
            // Only the name, the value and whether an expiry is given are kept; domain and path
            // attributes are ignored, and cookies are keyed by host alone.
            var session = !Regex.IsMatch(value, @";\s*(expires|max-age)=", RegexOptions.IgnoreCase);
            lock (hosts)
            {
                if (!hosts.TryGetValue(HostOf(url), out var cookies)) hosts[HostOf(url)] = cookies = new();
                cookies[pair[0].Trim()] = (pair[1].Trim(), session);
            }
        }

        public string GetCookie(string url)
        {
            lock (hosts)
                return hosts.TryGetValue(HostOf(url), out var c) && c.Count > 0 ? string.Join("; ", c.Select(p => p.Key + "=" + p.Value.Value)) : null;
        }

        public void RemoveSessionCookies(IValueCallback callback)
        {
            lock (hosts)
                foreach (var cookies in hosts.Values)
                    foreach (var name in cookies.Where(p => p.Value.Session).Select(p => p.Key).ToList()) cookies.Remove(name);
            // Always passes true, where Android passes whether any cookies were removed.
            callback?.OnReceiveValue(true);
        }

        /// <summary>
        /// Does nothing here, since cookies live only in memory.
        /// </summary>
        public void Flush() { }
        public bool AcceptCookie() => accept;
        public void SetAcceptCookie(bool accept) => this.accept = accept;
    }
}
