/*
 * Holds the observable item list for the grid page and reloads it from DataStore through
 * LoadItemsCommand.
 */
using Deadpool.Models;
using Deadpool.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace Deadpool.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<Item> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ItemsViewModel()
        {
            Title = Deadpool.Models.Globals.HeaderTitle;
            Items = new ObservableCollection<Item>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            

        }



        async Task ExecuteLoadItemsCommand()
        {
            // IsBusy guards against overlapping loads, so a second execution while one is running
            // returns at once without touching Items.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Clearing first means a failed fetch leaves the list empty. The exception is only
                // written to debug output, and IsBusy is reset in finally.
                Items.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
