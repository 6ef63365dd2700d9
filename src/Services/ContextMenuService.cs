using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Widget;
using Deadpool.Droid;
using Deadpool.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform;
using Xamarin.Forms.Platform.Android;

namespace Deadpool.Services
{
	/// <summary>
	/// Static service that the app's pages call for permissions, sharing, wallpapers, toolbar links
	/// and ads; all members share the Activity and interstitial ad that the static constructor sets
	/// up, so nothing here works before MainActivity is the Forms context.
	/// </summary>
	public static class ContextMenuService
	{
		/// <summary>
		/// Used by every method as the Android context: for permission checks, system services,
		/// string resources, starting activities and running code on the UI thread.
		/// </summary>
		public static MainActivity Activity { get; set; }
		/// <summary>
		/// The single interstitial reused for the life of the process; ShowInterstitialAd only
		/// shows it once a LoadNewInterstitialAd request has finished loading.
		/// </summary>
		private static Android.Gms.Ads.InterstitialAd interstitialAd { get; set; }

		/// <summary>
		/// Kept in a static field so the periodic banner reload made by ConfigureTimer stays
		/// referenced and keeps firing.
		/// </summary>
		private static Timer _AdsTimer;

		/// <summary>
		/// Runs on first use of the class; if Forms.Context is not a MainActivity the cast throws
		/// and the runtime raises TypeInitializationException on that use and every later one.
		/// </summary>
		static ContextMenuService()
		{
			Activity = (MainActivity)Forms.Context;
			interstitialAd = new Android.Gms.Ads.InterstitialAd(Activity);
			interstitialAd.AdUnitId = Globals.InterstitialID;
		}

		/// <summary>
		/// Collects each of the five permissions not yet granted; if any are missing it requests
		/// all of them in one call, and otherwise starts the app at once, so StartApp is reached
		/// here only when everything is already granted.
		/// </summary>
		public static void CheckPermissions()
		{
			bool hasPermission = true;

			List<string> permissionsList = new List<string>();

			if (ContextCompat.CheckSelfPermission(Activity,
			Manifest.Permission.SetWallpaper) != Permission.Granted)
			{
				hasPermission = false;
				permissionsList.Add(Manifest.Permission.SetWallpaper);
			}

			if (ContextCompat.CheckSelfPermission(Activity,
				Manifest.Permission.ReadExternalStorage) != Permission.Granted)
			{
				hasPermission = false;
				permissionsList.Add(Manifest.Permission.ReadExternalStorage);
			}
			if (ContextCompat.CheckSelfPermission(Activity,
				Manifest.Permission.WriteExternalStorage) != Permission.Granted)
			{
				hasPermission = false;
				permissionsList.Add(Manifest.Permission.WriteExternalStorage);
			}

			if (ContextCompat.CheckSelfPermission(Activity,
				Manifest.Permission.AccessNetworkState) != Permission.Granted)
			{
				hasPermission = false;
				permissionsList.Add(Manifest.Permission.AccessNetworkState);
			}

			if (ContextCompat.CheckSelfPermission(Activity,
				Manifest.Permission.SetWallpaperHints) != Permission.Granted)
			{
				hasPermission = false;
				permissionsList.Add(Manifest.Permission.SetWallpaperHints);
			}


			// The list is copied into an array because RequestPermissions takes a string array;
			// hasPermission is false exactly when this array is non-empty.
			string[] arrayPermissions = new string[permissionsList.Count];
			for (int i = 0; i < permissionsList.Count; i++)
			{
				arrayPermissions[i] = permissionsList[i];
			}

			if (!hasPermission)
			{
				// Request code 0 is how the activity's permission result callback can recognise
				// this request; StartApp is not called on this path.
				Activity.RequestPermissions(arrayPermissions, 0);
			}
            else
            {
				Activity.StartApp();
            }
		}

		/// <summary>
		/// Shares the selected wallpaper as a PNG. A URI source is reused as is, and a file source
		/// is mapped to the remote folder by its last path segment; any other source type leaves
		/// source null. Failures inside the try block are swallowed, so the user sees nothing.
		/// </summary>
		public static async void ShareImage() 
		{
			Intent intent = new Intent(Intent.ActionSend);
			intent.SetType("image/png");

			string currentUrl = "";
			Xamarin.Forms.Image image;
			ImageSource source = null;
			if (Globals.SelectedImage.Source is UriImageSource)
			{
				UriImageSource uri = Globals.SelectedImage.Source as UriImageSource;
				currentUrl = uri.Uri.AbsoluteUri;
				source = ImageSource.FromUri(new System.Uri(currentUrl));
			}
			else if (Globals.SelectedImage.Source is FileImageSource)
			{
				FileImageSource file = Globals.SelectedImage.Source as FileImageSource;

				currentUrl = file.File;

				// For example, "images/dp_01.jpg" splits into ["images", "dp_01.jpg"], and the
				// last element is appended to the base address.
				var currentUrlArray = currentUrl.Split('/');

				var currentFileName = currentUrlArray[currentUrlArray.Length - 1];

				var urlForApp = "http://www.wallpapers.example/Deadpool/" + currentFileName;

				source = ImageSource.FromUri(new System.Uri(urlForApp));
			}

			image = new Xamarin.Forms.Image
			{
				Source = source
			};


			try
			{
				// Downloads and decodes the image through the Forms image loader before anything
				// is written.
				Bitmap bmp = await GetBitmap(image);

				// Resolves to an icon.png file inside the public Downloads folder; FileMode.Create
				// overwrites it on every share.
				var sdCardPath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads + Java.IO.File.Separator + "icon.png");

				using (var stream = new FileStream(sdCardPath.AbsolutePath, FileMode.Create))
				{
					// Quality 100 is passed, but PNG compression is lossless, so the value has no
					// effect on the output.
					bmp.Compress(Bitmap.CompressFormat.Png, 100, stream);
				}

				intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(sdCardPath));

				// Wrapping the intent in a chooser lets the user pick the target app, with the
				// ShareText resource as its title.
				Activity.StartActivity(Intent.CreateChooser(intent,
					Activity.GetString(Deadpool.Droid.Resource.String.ShareText)));
			}
			catch { }
		}

		/// <summary>
		/// Asks which screen to set and stops on a dismissed sheet (null or empty) or Cancel.
		/// "Both" runs the home-screen and lock-screen steps one after the other, each downloading
		/// the image again. Any exception ends the method quietly, so the confirmation toast
		/// appears only on success.
		/// </summary>
		public static async void SetWallpaper() 
		{
			var action = await Globals.CurrentPage.DisplayActionSheet(Globals.SetWallpaperText, "Cancel",
				null, Globals.HomeScreen, Globals.LockScreen, Globals.BothScreen);

			if (string.IsNullOrEmpty(action))
			{
				return;
			}

			if (action == "Cancel")
			{
				return;
			}

			try
			{
				if (action == Globals.HomeScreen)
				{
					await SetHomeScreenWallpaper();
				}

				if (action == Globals.LockScreen)
				{
					await SetLockScreenWallpaper();
				}

				if (action == Globals.BothScreen)
				{
					await SetHomeScreenWallpaper();
					await SetLockScreenWallpaper();
				}
			}
			catch
			{
				return;
			}

			// Posting through the main looper ensures the toast is created on the main thread,
			// whichever thread the awaited work resumed on.
			Handler mainHandler = new Handler(Looper.MainLooper);

			mainHandler.Post(new Java.Lang.Runnable(() =>
			{
				Android.Widget.Toast toast = Android.Widget.Toast.MakeText(Activity, Activity.GetString(Deadpool.Droid.Resource.String.WallpaperSetText), ToastLength.Long);
				toast.Show();
			}));
		}

		/// <summary>
		/// The two checks are independent, and text matching neither value does nothing.
		/// </summary>
		public static void ToolbarItemClicked(string text)
		{
			if (text == Globals.RateApp)
			{
				var uri = Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=com.examplestudio.DeadPoolWallpaper");

				var intent = new Intent(Intent.ActionView, uri);
				// NewTask is required because the activity is started from the application context
				// rather than from an activity.
				intent.AddFlags(ActivityFlags.NewTask);
				intent.AddFlags(ActivityFlags.NoHistory);
				intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
				intent.AddFlags(ActivityFlags.NewDocument);

				Android.App.Application.Context.StartActivity(intent);

			}

			if (text == Globals.MoreApp)
			{
				var uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/developer?id=Example+Studio");

				var intent = new Intent(Intent.ActionView, uri);
				intent.AddFlags(ActivityFlags.NewTask);
				intent.AddFlags(ActivityFlags.NoHistory);
				intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
				intent.AddFlags(ActivityFlags.NewDocument);

				Android.App.Application.Context.StartActivity(intent);
			}
		}


		/// <summary>
		/// Does nothing if no ad has loaded yet, so showing never waits on the network.
		/// </summary>
		public static void ShowInterstitialAd()
		{
			if (interstitialAd.IsLoaded)
			{
				interstitialAd.Show();
			}
		}

		public static void LoadNewInterstitialAd()
		{
			Android.Gms.Ads.AdRequest.Builder adRequest = new Android.Gms.Ads.AdRequest.Builder();
			interstitialAd.LoadAd(adRequest.Build());
		}

		/// <summary>
		/// The callback first fires after 20 seconds and then every 20 seconds on a thread-pool
		/// thread, which is why LoadNewSimpleAd moves its work to the UI thread.
		/// </summary>
		public static void ConfigureTimer()
		{
			_AdsTimer = new Timer((x) =>
			{
				LoadNewSimpleAd();
			}, null, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(20));
		}

		#region Private Methods
		/// <summary>
		/// Loads the bitmap using the Activity as the Android context; the result is awaited by the
		/// share and wallpaper methods.
		/// </summary>
		private static Task<Bitmap> GetBitmap(Xamarin.Forms.Image image)
		{
			var imageLoaderSourceHandler = new ImageLoaderSourceHandler();
			return imageLoaderSourceHandler.LoadImageAsync(image.Source, Activity);
		}

		/// <summary>
		/// Resolves the source the same way as ShareImage, sets the bitmap as the wallpaper without
		/// a screen flag, then suggests the display's pixel size as the desired wallpaper
		/// dimensions.
		/// </summary>
		private static async Task SetHomeScreenWallpaper()
		{
			WallpaperManager wallpaperManager = (WallpaperManager)Activity.GetSystemService(Context.WallpaperService);

			string currentUrl = "";
			Xamarin.Forms.Image image;
			ImageSource source = null;
			if (Globals.SelectedImage.Source is UriImageSource)
			{
				UriImageSource uri = Globals.SelectedImage.Source as UriImageSource;
				currentUrl = uri.Uri.AbsoluteUri;
				source = ImageSource.FromUri(new System.Uri(currentUrl));
			}
			else if (Globals.SelectedImage.Source is FileImageSource)
			{
				FileImageSource file = Globals.SelectedImage.Source as FileImageSource;

				currentUrl = file.File;

				var currentUrlArray = currentUrl.Split('/');

				var currentFileName = currentUrlArray[currentUrlArray.Length - 1];

				var urlForApp = "http://www.wallpapers.example/Deadpool/" + currentFileName;

				source = ImageSource.FromUri(new System.Uri(urlForApp));
			}

			image = new Xamarin.Forms.Image
			{
				Source = source
			};

			Bitmap bmp = await GetBitmap(image);

			var displayMetrics = new DisplayMetrics();

			var windowManagerService = Activity.GetSystemService(Context.WindowService).JavaCast<Android.Views.IWindowManager>();
			// Fills displayMetrics with the size of the default display in pixels.
			windowManagerService.DefaultDisplay.GetMetrics(displayMetrics);
			int height = displayMetrics.HeightPixels;
			int width = displayMetrics.WidthPixels;

			wallpaperManager.SetBitmap(bmp);
			wallpaperManager.SuggestDesiredDimensions(width, height);
		}

		private static async Task SetLockScreenWallpaper()
		{
			WallpaperManager wallpaperManager = (WallpaperManager)Activity.GetSystemService(Context.WallpaperService);

			string currentUrl = "";
			Xamarin.Forms.Image image;
			ImageSource source = null;
			if (Globals.SelectedImage.Source is UriImageSource)
			{
				UriImageSource uri = Globals.SelectedImage.Source as UriImageSource;
				currentUrl = uri.Uri.AbsoluteUri;
				source = ImageSource.FromUri(new System.Uri(currentUrl));
			}
			else if (Globals.SelectedImage.Source is FileImageSource)
			{
				FileImageSource file = Globals.SelectedImage.Source as FileImageSource;

				currentUrl = file.File;

				var currentUrlArray = currentUrl.Split('/');

				var currentFileName = currentUrlArray[currentUrlArray.Length - 1];

				var urlForApp = "http://www.wallpapers.example/Deadpool/" + currentFileName;

				source = ImageSource.FromUri(new System.Uri(urlForApp));
			}

			image = new Xamarin.Forms.Image
			{
				Source = source
			};

			Bitmap bmp = await GetBitmap(image);

			var displayMetrics = new DisplayMetrics();

			var windowManagerService = Activity.GetSystemService(Context.WindowService).JavaCast<Android.Views.IWindowManager>();
			windowManagerService.DefaultDisplay.GetMetrics(displayMetrics);
			int height = displayMetrics.HeightPixels;
			int width = displayMetrics.WidthPixels;

			// A null crop rectangle uses the whole bitmap, true allows backup, and the Lock flag
			// applies it only to the lock screen.
			wallpaperManager.SetBitmap(bmp, null, true, WallpaperManagerFlags.Lock);
			wallpaperManager.SuggestDesiredDimensions(width, height);
		}

		/// <summary>
		/// Refreshes the banner on the UI thread when ads are enabled; it pauses the banner, loads
		/// a new request and resumes it, and ignores any exception so a failed refresh does not
		/// crash the app.
		/// </summary>
		private static void LoadNewSimpleAd()
		{
			Activity.RunOnUiThread(() =>
			{

				if (Globals.ShowAds)
				{
					try
					{
						Globals.BannerAd.Pause();

						Android.Gms.Ads.AdRequest adRequest = new Android.Gms.Ads.AdRequest.Builder().Build();
						Globals.BannerAd.LoadAd(adRequest);

						Globals.BannerAd.Resume();
					}
					catch { }
				}
			});
		}
		#endregion
	}
}
