/*
 * Drives the main activity through launch, permission prompts, connection checks, the offline
 * page, file input, push tokens and push messages. Each outcome is checked through the web view's
 * address and markup, the cookie store, the dialog last shown and the lines the host printed.
 * Every test starts from Launch, which gives it a fresh home folder and cleared output and stops
 * the connection timer, so checks run only when a test invokes them. The messaging service and the
 * activity's static fields carry over from test to test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Webkit;
using Firebase.Messaging;
using MireRio.Shared;
using Xunit;
using static IxmeRen.Android.Tests.App;
using Permission = Android.Manifest.Permission;
using Uri = Android.Net.Uri;

namespace IxmeRen.Android.Tests
{
    public class AppTests
    {
        private const string Offline = "file:///StaticOffline.html";
        /// <summary>
        /// Read again on each access, so an assertion sees cookies set after launch or by a
        /// background check.
        /// </summary>
        private static string Cookies => CookieManager.Instance.GetCookie("mobile.mirerio.com");
        /// <summary>
        /// One service shared by all tests, so the notification counter it stores keeps growing
        /// across tests.
        /// </summary>
        private static readonly MyFirebaseMessagingService Service = new();

        private static void Push(string title, string alert, string url) =>
            Service.OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["Title"] = title, ["Alert"] = alert, ["Url"] = url }));

        [Fact]
        public void LaunchLoadsTheSiteOrTheOfflinePageAndSetsCookies()
        {
            // Only the cookie with an expiry date is expected to survive launch; the session-only
            // one is absent from the sorted list below.
            CookieManager.Instance.SetCookie("mobile.mirerio.com", "Session=1");
            CookieManager.Instance.SetCookie("https://mobile.mirerio.com/", "Kept=1; expires=Fri, 01 Jan 2100 00:00:00 GMT");
            var activity = Launch();

            // With no reachable site the app writes the blank QR image from its assets, and the
            // offline page embeds that same image as a base64 data URI.
            var blank = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets", "QRCodeBlank.png"));
            Assert.Equal(blank, File.ReadAllBytes(QRCode));
            Assert.True(Printed("load failed: https://mobile.mirerio.com:"));
            Assert.Equal(Offline, activity._webView.Url);
            Assert.Contains("base64," + Convert.ToBase64String(blank) + "\"", activity._webView.Html);
            // Device cookies carry changing values, so they are dropped and the rest sorted before
            // comparing.
            Assert.Equal(new[] { "Kept=1", "MireRioApiLevel=34", "MireRioAppVersion=1.0" }, Cookies.Split("; ").Where(c => !c.StartsWith("MireRioDevice")).Order());
        }

        [Fact]
        public void MissingPermissionsAreAskedForAndConfirmed()
        {
            Host.Granted.Clear();
            // Launching under API 32 requests storage and camera; the level is restored at once so
            // later launches run as 34.
            Build.VERSION.SdkInt = 32;
            var activity = Launch();
            Build.VERSION.SdkInt = 34;
            Assert.Equal(new[] { Permission.WriteExternalStorage, Permission.Camera }, activity.PendingPermissions.Value.Permissions);
            // Refusing shows no snackbar; on API 34 notifications join the request as a third
            // item, and granting confirms storage and camera with snackbars.
            activity.Answer(false);
            Assert.False(Printed("snackbar:"));

            activity = Launch();
            Assert.Equal(Permission.PostNotifications, activity.PendingPermissions.Value.Permissions[2]);
            activity.Answer(true);
            Assert.True(Printed("snackbar: External storage can now be used."));
            Assert.True(Printed("snackbar: Camera can now be used."));
            // Once granted, a new launch has nothing left to ask.
            Assert.Null(Launch().PendingPermissions);
        }

        [Fact]
        public void ThirdFailedCheckShowsTheOfflinePageWithAConnectionDialog()
        {
            using var server = new Loopback();
            var activity = Launch();
            // CheckConnection is private, so it is reached through reflection.
            var check = typeof(MainActivity).GetMethod("CheckConnection", BindingFlags.NonPublic | BindingFlags.Instance);
            System.Threading.Thread.Sleep(1000); // the timer's first check ends
            // With the web view on a site page, a check replaces the placeholder date-time cookie
            // and keeps the failure count at 0.
            Utils.SetWebView(server.Url + "go.mirerio.com", activity);
            CookieManager.Instance.SetCookie("mobile.mirerio.com", "MireRioDeviceDateTime=none");
            check.Invoke(activity, null);
            Until(() => !Cookies.Contains("MireRioDeviceDateTime=none"));
            Assert.Equal(0, MainActivity._checkConnectionCount);

            Utils.SetWebView(server.Url, activity);
            // Presetting the count to 1 makes this check the second, which must leave the page and
            // show no dialog; the next check is the third and switches to the offline page with a
            // Connection dialog.
            MainActivity._checkConnectionCount = 1;
            check.Invoke(activity, null);
            Until(() => MainActivity._checkConnectionCount == 2 && !MainActivity._checkConnectionProcessing);
            Assert.Equal(server.Url, activity._webView.Url);
            Assert.Null(AlertDialog.Shown);

            check.Invoke(activity, null);
            Until(() => AlertDialog.Shown != null);
            Assert.Equal("Connection", AlertDialog.Shown.Title);
            Assert.Contains("Reason: ", AlertDialog.Shown.Message);
            Assert.Equal(Offline, activity._webView.Url);
            AlertDialog.Shown.Tap("OK");
        }

        [Fact]
        public void PageSavesTheQRCodeShownOffline()
        {
            var activity = Launch();
            // The page hands base64 image data to the native bridge, and redrawing the offline
            // page must embed exactly that data.
            activity._webView.CallJs("DroidNative", "SaveQRCode", "AQID");
            activity.ChangeStaticPage();
            Assert.Contains("base64,AQID\"", activity._webView.Html);

            // Data that is not base64 is reported as a script error and leaves the file saved by
            // the first call in place.
            activity._webView.CallJs("DroidNative", "SaveQRCode", "not base64!");
            Assert.True(Printed("js error: DroidNative.SaveQRCode:"));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(QRCode));
        }

        [Fact]
        public void FileInputGetsTheChosenFileThePhotoOrNull()
        {
            var activity = Launch();
            // Without capture the chooser asks for any content and passes the returned address to
            // the page; with capture it opens the camera aimed at MyGlobals.File and returns that
            // file though the result has no data; a cancel gives the page null.
            activity._webView.ShowFileChooser(false);
            Assert.Equal(Intent.ActionGetContent, activity.PendingResult.Value.Request.Action);
            activity.Complete(Result.Ok, new Intent(null, Uri.Parse("file:///tmp/a.txt")));
            Assert.True(Printed("page got files: file:///tmp/a.txt"));

            activity._webView.ShowFileChooser(true);
            var photo = "file://" + MyGlobals.File.AbsolutePath;
            Assert.Equal(photo, activity.PendingResult.Value.Request.GetParcelableExtra(MediaStore.ExtraOutput).ToString());
            activity.Complete(Result.Ok, null);
            Assert.True(Printed("page got files: " + photo));

            activity._webView.ShowFileChooser(false);
            activity.Complete(Result.Canceled, null);
            Assert.True(Printed("page got files: null"));
        }

        [Fact]
        public void PushTokenIsKeptAcrossRestarts()
        {
            // The token arrives while the activity is paused, and a fresh launch must still carry
            // it in the cookie.
            Launch().Pause();
            Service.OnNewToken("token-1");
            Assert.Contains("MireRioDeviceToken=token-1", Cookies);
            Launch();
            Assert.Contains("MireRioDeviceToken=token-1", Cookies);
        }

        [Fact]
        public void ForegroundPushShowsADialogThatOpensItsUrl()
        {
            using var server = new Loopback();
            var activity = Launch();
            // A push without a URL offers only OK; with a URL it offers Cancel and View, and View
            // loads it; a push with an empty alert shows nothing.
            Push("News", "Hello", "");
            Assert.Equal(new[] { "OK" }, AlertDialog.Shown.Buttons.Keys);

            Push("News", "Hello", server.Url + "news");
            Assert.Equal(("News", "Hello"), (AlertDialog.Shown.Title, AlertDialog.Shown.Message));
            Assert.Equal(new[] { "Cancel", "View" }, AlertDialog.Shown.Buttons.Keys);
            AlertDialog.Shown.Tap("View");
            Assert.True(Printed($"page: {server.Url}news (200)"));

            Push("News", "", server.Url);
            Assert.Null(AlertDialog.Shown);
        }

        [Fact]
        public void BackgroundPushPostsANumberedNotificationThatOpensItsUrl()
        {
            using var server = new Loopback();
            var activity = Launch();
            // Notification ids continue from the stored counter (default 1), so with 5 stored the
            // two pushes below are numbered 6 and 7.
            var next = Service.GetSharedPreferences("userdetails", FileCreationMode.Private).GetInt("notificationid", 1) + 1;
            // Pausing and pressing Back put the app in the background, so pushes become
            // notifications and the page stays offline.
            activity.Pause();
            activity.OnBackPressed();
            Push("One", "First", server.Url + "one");
            Push("Two", "Second", server.Url + "two");
            Assert.Null(AlertDialog.Shown);
            Assert.True(Printed($"notification {next}: One: First"));
            Assert.True(Printed($"notification {next + 1}: Two: Second"));
            Assert.Equal(Offline, activity._webView.Url);

            // Opening the last notification delivers its intent, which loads the second push's
            // URL.
            activity.Deliver(NotificationManager.Posted[^1].ContentIntent.Intent);
            Assert.Equal(server.Url + "two", activity._webView.Url);
        }

        [Fact]
        public void LinksOpenInTheApp()
        {
            // A view link starts the app on that address, and a link delivered later to the
            // running activity is loaded too; both show up as load attempts in the log.
            var activity = Launch(new Intent(Intent.ActionView, Uri.Parse("http://mireriomobileapp.mirerio.com/a")));
            Assert.True(Printed("load failed: http://mireriomobileapp.mirerio.com/a:"));
            activity.Deliver(new Intent(Intent.ActionView, Uri.Parse("http://mireriomobileapp.mirerio.com/b")));
            Assert.True(Printed("load failed: http://mireriomobileapp.mirerio.com/b:"));
        }
    }
}
