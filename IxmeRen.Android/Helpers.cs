/*
 * Hosts a website inside an Android WebView, keeps it usable offline, and handles push messages
 * for it. At launch the activity sets up cookies and copies a placeholder image from the assets
 * into the documents folder. It then configures and loads the WebView, writes version and
 * registration cookies, and asks for missing permissions. A static timer checks a host every 20
 * seconds; after three failures in a row it shows an offline HTML page with the stored image
 * inlined, and it reloads the site once the host answers again. The activity and the messaging
 * service share the private "userdetails" preferences file and the foreground flag in MyGlobals.
 * The service shows a dialog when the app is in the foreground and a system notification when it
 * is not; tapping the notification reopens the activity.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using Android.Webkit;
using Android.Content.PM;
using MireRio.Shared;
using System.Collections.Generic;
using Android.Views;
using Google.Android.Material.Snackbar;
using AndroidX.Core.Content;
using Plugin.Fingerprint;
using Firebase.Messaging;
using Android.Util;
using Android.Graphics;
using AlertDialog = Android.App.AlertDialog;
using Environment = System.Environment;

namespace IxmeRen.Android
{
    /// <summary>
    /// Static helpers that resolve file names against Environment.SpecialFolder.MyDocuments. Every
    /// method goes through GetLocalFilePath, so saves and loads use the same folder.
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// Any failure, such as a missing asset or an I/O error, is caught and shown as a dialog
        /// the user must dismiss, so OnCreate goes on with startup either way.
        /// </summary>
        public static void CreateStatic(MainActivity mainActivity)
        {
            try
            {
                // Only the first run copies the asset. After that the existing file, which
                // SaveFile may have replaced, is kept across launches.
                if (!File.Exists(GetLocalFilePath("QRCode.png")))
                {
                    var path = GetLocalFilePath("QRCode.png");
                    // The nested using blocks close both streams even if CopyTo throws partway
                    // through.
                    using (var fileStream = mainActivity.Resources.Assets.Open("QRCodeBlank.png"))
                    {
                        using (var outputStream = System.IO.File.Create(path))
                        {
                            fileStream.CopyTo(outputStream);
                        }
                    }
                }
            }
            catch (Exception)
            {
                var alert1 = new AlertDialog.Builder(mainActivity);
                alert1.SetTitle("Error");
                alert1.SetMessage("Error creating static file");
                alert1.SetCancelable(false);
                alert1.SetPositiveButton("OK", delegate
                {
                    return;
                });
                alert1.Show();
            }
        }

        /// <summary>
        /// Path.Combine appends the name to the documents folder, so "QRCode.png" becomes
        /// "&lt;documents&gt;/QRCode.png". A rooted filename would replace the folder part
        /// entirely.
        /// </summary>
        public static string GetLocalFilePath(string filename)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return System.IO.Path.Combine(path, filename);
        }

        /// <summary>
        /// WriteAllBytes creates the file or overwrites an existing one, so repeated saves keep
        /// only the latest bytes.
        /// </summary>
        public static void SaveFile(string filename, byte[] bytes)
        {
            System.IO.File.WriteAllBytes(GetLocalFilePath(filename), bytes);
        }

        /// <summary>
        /// ReadAllBytes throws if the file is missing; ChangeStaticPage catches that and leaves the
        /// current page in place.
        /// </summary>
        public static byte[] LoadFile(string filename)
        {
            return System.IO.File.ReadAllBytes(GetLocalFilePath(filename));
        }
    }

    /// <summary>
    /// Orientation and screen-size changes are handled in-process, so rotating the device does not
    /// recreate the activity or reload the WebView. SingleTop sends a relaunch of the top instance
    /// to OnNewIntent. The intent filter lets http links to one host open in this app.
    /// </summary>
    [Activity(MainLauncher = true, Label = "MireRio",
    ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize,
    LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop,
    AlwaysRetainTaskState = true)]
    [IntentFilter(new[] { Intent.ActionView },//makes app handle links if pressed
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        DataScheme = "http",
        DataHost = "mireriomobileapp.mirerio.com"
    )]
    public class MainActivity : AppCompatActivity
    {
        // Set in OnCreate and used from timer callbacks, dialogs and the messaging service through
        // MyGlobals.MainActivtityInstance.
        public WebView _webView;
        const int REQUEST_ID_MULTIPLE_PERMISSIONS = 100;
        public CookieManager cm = CookieManager.Instance;
        // Holds the file-upload callback that is waiting for a result. OnActivityResult delivers a
        // value to it and then clears it.
        public IValueCallback mUploadMessage;
        // Request codes compared in OnActivityResult to tell a camera capture from a file-chooser
        // pick.
        public int FILECHOOSER_RESULTCODE = 1;
        public int REQUESTCAMERA_RESULTCODE = 2;
        // These are static, so they are shared by the timer thread and any recreated activity. The
        // processing flag stops checks from overlapping, the count tracks consecutive failures,
        // and the dialog flag stops connection dialogs from stacking.
        public static bool _checkConnectionProcessing = false;
        public static System.Threading.Timer _checkConnectionTimer;
        public static int _checkConnectionCount = 0;
        public static bool _checkConnectionDialogShown = false;

        // The back button is swallowed, so it neither navigates the WebView back nor closes the
        // activity.
        public override void OnBackPressed() { /* Do Nothing */ }

        // On cancel or failure, null is passed to the pending callback so the page's upload
        // request finishes, and the callback is cleared. On success, a camera result becomes a Uri
        // for MyGlobals.File and a chooser result becomes a Uri parsed from the intent data; a
        // chooser result without data delivers null.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent intent)
        {
            if (resultCode != Result.Ok)
            {
                if (mUploadMessage != null)
                {
                    mUploadMessage.OnReceiveValue(null);
                    mUploadMessage = null;
                }
                return;
            }

            // API 19 and below expect a single Uri, and later levels expect an array. For example,
            // a camera result on API 21 delivers a Uri[] with one element.
            if ((int)global::Android.OS.Build.VERSION.SdkInt <= 19)
            {
                global::Android.Net.Uri result = null;
                if (requestCode == REQUESTCAMERA_RESULTCODE)
                {
                    result = global::Android.Net.Uri.FromFile(MyGlobals.File);
                }
                else if (requestCode == FILECHOOSER_RESULTCODE)
                {
                    if (intent.Data != null)
                    {
                        result = global::Android.Net.Uri.Parse(intent.DataString);
                    }
                }
                mUploadMessage.OnReceiveValue(result);
            }
            else
            {
                global::Android.Net.Uri[] results = null;
                if (requestCode == REQUESTCAMERA_RESULTCODE)
                {
                    var result = global::Android.Net.Uri.FromFile(MyGlobals.File);
                    results = new global::Android.Net.Uri[1] { result };
                }
                else if (requestCode == FILECHOOSER_RESULTCODE)
                {
                    if (intent.Data != null)
                    {
                        results = new global::Android.Net.Uri[1] { global::Android.Net.Uri.Parse(intent.DataString) };
                    }
                }
                mUploadMessage.OnReceiveValue(results);
            }
            // Cleared after delivery so the next chooser starts with no stale callback.
            mUploadMessage = null;
        }

        // Because the manifest attributes declare orientation and screen-size handling, rotation
        // arrives here instead of recreating the activity. Only the base behaviour runs, and the
        // WebView keeps its page.
        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        // Writes to the same "userdetails" file that the messaging service writes. Remove followed
        // by Put in one editor leaves the new value, and Commit writes synchronously.
        protected void SaveSetting(string key, string value)
        {
            var editor = this.GetSharedPreferences("userdetails", FileCreationMode.Private).Edit();
            editor.Remove(key);
            editor.PutString(key, value);
            editor.Commit();
        }

        // Returns an empty string for a missing key, which is why callers test with IsNullOrEmpty.
        protected string GetSetting(string key)
        {
            var prefs = this.GetSharedPreferences("userdetails", FileCreationMode.Private);
            return prefs.GetString(key, string.Empty);
        }

        // Clearing the foreground flag makes CheckConnection skip its ticks and makes the service
        // post notifications instead of dialogs. Resetting the count keeps failures from before
        // the pause from counting later.
        protected override void OnPause()
        {
            MyGlobals.AppIsInForegroundMode = false;
            _checkConnectionCount = 0;

            base.OnPause();

            cm.Flush(); //saves all current information from webview and write then to the appropriate cookie data;
        }

        // Resetting the count on return means three new consecutive failures are needed before the
        // offline page appears.
        protected override void OnResume()
        {
            MyGlobals.AppIsInForegroundMode = true;
            _checkConnectionCount = 0;

            base.OnResume();
        }

        // Runs on a timer thread every 20 seconds. The processing flag is set before the await and
        // cleared in the finally block on the UI thread. A check that takes longer than one period
        // therefore makes the next ticks return at once.
        private async void CheckConnection()
        {
            if (_checkConnectionProcessing) return;
            if (!MyGlobals.AppIsInForegroundMode) return;
            _checkConnectionProcessing = true;
            // Item1 is the reachability result; Item2 is a reason text that is shown in the
            // dialog.
            Tuple<bool, string> hostOnline = await Utils.IsHostOnline("https://mobile.mirerio.com/check/index");
            // The WebView's URL, navigation and dialogs are used here, so the result is handled on
            // the UI thread.
            RunOnUiThread(() =>
            {
                try
                {
                    // Runs on every check, before the host exemptions below can return early.
                    Utils.WriteDateTimeToCookie(this);
                    if (!string.IsNullOrEmpty(_webView.Url))
                    {
                        // While the page is on either of these hosts, the check ends here: the
                        // count does not change and the page is not replaced. The finally block
                        // still clears the processing flag.
                        if (_webView.Url.IndexOf("app.mirerio.com", StringComparison.OrdinalIgnoreCase) != -1) return;
                        if (_webView.Url.IndexOf("go.mirerio.com", StringComparison.OrdinalIgnoreCase) != -1) return;
                    }
                    if (hostOnline.Item1 == false)
                    {
                        // With 20-second ticks, failures at 0, 20 and 40 seconds bring the count
                        // to 3, so the offline page appears on the third consecutive failure.
                        // While the offline page is already showing, the count keeps rising and
                        // nothing else happens.
                        _checkConnectionCount++;
                        if (_checkConnectionCount >= 3)
                        {
                            if ((_webView.Url ?? string.Empty).IndexOf("StaticOffline.html", StringComparison.OrdinalIgnoreCase) == -1)
                            {
                                _checkConnectionCount = 0;
                                ChangeStaticPage();
                                if (!_checkConnectionDialogShown)
                                {
                                    // The flag is set before Show, so failure cycles while the
                                    // dialog is open do not add another. The OK button clears it.
                                    _checkConnectionDialogShown = true;
                                    var alert1 = new AlertDialog.Builder(this);
                                    alert1.SetTitle("Connection");
                                    alert1.SetMessage("MireRio has detected limited or no internet connectivity." + Environment.NewLine + Environment.NewLine + "Reason: " + hostOnline.Item2);
                                    alert1.SetCancelable(false);
                                    alert1.SetPositiveButton("OK", delegate
                                    {
                                        _checkConnectionDialogShown = false;
                                        return;
                                    });
                                    alert1.Show();
                                }
                            }
                        }
                    }
                    else
                    {
                        // A success clears the failure streak. If the offline page is showing, the
                        // WebView navigates back to the site's home page with a query value
                        // marking the reconnection.
                        _checkConnectionCount = 0;
                        if ((_webView.Url ?? string.Empty).IndexOf("StaticOffline.html", StringComparison.OrdinalIgnoreCase) > -1)
                        {
                            _webView.LoadUrl("https://mobile.mirerio.com/home/index/?id=connected");
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs even after the early returns and swallowed exceptions above, so the
                    // next tick can check again.
                    _checkConnectionProcessing = false;
                }
            });
        }

        // Reads the offline HTML asset, replaces the placeholder token with the base64 text of the
        // stored image, and loads the result with an offline-page history URL. For example, a
        // 3-byte image becomes 4 base64 characters. Any failure, such as a missing asset or image,
        // is swallowed and leaves the current page showing.
        public void ChangeStaticPage()
        {
            string content;
            try
            {
                content = string.Empty;
                using (var stream = this.Resources.Assets.Open("StaticOffline.html"))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        content = reader.ReadToEnd();
                    }
                }
                byte[] bytes = FileHelper.LoadFile("QRCode.png");
                // Replace substitutes every occurrence of the token; if the asset has no token,
                // the content is unchanged.
                content = content.Replace("[QRCodeFileContents]", Convert.ToBase64String(bytes));
                RunOnUiThread(() =>
                {
                    // Posted to the UI thread because the WebView must be driven there.
                    // Activity.RunOnUiThread runs the action at once when it is already on that
                    // thread, as it is when called from CheckConnection.
                    _webView.LoadDataWithBaseURL("", content, "text/html", "UTF-8", "file:///StaticOffline.html");
                });
            }
            catch (Exception)
            {
            }
        }

        // With SingleTop, a relaunch such as a notification tap carrying ClearTop|SingleTop
        // reaches the running instance here. The new intent is passed on directly because the
        // activity's Intent property still holds the original one.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Utils.ProcessIntent(intent, this);
        }

        // Order matters here. The static instance is set first for the service to use. Cookies are
        // prepared before the first load, and the placeholder image exists before any offline page
        // needs it. The WebView is configured before LoadUrl, and the connection timer starts
        // last.
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            MyGlobals.MainActivtityInstance = this;//set main activity

            //create cookies and remove session cookies
            SetupCookies();
            // Each creation starts without session-only cookies, while persistent cookies are
            // kept.
            RemoveSessionCookies();

            // Register the current activity as a an activity provider for the Fingerprint Plugin
            CrossFingerprint.SetCurrentActivityResolver(() => this);
            StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());

            FileHelper.CreateStatic(this);

            //set webView
            SetContentView(Resource.Layout.activity_main);
            // The layout must contain a WebView with this id; otherwise _webView is null and the
            // settings calls below throw.
            _webView = FindViewById<WebView>(Resource.Id.webview);

            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.SetWebViewClient(new MyWebViewClient(this));
            _webView.SetWebChromeClient(new MyWebChromeClient(this));
            _webView.Settings.BuiltInZoomControls = true;
            // Pinch zoom is enabled while the on-screen zoom buttons stay hidden.
            _webView.Settings.DisplayZoomControls = false;
            _webView.Settings.SetSupportZoom(true);

            //java script interfaces
            _webView.AddJavascriptInterface(new MyJSInterface(this), "DroidNative");
            //load url
            _webView.LoadUrl("https://mobile.mirerio.com");

            //set app and api levels
            SetAppVersionAndApiLevel();
            //set registration cookie (if one not already set but one is available)
            CheckAndSetRegistrationCookie();
            //permission requests
            _ = CheckAndRequestPermissions();
            //app called via push intent
            Utils.ProcessIntent(this.Intent, this);

            MyGlobals.AppLoaded = true;
            MyGlobals.AppIsInForegroundMode = true;
            // The timer is static, so a recreated activity disposes the old timer first. Without
            // that, the old timer would keep firing checks against the previous instance.
            _checkConnectionTimer?.Dispose();
            // A due time of 0 starts the first check at once on a thread-pool thread, and it
            // repeats every 20000 ms.
            _checkConnectionTimer = new System.Threading.Timer(_ => CheckConnection(), null, 0, 20000);
        }

        // Acts only when the site already has cookies but none of them holds the device token. In
        // that case it restores the token that the messaging service saved under
        // "registrationIdsaved". With no cookies at all it returns early.
        private void CheckAndSetRegistrationCookie()
        {
            string cookie = cm.GetCookie("mobile.mirerio.com");
            if (string.IsNullOrEmpty(cookie)) return;
            if (!cookie.Contains("MireRioDeviceToken", StringComparison.OrdinalIgnoreCase))
            {
                string savedAppToken = GetSetting("registrationIdsaved");
                if (!string.IsNullOrEmpty(savedAppToken))
                {
                    Utils.WriteRegistrationIdToCookie(savedAppToken, this);
                }
            }
        }

        // Flush writes out pending cookies, AcceptCookie only queries the current setting, and
        // SetAcceptCookie(true) turns cookie storage on. Any exception is ignored so startup
        // continues.
        private void SetupCookies()
        {
            try
            {
                cm.Flush();
                cm.AcceptCookie();
                cm.SetAcceptCookie(true);
            }
            catch
            {
                // ignored
            }
        }

        private void RemoveSessionCookies()
        {
            try
            {
                // With a null callback the removal runs without any completion notice.
                cm.RemoveSessionCookies(null);
            }
            catch
            {
                // ignored
            }
        }

        // Writes the package VersionName and the integer API level, for example 33, into a cookie
        // through Utils. A failure is ignored, so launch continues without it.
        private void SetAppVersionAndApiLevel()
        {
            try
            {
                string version = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName.ToString();
                Int32 sdk = (int)Build.VERSION.SdkInt;
                Utils.WriteAppVersionToCookie(version, sdk, this);
            }
            catch
            {
                // ignored
            }
        }

        // Builds a list of only the permissions not yet granted. Notification permission is added
        // only from API 33, where it exists. Returns false once a request is issued, with the
        // answer arriving later in OnRequestPermissionsResult, and true if nothing is missing.
        // OnCreate discards the result. For example, on API 33 with the camera already granted,
        // storage and notifications are requested together.
        private bool CheckAndRequestPermissions()
        {
            var listPermissionsNeeded = new List<string>();
            var storagePermission = ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.WriteExternalStorage);
            var cameraPermission = ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.Camera);
            if (storagePermission != Permission.Granted)
            {
                listPermissionsNeeded.Add(global::Android.Manifest.Permission.WriteExternalStorage);
            }
            if (cameraPermission != Permission.Granted)
            {
                listPermissionsNeeded.Add(global::Android.Manifest.Permission.Camera);
            }
            if ((int)Build.VERSION.SdkInt >= 33) // check permission for api33+
            {
                var notificationPermission = ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.PostNotifications);
                if (notificationPermission != Permission.Granted)
                {
                    listPermissionsNeeded.Add(global::Android.Manifest.Permission.PostNotifications);
                }
            }

            if (listPermissionsNeeded.Count > 0)
            {
                ActivityCompat.RequestPermissions(this, listPermissionsNeeded.ToArray(), REQUEST_ID_MULTIPLE_PERMISSIONS);
                return false;
            }
            return true;
        }

        // Handles only answers to this activity's request code that have results. Granted storage
        // or camera permissions produce a short snackbar on the content root view; denials and the
        // notification permission produce no message.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            var view = FindViewById(global::Android.Resource.Id.Content);
            if (requestCode == REQUEST_ID_MULTIPLE_PERMISSIONS && grantResults.Length > 0)
            {
                for (int permissionIndex = 0; permissionIndex < permissions.Length; permissionIndex++)
                {
                    //for each permission that can and will be requested
                    if (permissions[permissionIndex].Equals(global::Android.Manifest.Permission.WriteExternalStorage))
                    {
                        if (grantResults[permissionIndex] == Permission.Granted)
                        {
                            // permission was granted
                            Snackbar.Make(view, "External storage can now be used.", Snackbar.LengthShort).Show();
                        }
                    }
                    else if (permissions[permissionIndex].Equals(global::Android.Manifest.Permission.Camera))
                    {
                        if (grantResults[permissionIndex] == Permission.Granted)
                        {
                            Snackbar.Make(view, "Camera can now be used.", Snackbar.LengthShort).Show();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The service is not exported and receives only the Firebase messaging and instance-ID events
    /// listed in its filters.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        const string CHANNEL_ID = "my_channel_01";
        const string CHANNEL_ID2 = "my_channel_02";
        // Matches the activity's preferences file, so the token saved here is what
        // CheckAndSetRegistrationCookie reads back.
        const string PreferencesKey = "userdetails";

        // Logs the new token, writes it to the cookie through the activity instance, and then
        // saves it to preferences. Both writes share one try block, so if the cookie write throws,
        // the save is skipped and only the error is logged.
        public override void OnNewToken(string refreshedToken)
        {
            base.OnNewToken(refreshedToken);
            try
            {
                Log.Info(TAG, "Refreshed token: " + refreshedToken);

                Utils.WriteRegistrationIdToCookie(refreshedToken, MyGlobals.MainActivtityInstance);
                var prefs = this.GetSharedPreferences(PreferencesKey, FileCreationMode.Private).Edit();
                prefs.Remove("registrationIdsaved");
                prefs.PutString("registrationIdsaved", refreshedToken);
                prefs.Commit();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, "Refreshed token exception: " + ex.Message);
            }
        }

        // Reads Title, Alert and Url from the data payload using case-sensitive keys. Missing keys
        // stay empty, and a message without Alert is ignored. In the foreground it shows a dialog
        // on the activity's UI thread; otherwise it posts a system notification.
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);

            string title = string.Empty;
            string alert = string.Empty;
            string url = string.Empty;

            IDictionary<string, string> d = message.Data;
            foreach (string s in d.Keys)
            {
                if (s == "Title") { title = d[s]; }
                if (s == "Alert") { alert = d[s]; }
                if (s == "Url") { url = d[s]; }
            }

            if (string.IsNullOrEmpty(alert)) return;//got push with no message - so do nothing and return

            // The flag comes from the activity's OnResume and OnPause. When there is a Url, the
            // dialog offers View, which navigates through Utils.SetWebView, and Cancel; otherwise
            // it offers only OK.
            if (MyGlobals.AppIsInForegroundMode)//only raise a notification on a foreground app
            {
                MyGlobals.MainActivtityInstance.RunOnUiThread(() =>
                {
                    var alert1 = new AlertDialog.Builder(MyGlobals.MainActivtityInstance);
                    alert1.SetTitle(title);
                    alert1.SetMessage(alert);
                    alert1.SetCancelable(false);
                    if (!string.IsNullOrEmpty(url))
                    {
                        alert1.SetNegativeButton("Cancel", delegate { return; });
                        alert1.SetPositiveButton("View", delegate
                        {
                            Utils.SetWebView(url, MyGlobals.MainActivtityInstance);
                            return;
                        });
                    }
                    else
                    {
                        alert1.SetPositiveButton("OK", delegate { return; });
                    }
                    alert1.Show();
                });
            }
            else
            {
                //define new action to trigger URL in mainactivity
                Intent intent = new Intent(this, typeof(MainActivity));
                // ClearTop|SingleTop sends a tap to the running instance's OnNewIntent instead of
                // starting a second activity.
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);


                // Pending intents are matched by action and data, not by extras. With request code
                // 0 always used, a unique action keeps each notification from reusing an earlier
                // pending intent.
                intent.SetAction("actionstring" + DateTime.Now.Ticks.ToString()); //MUST HAVE -other wise all intents/pushes are the same
                intent.PutExtra("Title", title);
                intent.PutExtra("Alert", alert);
                intent.PutExtra("Url", url);

                string notificationIdKey = "notificationid";
                ISharedPreferences prefs = this.GetSharedPreferences(PreferencesKey, FileCreationMode.Private);
                // The counter defaults to 1 and is incremented before use, so the first id is 2,
                // then 3, and so on. Unique ids keep notifications from replacing each other.
                int notificationId = prefs.GetInt(notificationIdKey, 1) + 1;
                ISharedPreferencesEditor editor = prefs.Edit();
                editor.Remove(notificationIdKey);
                editor.PutInt(notificationIdKey, notificationId);
                editor.Commit();

                Notification notification;
                // From API 26 a notification must name a channel. Re-creating a channel that
                // already exists does not change the importance or other settings it was first
                // created with.
                if ((int)Build.VERSION.SdkInt >= 26)
                {
                    NotificationChannel mChannel = new NotificationChannel(CHANNEL_ID2, "Notification", NotificationImportance.Max)
                    {
                        LockscreenVisibility = NotificationVisibility.Public,
                        Importance = NotificationImportance.Max
                    };
                    mChannel.EnableVibration(true);
                    mChannel.EnableLights(true);
                    ((NotificationManager)GetSystemService(Context.NotificationService)).CreateNotificationChannel(mChannel);

                    notification = new Notification.Builder(this, CHANNEL_ID2)
                        .SetContentTitle(title)
                        .SetContentText(alert)
                        .SetSmallIcon(Resource.Mipmap.tficon_round)
                        .SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Mipmap.tficon_round))
                        .SetContentIntent(PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable)) //pending intent given to activity for use with the SetAction of activity, flags give activity persmission to override intent needed for pendingintent passing
                        .SetAutoCancel(true)
                        .Build();
                }
                else
                {
                    // Before API 26 there are no channels, so sound, vibration and priority are
                    // set on the notification itself.
                    notification = new Notification.Builder(this)
                    .SetContentTitle(title)
                    .SetContentText(alert)
                    .SetSmallIcon(Resource.Mipmap.tficon_round)
                    .SetLargeIcon(BitmapFactory.DecodeResource(this.Resources, Resource.Mipmap.tficon_round))
                    .SetContentIntent(PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable)) //pending intent given to activity for use with the SetAction of activity, flags give activity persmission to override intent needed for pendingintent passing
                    .SetAutoCancel(true)
                    .SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Vibrate)
                    .SetPriority((int)NotificationPriority.Max)
                    .Build();
                }

                // Makes the full notification content visible on the lock screen on API 21 and
                // later.
                if ((int)Build.VERSION.SdkInt >= 21)
                {
                    notification.Visibility = NotificationVisibility.Public;
                }

                NotificationManager notificationManager = NotificationManager.FromContext(this);
                // Posts under the stored counter id; auto-cancel removes it once it is tapped.
                notificationManager.Notify(notificationId, notification);

            }
        }
    }
}
