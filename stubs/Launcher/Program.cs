// The host's part, for want of Android: launches MainActivity as Android would, then delivers one typed host event
// a line from stdin (see README.md) on the host's UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Webkit;
using Firebase.Messaging;
using IxmeRen.Android;
using Uri = Android.Net.Uri;

var service = new MyFirebaseMessagingService();
var activity = new MainActivity();
activity.Launch(Link(args.FirstOrDefault()) ?? new Intent(Intent.ActionMain));
for (string line; (line = Console.ReadLine()) != null && line != "quit";)
{
    var (cmd, arg) = (line.Split(' ', 2)[0], line.Split(' ', 2).ElementAtOrDefault(1));
    if (cmd == "wait") { Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg))); continue; }
    lock (Host.Ui)
        try
        {
            switch (cmd)
            {
                case "push":
                    var p = arg.Split('|');
                    service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string>
                        { ["Title"] = p[0], ["Alert"] = p.ElementAtOrDefault(1) ?? "", ["Url"] = p.ElementAtOrDefault(2) ?? "" }));
                    break;
                case "token": service.OnNewToken(arg); break;
                case "tap": AlertDialog.Shown.Tap(arg); break;
                case "notification":
                    var n = NotificationManager.Posted[^1];
                    NotificationManager.Posted.Remove(n);
                    activity.Deliver(n.ContentIntent.Intent);
                    break;
                case "link": if (Link(arg) is Intent intent) activity.Deliver(intent); break;
                case "pause": activity.Pause(); break;
                case "resume": activity.Resume(); break;
                case "back": activity.OnBackPressed(); break;
                case "restart":
                    activity.Pause();
                    activity = new MainActivity();
                    activity.Launch(new Intent(Intent.ActionMain));
                    break;
                case "upload": activity._webView.ShowFileChooser(arg == "camera"); break;
                case "pick":
                    // The camera writes its photo to the output it was given; a chooser returns the file's URI.
                    var output = activity.PendingResult?.Request.GetParcelableExtra(MediaStore.ExtraOutput) as Uri;
                    if (output != null) File.Copy(arg, output.Path, true);
                    activity.Complete(Result.Ok, new Intent(null, output == null ? Uri.FromFile(new Java.IO.File(arg)) : null));
                    break;
                case "cancel": activity.Complete(Result.Canceled, null); break;
                case "grant": case "deny": activity.Answer(cmd == "grant"); break;
                case "js":
                    var js = arg.Split(' ', 2);
                    activity._webView.CallJs("DroidNative", js[0], js.ElementAtOrDefault(1));
                    break;
                case "cookies": Host.Print("cookies: " + CookieManager.Instance.GetCookie("mobile.mirerio.com")); break;
                case "page": Host.Print($"page: {activity._webView.Url} {activity._webView.Html}"); break;
                default: Host.Print("unknown event: " + line); break;
            }
        }
        catch (Exception e)
        {
            Host.Print("error: " + e.Message);
        }
}

// Android hands a link to the app only when one of its intent filters matches it.
static Intent Link(string url)
{
    if (url == null) return null;
    var uri = new System.Uri(url);
    if (typeof(MainActivity).GetCustomAttributes<IntentFilterAttribute>().Any(f => f.DataScheme == uri.Scheme && f.DataHost == uri.Host))
        return new Intent(Intent.ActionView, Uri.Parse(url));
    Host.Print("link opens in the browser: " + url);
    return null;
}
