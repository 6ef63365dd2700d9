/*
 * Holds app-wide mutable state in static properties: UI strings with English defaults, ad unit
 * ids, the ShowAds switch, and references to the current page, selected image, banner AdView and
 * ad view that other code assigns and reads.
 */
using Xamarin.Forms;

namespace Deadpool.Models
{
    public static class Globals
    {
        public static string HeaderTitle { get; set; } = "Deadpool Wallpapers";
        public static string SetWallpaperText { get; set; } = "Set wallpaper";
        public static string ShareText { get; set; } = "Share";
        public static string HomeScreen { get; set; } = "Home screen";
        public static string LockScreen { get; set; } = "Lock screen";
        public static string BothScreen { get; set; } = "Both";
        public static string RateApp { get; set; } = "Rate app";
        public static string MoreApp { get; set; } = "More apps";

        // Google's test ad units
        public static string BannerID { get; set; } = "ca-app-pub-3940256099942544/6300978111";
        public static string InterstitialID { get; set; } = "ca-app-pub-3940256099942544/1033173712";
        public static bool ShowAds { get; set; } = true;

        public static Page CurrentPage { get; set; }
        public static Image SelectedImage { get; set; }
        /// <summary>
        /// Assigned by AdMobViewRenderer when it builds the native banner.
        /// </summary>
        public static Android.Gms.Ads.AdView BannerAd { get; set; }
        public static View AdMobView { get; set; }
    }
}
