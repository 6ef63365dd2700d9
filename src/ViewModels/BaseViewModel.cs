/*
 * Base for view models: it exposes Globals strings and the banner ad id, read anew on each get,
 * plus OnPropertyChanged for subclasses; Title and IsBusy are plain properties that raise nothing
 * themselves.
 */
using System.ComponentModel;
using System.Windows.Input;
using Deadpool.Models;
using Deadpool.Services;
using Xamarin.Forms;

namespace Deadpool.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public IDataStore<Item> DataStore { get; } = new ItemsDataStore();

        public string Title { get; set; }
        public bool IsBusy { get; set; }

        public string RateAppText => Globals.RateApp;
        public string MoreAppsText => Globals.MoreApp;
        public string SetWallpaperText => Globals.SetWallpaperText;
        public string ShareText => Globals.ShareText;
        public string AdUnitId => Globals.BannerID;

        /// <summary>
        /// The command parameter must be the tapped ToolbarItem: anything else fails the cast, and
        /// a null parameter throws on Text.
        /// </summary>
        public ICommand ToolbarItemCommand { get; } = new Command(item => ContextMenuService.ToolbarItemClicked(((ToolbarItem)item).Text));

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
