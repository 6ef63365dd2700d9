/*
 * Builds the app's one colour resource, NavigationPrimary, and shows ItemsPage as the root of a
 * navigation stack.
 */
using Deadpool.Views;
using Xamarin.Forms;

namespace Deadpool
{
    public class App : Application
    {
        public App()
        {
            Resources = new ResourceDictionary
            {
                { "NavigationPrimary", Color.FromHex("#B71C1C") }
            };

            MainPage = new NavigationPage(new ItemsPage());
        }
    }
}
