/*
 * Shows an item's detail page bound to the given view model and keeps one ad view across visits.
 * On appearing it restores the ad view it saved into StackAdmob, or saves the one already there,
 * and shares it through Globals. It then places the wallpaper and share buttons above the menu
 * button and asks the view model for the image. On disappearing it requests a new interstitial ad
 * and empties the ad container.
 */
using Deadpool.Models;
using Deadpool.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ComponentModel = System.ComponentModel;

namespace Deadpool.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        ItemDetailViewModel viewModel;
        /// <summary>
        /// Holds the ad view between appearances, because OnDisappearing clears StackAdmob.
        /// </summary>
        private object admob;

        #region CONSTRUCTORS

        public ItemDetailPage(ItemDetailViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;

            //Save this view for administrate the Adview and the InterstitialAdview lifecycle
            Globals.CurrentPage = this; 
        }

        #endregion

        #region COMMANDS/EVENTS METHODS

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            viewModel.ToolbarItemCommand.Execute(sender as ToolbarItem);
        }
        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Services.ContextMenuService.Activity.RunOnUiThread(async () =>
            {
                //We check if in the Artwork view the AdmodView is reaching the container
                //if it does, it saves ir for future returns to the ItemDetailPage context.

                if (StackAdmob.Children.Count == 0)
                {            
                   // Puts back the view saved on an earlier appearance.
                   StackAdmob.Children.Add(admob as View);
                }
                else
                {
                    admob = StackAdmob.Children[0];
                }
                
                //Shares the content container with the rest of the pages
                Globals.AdMobView = StackAdmob.Children[0];

                await Task.Delay(100);
                ConfigureButtons();

                // Places the buttons again whenever MenuButton.Y changes after this point.
                MenuButton.PropertyChanged += MenuButton_PropertyChanged;
                viewModel.GetImageAsync();
            });
        }

        private void MenuButton_PropertyChanged(object sender, ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MenuButton.Y))
            {
                ConfigureButtons();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Services.ContextMenuService.LoadNewInterstitialAd();
            // Empties the container; the admob field keeps the reference so the view can be
            // re-added next time.
            StackAdmob.Children.Clear();
        }

        private void ConfigureButtons()
        {
            // For example, with MenuButton.Y at 500, wallpaper sits at 415 and share at 355; X of
            // 1 with XProportional aligns them to the right edge, and -1 sizes them automatically.
            var wallpaperY = MenuButton.Y - 85;
            var shareY = wallpaperY - 60;

            AbsoluteLayout.SetLayoutBounds(StackWallpaper, new Rectangle(1, wallpaperY, -1, -1));
            AbsoluteLayout.SetLayoutFlags(StackWallpaper, AbsoluteLayoutFlags.XProportional);

            AbsoluteLayout.SetLayoutBounds(StackShare, new Rectangle(1, shareY, -1, -1));
            AbsoluteLayout.SetLayoutFlags(StackShare, AbsoluteLayoutFlags.XProportional);
        }

    }
}
