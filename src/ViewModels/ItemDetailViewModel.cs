/*
 * Backs the detail page for one wallpaper. The constructor stores the image URL and wires four
 * commands: two show or close the sub-menu, and two hand off to ContextMenuService. GetImageAsync
 * must be called to fill ImageSource. GetImage prefers the full-size copy that ItemsPage saves in
 * external storage, in a folder named after the package, and falls back to the remote URL.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using Deadpool.CustomControls;

using Deadpool.Models;
using Deadpool.Views;

using Deadpool.Services;



using System.IO;

namespace Deadpool.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public ICommand MenuCommand { get; set; }
        public ICommand CloseButtonsCommand { get; set; }
        public ICommand ShareImageCommand { get; set; }
        public ICommand SetWallpaperCommand { get; set; }

        public string Path { get; set; }


        /// <summary>
        /// The sub-menu starts hidden, and ImageSource stays null until GetImageAsync runs.
        /// </summary>
        public ItemDetailViewModel(string path)
        {
            Title = Deadpool.Models.Globals.HeaderTitle;

            this.Path = path;

            SubMenuButtonsVisible = false;

            MenuCommand = new Command(() => ExecuteMenuCommand());
            CloseButtonsCommand = new Command(() => ExecuteCloseButtonsCommand());
            ShareImageCommand = new Command(() => ExecuteShareImageCommand());
            SetWallpaperCommand = new Command(() => ExecuteSetWallpaperCommand());

        }

        public ImageSource ImageSource { get; set; }

        public bool SubMenuButtonsVisible { get; set; }

        void ExecuteMenuCommand()
        {
            SubMenuButtonsVisible = !SubMenuButtonsVisible;
            // The auto-property raises no change event itself, so without this call the bound
            // buttons would not show or hide.
            OnPropertyChanged("SubMenuButtonsVisible");
        }

        void ExecuteCloseButtonsCommand()
        {
            // Acts only while the sub-menu is open, delegating to the TransitionCommand of the
            // control named MenuButton on Globals.CurrentPage.
            if (SubMenuButtonsVisible)
            {
                var menuButton = Globals.CurrentPage.FindByName<Deadpool.CustomControls.ImageButton>("MenuButton");
                menuButton.TransitionCommand.Execute(null);
            }

        }

        void ExecuteShareImageCommand()
        {
            ContextMenuService.ShareImage();
        }

        void ExecuteSetWallpaperCommand()
        {
            ContextMenuService.SetWallpaper();
        }



        public async void GetImageAsync()
        {

            DialogService.ShowProgressDialog();
            await Task.Delay(50);
            await this.GetImage(Path);
            // GetImage set ImageSource on a worker thread without notifying, so the binding is
            // refreshed here after the await.
            OnPropertyChanged("ImageSource");
            await Task.Delay(200);
            DialogService.CloseProgressDialog();
        }

        //---------------------------------------------------------------------
        // Obtains the image from local storage if it has been downloaded,
        // or from the web server otherwise.
        //---------------------------------------------------------------------
        private async Task GetImage(string path)
        {
            await Task.Run(() =>
            {
                String directory = Android.OS.Environment.ExternalStorageDirectory + "/" + Deadpool.Services.ContextMenuService.Activity.PackageName + "/";

                // Keeps the last segment after '/'. For example, a path ending in
                // /Deadpool/a_b.jpg yields a_b.jpg, which is looked up as
                // <storage>/<package>/a_b.jpg.
                string[] subitem = path.Split('/');
                string fileName = subitem[subitem.Length - 1];

                String newPath = directory + fileName;

                Java.IO.File file = new Java.IO.File(newPath);

                ImageSource fotoSource = null;

                if (file.Exists())
                {
                    fotoSource = Xamarin.Forms.ImageSource.FromFile(newPath);
                }
                else
                {
                    fotoSource = Xamarin.Forms.ImageSource.FromUri(new Uri(path));
                }

                ImageSource = fotoSource;

                var image = new Image() { Source = fotoSource };

                Deadpool.Models.Globals.SelectedImage = image;

            });
        }

    }
}
