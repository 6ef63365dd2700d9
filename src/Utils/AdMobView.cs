/*
 * Declares a Xamarin.Forms view whose AdUnitId is a bindable string property, empty by default, so
 * XAML can bind it.
 */
using Xamarin.Forms;

namespace Deadpool.Utils
{
    public class AdMobView : View
    {
        public static readonly BindableProperty AdUnitIdProperty =
            BindableProperty.Create("AdUnitId", typeof(string), typeof(AdMobView), string.Empty);

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }
    }
}
