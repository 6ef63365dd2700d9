// Stand-in for Mono.Android (Android.*) and the Android Support library: what the phone does is handed to
// the stand-in phone (stubs/Device) through Android.Runtime.Host.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using SkiaSharp;

namespace Android
{
    /// <summary>
    /// Imitates the Android calls the app makes, routing what a phone would show or ask through
    /// Host (Print, Ask, Granted, Dialogs); Looper runs posted work on its own background thread,
    /// and Idle holds once its queue and the thread pool are empty and 500 ms have passed since its
    /// last action finished.
    /// </summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string SetWallpaper = "android.permission.SET_WALLPAPER";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string SetWallpaperHints = "android.permission.SET_WALLPAPER_HINTS";
        }
    }
}

namespace Android.Runtime
{
    public static class Host
    {
        public static Action<string> Print;
        public static Func<string, string[], Task<string>> Ask;
        public static readonly HashSet<string> Granted = new HashSet<string>();
        public static readonly List<ProgressDialog> Dialogs = new List<ProgressDialog>();
        public static bool Idle => Looper.MainLooper.Idle;
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) => (T)(object)instance;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { ClearWhenTaskReset = 0x80000, NewDocument = 0x80000, NewTask = 0x10000000, NoHistory = 0x40000000 }

    public class Context
    {
        public const string WallpaperService = "wallpaper";
        public const string WindowService = "window";

        static XElement Read(string file) => XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, file)).Root;

        public string PackageName { get; } = (string)Read("AndroidManifest.xml").Attribute("package");

        /// <summary>
        /// Only prints the intent, where Android would start the activity.
        /// </summary>
        public void StartActivity(Intent intent) => Host.Print("activity: " + intent);

        /// <summary>
        /// Reads the text from strings.xml in the program directory by matching the id to a field
        /// of a nested Resource.String type, not from Android's compiled resources.
        /// </summary>
        public string GetString(int resId)
        {
            var strings = GetType().Assembly.GetTypes().First(t => t.Name == "String" && t.DeclaringType?.Name == "Resource");
            var name = strings.GetFields().First(f => (int)f.GetValue(null) == resId).Name;
            return Read("strings.xml").Elements("string").First(e => (string)e.Attribute("name") == name).Value;
        }

        /// <summary>
        /// Any name but wallpaper yields a window manager, where Android returns null for an
        /// unknown service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == WallpaperService ? new WallpaperManager() : new Android.Views.WindowManager();
    }

    public class Intent
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraStream = "android.intent.extra.STREAM";
        readonly string action;
        readonly Android.Net.Uri data;
        string type;
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action, Android.Net.Uri uri = null) { this.action = action; data = uri; }
        public Intent SetType(string type) { this.type = type; return this; }
        public Intent PutExtra(string name, object value) { extras[name] = value; return this; }
        public Intent AddFlags(ActivityFlags flags) => this;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent("android.intent.action.CHOOSER").PutExtra("android.intent.extra.INTENT", target).PutExtra("android.intent.extra.TITLE", title);

        public override string ToString() =>
            "{" + string.Join(" ", new object[] { action, data, type }.Where(x => x != null).Concat(extras.Select(e => e.Key + "=" + e.Value))) + "}";
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Application
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : Context
    {
        public Activity() { Application.Context = this; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else Looper.MainLooper.Post(_ => action(), null);
        }

        /// <summary>
        /// Asks once and grants either all listed permissions or none; Android answers each
        /// permission separately.
        /// </summary>
        public async void RequestPermissions(string[] permissions, int requestCode)
        {
            var granted = await Host.Ask("Allow " + string.Join(", ", permissions) + "?", new[] { "Allow", "Deny" }) == "Allow";
            if (granted) Host.Granted.UnionWith(permissions);
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => granted ? Permission.Granted : Permission.Denied).ToArray());
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    [Flags]
    public enum WallpaperManagerFlags { System = 1, Lock = 2 }

    public class WallpaperManager : Java.Lang.Object
    {
        public void SetBitmap(Bitmap bitmap) => SetBitmap(bitmap, null, true, WallpaperManagerFlags.System);

        /// <summary>
        /// Writes a PNG under external storage and returns 1, rather than setting the wallpaper and
        /// returning its id; System | Lock writes only wallpaper.png.
        /// </summary>
        public int SetBitmap(Bitmap bitmap, Rect visibleCropHint, bool allowBackup, WallpaperManagerFlags which)
        {
            var path = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, which == WallpaperManagerFlags.Lock ? "wallpaper_lock.png" : "wallpaper.png");
            using (var stream = File.Create(path)) bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            Host.Print("wallpaper " + which + ": " + path);
            return 1;
        }

        public void SuggestDesiredDimensions(int minimumWidth, int minimumHeight) { }
    }

    public class ProgressDialog
    {
        /// <summary>
        /// Only records the dialog in Host.Dialogs; unlike Android, nothing is displayed.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message)
        {
            var dialog = new ProgressDialog();
            Host.Dialogs.Add(dialog);
            return dialog;
        }

        public void Dismiss() => Host.Dialogs.Remove(this);
    }
}

namespace Android.Graphics
{
    public class Rect { }

    public class Bitmap
    {
        readonly SKBitmap bitmap;
        internal Bitmap(SKBitmap bitmap) { this.bitmap = bitmap; }

        public enum CompressFormat { Jpeg, Png }

        public bool Compress(CompressFormat format, int quality, Stream stream) =>
            bitmap.Encode(stream, format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality);
    }

    public static class BitmapFactory
    {
        public static Task<Bitmap> DecodeStreamAsync(Stream stream) =>
            Task.Run(() => SKBitmap.Decode(stream) is SKBitmap bitmap ? new Bitmap(bitmap) : null);
    }
}

namespace Android.Media
{
    public class MediaScannerConnection { }
}

namespace Android.Provider
{
    public class MediaStore { }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uri;
        Uri(string uri) { this.uri = uri; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public override string ToString() => uri;
    }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Environment
    {
        public static readonly string DirectoryDownloads = "Download";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE") ?? "sdcard");
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory + "/" + type);
    }

    public sealed class Looper : SynchronizationContext
    {
        public static Looper MainLooper { get; } = new Looper();
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        DateTime last = DateTime.UtcNow;

        Looper()
        {
            thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    last = DateTime.MaxValue;
                    action();
                    last = DateTime.UtcNow;
                }
            }) { IsBackground = true };
            thread.Start();
        }

        internal bool IsCurrentThread => Thread.CurrentThread == thread;
        internal bool Idle => queue.Count == 0 && ThreadPool.PendingWorkItemCount == 0 && DateTime.UtcNow - last > TimeSpan.FromMilliseconds(500);
        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
    }

    public class Handler
    {
        readonly Looper looper;
        public Handler(Looper looper) { this.looper = looper; }
        public bool Post(Java.Lang.Runnable runnable) { looper.Post(_ => runnable.Run(), null); return true; }
    }

    public static class StrictMode
    {
        public class ThreadPolicy
        {
            public class Builder
            {
                public Builder PermitAll() => this;
                public ThreadPolicy Build() => new ThreadPolicy();
            }
        }

        public static void SetThreadPolicy(ThreadPolicy policy) { }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Host.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

namespace Android.Views
{
    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display
    {
        /// <summary>
        /// Always reports 1080 by 1920, not the real display size.
        /// </summary>
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = 1080;
            outMetrics.HeightPixels = 1920;
        }
    }

    class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short, Long }

    public class Toast
    {
        string text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public void Show() => Host.Print("toast: " + text);
    }
}
