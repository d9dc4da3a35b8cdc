// Stand-in for Android: contexts, intents, preferences, resources and assets read from the app's output folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }
    [Flags] public enum ActivityFlags { ClearTop = 0x4000000, SingleTop = 0x20000000 }

    public class Context
    {
        public const string NotificationService = "notification";
        private static readonly Dictionary<string, Preferences> preferences = new();
        public Resources Resources => new(GetType().Assembly);
        /// <summary>
        /// Returns this context, where Android returns the app's Application object.
        /// </summary>
        public Context ApplicationContext => this;
        public PackageManager PackageManager => new();
        public string PackageName => (string)PackageManager.Manifest.Root.Attribute("package");
        /// <summary>
        /// Only the notification service exists here, and any other name gives null, unlike
        /// Android's many services.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? new NotificationManager() : null;

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            // Kept in memory for the process and shared by name; the mode is ignored and nothing
            // reaches disk, unlike Android, which saves them to a file.
            lock (preferences) return preferences.TryGetValue(name, out var p) ? p : preferences[name] = new Preferences();
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        bool Commit();
    }

    internal class Preferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private readonly Dictionary<string, object> values = new();
        public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? (string)v : defValue;
        public int GetInt(string key, int defValue) => values.TryGetValue(key, out var v) ? (int)v : defValue;
        /// <summary>
        /// The editor is the store itself, so Put and Remove take effect before Commit, unlike
        /// Android's editor, which holds changes until commit or apply.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor Remove(string key) { values.Remove(key); return this; }
        public ISharedPreferencesEditor PutString(string key, string value) { values[key] = value; return this; }
        public ISharedPreferencesEditor PutInt(string key, int value) { values[key] = value; return this; }
        public bool Commit() => true;
    }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW",
            ActionGetContent = "android.intent.action.GET_CONTENT", CategoryBrowsable = "android.intent.category.BROWSABLE",
            CategoryDefault = "android.intent.category.DEFAULT", CategoryOpenable = "android.intent.category.OPENABLE";
        private readonly Dictionary<string, object> extras = new();

        public Intent(string action = null, Net.Uri data = null) { Action = action; Data = data; }
        public Intent(Context context, Type type) { }
        public string Action { get; private set; }
        public Net.Uri Data { get; }
        public string DataString => Data?.ToString();
        public string Type { get; private set; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) => this;
        public Intent AddCategory(string category) => this;
        public Intent PutExtra(string name, object value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.GetValueOrDefault(name) as string;
        public object GetParcelableExtra(string name) => extras.GetValueOrDefault(name);
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum LaunchMode { SingleTop = 1 }
    public class PackageInfo { public string VersionName; }

    public class PackageManager
    {
        internal static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";
        internal XDocument Manifest => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"));
        public PackageInfo GetPackageInfo(string packageName, int flags) => new() { VersionName = (string)Manifest.Root.Attribute(Ns + "versionName") };
    }
}

namespace Android.Content.Res
{
    public class Configuration { }

    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }

    public class Resources
    {
        private readonly Type[] kinds;
        public Resources(Assembly app) => kinds = app.GetTypes().Where(t => t.DeclaringType?.Name == "Resource").ToArray();
        public AssetManager Assets => new();

        // The file of resource id under Resources/<kind>*/, as aapt took it.
        internal string File(int id)
        {
            foreach (var kind in kinds)
                foreach (var field in kind.GetFields().Where(f => id.Equals(f.GetValue(null))))
                    foreach (var path in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), field.Name + ".*", SearchOption.AllDirectories))
                        if (Path.GetFileName(Path.GetDirectoryName(path)).StartsWith(kind.Name.ToLowerInvariant())) return path;
            throw new FileNotFoundException($"Resource ID #0x{id:x}");
        }

        internal int Id(string name) => (int)kinds.First(k => k.Name == "Id").GetField(name).GetValue(null);
    }
}

namespace Android.Views
{
    public class View { }
}

namespace Android.Graphics
{
    public class Bitmap { }

    public static class BitmapFactory
    {
        /// <summary>
        /// Gives a bitmap for any non-empty file, where Android returns null for data it can't
        /// decode.
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id) => File.ReadAllBytes(res.File(id)).Length > 0 ? new Bitmap() : null;
    }
}
