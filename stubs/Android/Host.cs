// Stand-in for Android: the host's UI thread and log, and the small runtime, OS and Java types the app calls.
using System;
using System.Collections.Generic;

namespace Android.App
{
    public static class Host
    {
        public static readonly object Ui = new();
        public static readonly List<string> Lines = new();
        public static readonly HashSet<string> Granted = new();

        public static void Print(string line)
        {
            line = line.ReplaceLineEndings(" ");
            lock (Lines) Lines.Add(line);
            Console.WriteLine(line);
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA", WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE",
                PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }

    public static class Resource
    {
        public static class Id { public const int Content = 0x01020002; }
    }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Build
    {
        /// <summary>
        /// Fixed at 34 here; on Android it is the running device's API level.
        /// </summary>
        public static class VERSION { public static int SdkInt = 34; }
    }

    public static class StrictMode
    {
        /// <summary>
        /// Does nothing, so no VM policy, relaxed or strict, is applied.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }
        public class VmPolicy { public class Builder { public VmPolicy Build() => new(); } }
    }
}

namespace Android.Runtime
{
    public class GeneratedEnumAttribute : Attribute { }
    public static class ResourceIdManager { public static void UpdateIdValues() { } }
}

namespace Android.Util
{
    public static class Log
    {
        public static void Info(string tag, string msg) => App.Host.Print($"log I/{tag}: {msg}");
        public static void Error(string tag, string msg) => App.Host.Print($"log E/{tag}: {msg}");
        public static void Debug(string tag, string msg) => App.Host.Print($"log D/{tag}: {msg}");
    }
}

namespace Android.Provider
{
    public static class MediaStore { public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE", ExtraOutput = "output"; }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string uri;
        private Uri(string uri) => this.uri = uri;
        public static Uri Parse(string uri) => new(uri);
        public static Uri FromFile(Java.IO.File file) => new("file://" + file.AbsolutePath);
        public string Path => new System.Uri(uri).LocalPath;
        public override string ToString() => uri;
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint { public static void SetCurrentActivityResolver(Func<Android.App.Activity> resolver) { } }
}

namespace Java.Lang { public class Object { } }

namespace Java.IO
{
    public class File : Lang.Object
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);
        public string AbsolutePath { get; }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) => Name = name;
        public string Name { get; }
    }
}
