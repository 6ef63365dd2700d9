/*
 * Android launcher activity that initializes Forms and then leaves startup to
 * ContextMenuService.CheckPermissions, running it again each time a permission request is
 * answered; StartApp loads a new App when called, and nothing in this class calls it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Deadpool.Services;
using Xamarin.Forms;

namespace Deadpool.Droid
{
    [Activity(Label = "Deadpool Wallpapers", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            // The app starts once every permission is granted
            ContextMenuService.CheckPermissions();
        }

        public void StartApp()
        {
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            ContextMenuService.CheckPermissions();
        }
    }
}
