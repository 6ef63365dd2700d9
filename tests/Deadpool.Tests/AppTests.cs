using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Device;
using Microsoft.AspNetCore.Builder;
using Server;
using SkiaSharp;
using Xunit;

namespace Deadpool.Tests
{
    // One app a test process: the phone is started once, through its permission dialog, on a server folder
    // that lacks deadpool_29.jpg and whose deadpool_30.jpg is not an image, with wallpaper 1 and its thumbnail
    // already on the SD card.
    public class StartedApp
    {
        /// <summary>
        /// Web is the server folder, Sd the external storage root and Cache the app's folder on it;
        /// Started, Denied and Granted keep the output of the three setup steps for the permission
        /// test.
        /// </summary>
        public readonly string Web, Sd, Cache, Started, Denied, Granted;
        /// <summary>
        /// Latest screen text; Tap searches it for "[k] " entries, so every send must go through
        /// Send to keep it current.
        /// </summary>
        public string Screen;
        readonly Phone phone;
        readonly WebApplication server;

        public StartedApp()
        {
            // A fresh temporary root for each test process, so no cache from an earlier run can
            // satisfy the caching assertions.
            var root = Directory.CreateTempSubdirectory().FullName;
            Web = Path.Combine(root, "web");
            Sd = Path.Combine(root, "sdcard");
            Cache = Path.Combine(Sd, "com.examplestudio.DeadPoolWallpaper");
            Directory.CreateDirectory(Path.Combine(Web, "thumbs"));
            Directory.CreateDirectory(Cache);
            // Full image and thumbnail for 1 to 30 under the same file name, which is how the
            // app's URLs address them.
            for (var n = 1; n <= 30; n++)
            {
                Image(Path.Combine(Web, $"deadpool_{n}.jpg"), n);
                Image(Path.Combine(Web, "thumbs", $"deadpool_{n}.jpg"), n);
            }
            // Number 29 then gives a 404 and number 30 a file that cannot be decoded; tests check
            // that neither is kept or used.
            File.Delete(Path.Combine(Web, "deadpool_29.jpg"));
            File.WriteAllText(Path.Combine(Web, "deadpool_30.jpg"), "not an image");
            // The full image keeps its name in the cache and the thumbnail gets a thumb_ prefix;
            // the grid test expects thumbnail 1 to come from this path.
            File.Copy(Path.Combine(Web, "deadpool_1.jpg"), Path.Combine(Cache, "deadpool_1.jpg"));
            File.Copy(Path.Combine(Web, "thumbs", "deadpool_1.jpg"), Path.Combine(Cache, "thumb_deadpool_1.jpg"));

            // Port 0 lets the system pick a free port; the bound address from Urls becomes the
            // proxy.
            server = WallpaperServer.Start(Web, "--urls", "http://127.0.0.1:0");
            // Both variables are set before the phone is built, because its constructor creates
            // the Downloads folder under external storage.
            Environment.SetEnvironmentVariable("http_proxy", server.Urls.First());
            Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Sd);
            phone = new Phone();
            Started = phone.Start();
            // The second choice of the first dialog denies, which should bring the dialog back;
            // the first choice then grants and opens the grid.
            Denied = phone.Send("2");
            Granted = Screen = phone.Send("1");
        }

        static void Image(string path, int n)
        {
            using var bitmap = new SKBitmap(8, 8);
            // The red channel is n * 8, so each number gets its own pixel colour (30 gives 240),
            // which lets the share test match icon.png to its source.
            bitmap.Erase(new SKColor((byte)(n * 8), 40, 80));
            using var file = File.Create(path);
            bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 90);
        }

        public string Send(string line) => Screen = phone.Send(line);

        /// <summary>
        /// The pattern is a regex. With no match the group is empty, and sending an empty line taps
        /// nothing and only redraws.
        /// </summary>
        public string Tap(string pattern) => Send(Regex.Match(Screen, @"\[(\d+)\] " + pattern).Groups[1].Value);

        public string WaitFor(string text, string output)
        {
            // Up to 40 redraws, each at least 100 ms, collecting all output until the text
            // appears.
            for (var i = 0; i < 40 && !output.Contains(text); i++) output += Send("");
            return output;
        }
    }

    public class AppTests : IClassFixture<StartedApp>
    {
        /// <summary>
        /// The address the app requests; the proxy sends it to the local server.
        /// </summary>
        const string Host = "http://www.wallpapers.example/Deadpool/";
        readonly StartedApp app;

        /// <summary>
        /// xUnit builds this class for each test, so "b" goes back one page before each one.
        /// </summary>
        public AppTests(StartedApp app)
        {
            this.app = app;
            app.Send("b");
        }

        /// <summary>
        /// Matches the image on the grid or the detail page whether its source is a cache path or a
        /// server URL.
        /// </summary>
        string Open(int n) => app.Tap(@"image \S*deadpool_" + n + @"\.jpg");

        [Fact]
        public void PermissionsAreAskedAgainAfterADenialAndTheGridOpensOnceGranted()
        {
            Assert.Contains("android.permission.SET_WALLPAPER, ", app.Started);
            Assert.Contains("android.permission.SET_WALLPAPER, ", app.Denied);
            Assert.Contains("Deadpool Wallpapers", app.Granted);
        }

        [Fact]
        public void GridShowsAll30ThumbnailsFromTheCacheOrTheServerAndClosesTheProgressDialog()
        {
            var images = Regex.Matches(app.Granted, @"\] image (\S+)").Select(m => m.Groups[1].Value).ToList();
            // Range(2, 29) yields 2 to 30; only thumbnail 1 was cached beforehand.
            var expected = Enumerable.Range(2, 29).Select(n => Host + $"thumbs/deadpool_{n}.jpg").Prepend(Path.Combine(app.Cache, "thumb_deadpool_1.jpg"));
            Assert.Equal(expected, images);
            Assert.DoesNotContain("progress dialog", app.Granted);
        }

        [Fact]
        public void WallpapersAndThumbnailsAreCachedButAMissingFileOrANonImageIsNotKept()
        {
            // Waits up to 30 seconds for the last thumbnail, then 500 ms more so files still being
            // written are complete.
            for (var i = 0; i < 300 && !File.Exists(Path.Combine(app.Cache, "thumb_deadpool_30.jpg")); i++) Thread.Sleep(100);
            Thread.Sleep(500);
            for (var n = 2; n <= 30; n++)
            {
                // Full images 29 and 30 are skipped here and checked below to be absent.
                if (n < 29) Assert.NotNull(SKBitmap.Decode(Path.Combine(app.Cache, $"deadpool_{n}.jpg")));
                Assert.NotNull(SKBitmap.Decode(Path.Combine(app.Cache, $"thumb_deadpool_{n}.jpg")));
            }
            Assert.False(File.Exists(Path.Combine(app.Cache, "deadpool_29.jpg")));
            Assert.False(File.Exists(Path.Combine(app.Cache, "deadpool_30.jpg")));
        }

        [Fact]
        public void TappingAThumbnailShowsTheInterstitialReloadedOnCloseAndOpensItsFullImage()
        {
            var cached = Open(1);
            Assert.Contains("interstitial: ca-app-pub-3940256099942544/1033173712", cached);
            Assert.Contains("] image " + Path.Combine(app.Cache, "deadpool_1.jpg") + "\n", cached);
            app.Send("b");
            var uncached = Open(2);
            Assert.Contains("interstitial: ca-app-pub-3940256099942544/1033173712", uncached);
            // Image 2 may already be cached by the background download, so either source is
            // accepted.
            Assert.Matches(@"\] image (" + Host + "|" + Regex.Escape(app.Cache) + @"/)deadpool_2\.jpg\n", uncached);
        }

        [Fact]
        public void MenuButtonShowsSetWallpaperAndShareAndATapOnTheImageClosesThem()
        {
            // Opening the image hides the menu; tapping the image again after menu.png must close
            // it.
            Assert.DoesNotContain("button Set wallpaper", Open(3));
            var open = app.Tap("image menu.png");
            Assert.Contains("button Set wallpaper", open);
            Assert.Contains("button Share", open);
            var closed = Open(3);
            Assert.DoesNotContain("button Set wallpaper", closed);
            Assert.DoesNotContain("button Share", closed);
        }

        [Fact]
        public void ShareSavesTheImageAsIconPngAndOpensAChooserButNotForAMissingImage()
        {
            Open(4);
            app.Tap("image menu.png");
            var shared = app.WaitFor("CHOOSER", app.Tap("button Share"));
            var icon = Path.Combine(app.Sd, "Download", "icon.png");
            Assert.Contains("activity: {android.intent.action.CHOOSER android.intent.extra.INTENT={android.intent.action.SEND image/png android.intent.extra.STREAM=file://" + icon + "} android.intent.extra.TITLE=Share via}", shared);
            Assert.Equal(SKEncodedImageFormat.Png, SKCodec.Create(icon).EncodedFormat);
            // The same top-left pixel shows icon.png is wallpaper 4 re-encoded, not another image.
            Assert.Equal(SKBitmap.Decode(Path.Combine(app.Web, "deadpool_4.jpg")).GetPixel(0, 0), SKBitmap.Decode(icon).GetPixel(0, 0));
            app.Send("b");
            Open(29);
            app.Tap("image menu.png");
            // The extra empty send catches output that arrives after the tap returns.
            var failed = app.Tap("button Share") + app.Send("");
            Assert.DoesNotContain("CHOOSER", failed);
            Assert.Contains("button Share", failed);
        }

        [Fact]
        public void SetWallpaperSetsTheChosenScreensWithAToastAndCancelOrAMissingImageSetsNothing()
        {
            Open(5);
            app.Tap("image menu.png");
            var home = Path.Combine(app.Sd, "wallpaper.png");
            var lockScreen = Path.Combine(app.Sd, "wallpaper_lock.png");
            // Each choice with the files it should create; 4 cancels and creates none.
            foreach (var (choice, set) in new[] { ("1", new[] { home }), ("2", new[] { lockScreen }), ("3", new[] { home, lockScreen }), ("4", new string[0]) })
            {
                // Cleared each round so the files found come only from this choice.
                File.Delete(home);
                File.Delete(lockScreen);
                Assert.Contains("Set wallpaper\n  1. Home screen\n  2. Lock screen\n  3. Both\n  4. Cancel", app.Tap("button Set wallpaper"));
                var output = app.Send(choice);
                if (set.Length > 0) Assert.Contains("toast: Wallpaper set", app.WaitFor("toast", output));
                else Assert.DoesNotContain("toast", output);
                // Where keeps the order home, lock, the same order the expected arrays use.
                Assert.Equal(set, new[] { home, lockScreen }.Where(File.Exists));
            }
            app.Send("b");
            Open(29);
            app.Tap("image menu.png");
            app.Tap("button Set wallpaper");
            // With image 29 missing, even Both creates no file and shows no toast.
            Assert.DoesNotContain("toast", app.Send("3") + app.Send(""));
            Assert.False(File.Exists(home));
        }

        [Fact]
        public void RateAppAndMoreAppsOpenThePlayStore()
        {
            Assert.Contains("activity: {android.intent.action.VIEW http://play.google.com/store/apps/details?id=com.examplestudio.DeadPoolWallpaper}", app.Tap("menu Rate app"));
            Assert.Contains("activity: {android.intent.action.VIEW https://play.google.com/store/apps/developer?id=Example+Studio}", app.Tap("menu More apps"));
        }

        [Fact]
        public void TheBannerIsCreatedWithItsUnitIdAndReloadedEvery20Seconds()
        {
            int Loads() => int.Parse(Regex.Match(app.Screen, @"banner ca-app-pub-3940256099942544/6300978111 loads (\d+)").Groups[1].Value);
            var first = Loads();
            // 25 seconds covers one 20-second reload; the loop stops at the first change, and the
            // assertion requires it to be exactly one load.
            var until = DateTime.Now.AddSeconds(25);
            while (Loads() == first && DateTime.Now < until) app.Send("");
            Assert.Equal(first + 1, Loads());
        }
    }
}
