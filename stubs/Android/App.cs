// Stand-in for Android: activities and services as the host runs them, dialogs, notifications, permissions, snackbars
// and Firebase messaging. Host-side calls (Launch, Deliver, Pause, Resume, Complete, Answer, Tap) call the app's On… methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }
    public enum NotificationImportance { Max = 5 }
    public enum NotificationVisibility { Public = 1 }
    public enum NotificationPriority { Max = 2 }
    [Flags] public enum NotificationDefaults { Sound = 1, Vibrate = 2 }
    [Flags] public enum PendingIntentFlags { Immutable = 0x4000000, OneShot = 0x40000000 }

    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher, AlwaysRetainTaskState;
        public string Label;
        public ConfigChanges ConfigurationChanges;
        public LaunchMode LaunchMode;
    }

    public class ServiceAttribute : Attribute { public bool Exported; }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { }
        public string[] Categories;
        public string DataScheme, DataHost;
    }

    public class Service : Context { }

    public class Activity : Context
    {
        private readonly Dictionary<int, View> views = new() { [Resource.Id.Content] = new View() };
        private bool resumed;
        public Intent Intent { get; private set; }
        public (int Code, Intent Request)? PendingResult { get; private set; }
        public (int Code, string[] Permissions)? PendingPermissions { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() { }

        /// <summary>
        /// Runs the action at once on the caller's thread while holding the host lock, whereas
        /// Android posts it to the UI thread's queue when called from another thread.
        /// </summary>
        public void RunOnUiThread(Action action) { lock (Host.Ui) action(); }
        public View FindViewById(int id) => views.GetValueOrDefault(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void SetContentView(int layoutResID)
        {
            foreach (var e in XDocument.Load(Resources.File(layoutResID)).Descendants())
                if ((string)e.Attribute(PackageManager.Ns + "id") is string id)
                    views[Resources.Id(id.Split('/')[1])] = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().Single(t => t.Name == e.Name.LocalName.Split('.').Last()));
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Only records the request: no activity starts and no result comes until the host
            // calls Complete, unlike Android, which launches the matching activity.
            PendingResult = (requestCode, intent);
            Host.Print($"activity for result {requestCode}: {intent.Action} {intent.Type}");
        }

        public void Launch(Intent intent)
        {
            System.IO.Directory.CreateDirectory(Environment.GetEnvironmentVariable("HOME") + "/Documents"); // the app's files folder
            Intent = intent;
            lock (Host.Ui) { OnCreate(null); Resume(); }
        }

        /// <summary>
        /// A resumed activity gets OnNewIntent with no OnPause first, whereas Android pauses it
        /// before and resumes it after.
        /// </summary>
        public void Deliver(Intent intent) { lock (Host.Ui) { OnNewIntent(intent); if (!resumed) Resume(); } }
        public void Pause() { lock (Host.Ui) { resumed = false; OnPause(); } }
        public void Resume() { lock (Host.Ui) { resumed = true; OnResume(); } }

        public void Complete(Result resultCode, Intent data)
        {
            var code = PendingResult.Value.Code;
            PendingResult = null;
            lock (Host.Ui) OnActivityResult(code, resultCode, data);
        }

        public void Answer(bool grant)
        {
            var (code, permissions) = PendingPermissions.Value;
            PendingPermissions = null;
            if (grant) Host.Granted.UnionWith(permissions);
            lock (Host.Ui) OnRequestPermissionsResult(code, permissions, permissions.Select(_ => grant ? Permission.Granted : Permission.Denied).ToArray());
        }
    }

    public class AlertDialog
    {
        public static AlertDialog Shown;
        public string Title, Message;
        public readonly Dictionary<string, EventHandler> Buttons = new();

        public void Tap(string button) { Shown = null; Buttons[button](this, EventArgs.Empty); }

        public class Builder
        {
            private readonly AlertDialog dialog = new();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            /// <summary>
            /// Ignored here, whereas on Android a non-cancelable dialog can't be dismissed with
            /// back or an outside tap.
            /// </summary>
            public Builder SetCancelable(bool cancelable) => this;
            public Builder SetPositiveButton(string text, EventHandler handler) { dialog.Buttons[text] = handler; return this; }
            /// <summary>
            /// Kept as one more button keyed by its text, so it overwrites a positive button with
            /// the same text, unlike Android's separate slots.
            /// </summary>
            public Builder SetNegativeButton(string text, EventHandler handler) => SetPositiveButton(text, handler);

            public AlertDialog Show()
            {
                Host.Print($"dialog: {dialog.Title}: {dialog.Message} [{string.Join("/", dialog.Buttons.Keys)}]");
                return Shown = dialog;
            }
        }
    }

    public class PendingIntent
    {
        public Intent Intent { get; private init; }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new() { Intent = intent };
    }

    public class Notification
    {
        public NotificationVisibility Visibility;
        public string Title, Text;
        public PendingIntent ContentIntent;

        public class Builder
        {
            private readonly Notification notification = new();
            public Builder(Context context, string channelId = null) { }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetPriority(int priority) => this;
            public Notification Build() => notification;
        }
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public NotificationVisibility LockscreenVisibility;
        public NotificationImportance Importance;
        public void EnableVibration(bool vibration) { }
        public void EnableLights(bool lights) { }
    }

    public class NotificationManager
    {
        public static readonly List<Notification> Posted = new();
        public static NotificationManager FromContext(Context context) => new();
        public void CreateNotificationChannel(NotificationChannel channel) { }

        public void Notify(int id, Notification notification)
        {
            // Every call adds an entry even for a reused id, unlike Android, which replaces the
            // posted notification with that id.
            lock (Posted) Posted.Add(notification);
            Host.Print($"notification {id}: {notification.Title}: {notification.Text}");
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            // Shows no dialog: the request waits for the host's Answer, and a second request
            // before then replaces it.
            activity.PendingPermissions = (requestCode, permissions);
            Android.App.Host.Print("permission request: " + string.Join(", ", permissions));
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Android.App.Host.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar
    {
        public const int LengthShort = -1;
        private string text;
        public static Snackbar Make(View view, string text, int duration) => new() { text = text };
        public void Show() => global::Android.App.Host.Print("snackbar: " + text);
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data) => Data = data;
        public string From { get; init; }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}
