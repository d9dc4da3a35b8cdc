/*
 * Passes device facts to the site in MainActivity's WebView as cookies, and points that WebView at
 * URLs given directly or taken from an incoming intent. Every cookie goes through WriteCookie,
 * which sets it for one fixed host on the activity's cookie manager and flushes after each one.
 */
using System;
using Android.Content;
using IxmeRen.Android;

namespace MireRio.Shared
{
    public partial class Utils
    {
        public static void WriteRegistrationIdToCookie(string registrationId, MainActivity activity)
        {
            WriteCookie("MireRioDeviceToken", registrationId, activity);
        }

        public static void WriteAppVersionToCookie(string version, int sdk, MainActivity activity)
        {
            WriteCookie("MireRioAppVersion", version, activity);
            WriteCookie("MireRioApiLevel", sdk.ToString(), activity);
        }

        public static void WriteDateTimeToCookie(MainActivity activity)
        {
            WriteCookie("MireRioDeviceDateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), activity);
        }

        private static void WriteCookie(string name, string value, MainActivity activity)
        {
            // With no expires or max-age attribute, each of these is a session cookie, so removing
            // session cookies clears it.
            activity.cm.SetCookie("mobile.mirerio.com", name + "=" + value);
            activity.cm.Flush();
        }

        public static void SetWebView(string url, MainActivity activity)
        {
            // LoadUrl must run on the UI thread, so callers on any thread go through
            // RunOnUiThread.
            activity.RunOnUiThread(() => activity._webView.LoadUrl(url));
        }

        /// <summary>
        /// Loads the Url of a push notification's intent, else the link of an ActionView intent.
        /// </summary>
        public static void ProcessIntent(Intent intent, MainActivity activity)
        {
            // A null intent yields null here and also fails the ActionView test below, so nothing
            // loads.
            string url = intent?.GetStringExtra("Url");
            if (!string.IsNullOrEmpty(url))
            {
                SetWebView(url, activity);
            }
            else if (intent?.Action == Intent.ActionView && intent.Data != null)
            {
                SetWebView(intent.DataString, activity);
            }
        }
    }
}
