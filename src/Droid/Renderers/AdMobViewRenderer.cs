/*
 * Gives an AdMobView an Android smart-banner AdView, requests an ad for the element's AdUnitId and
 * publishes the native view in Globals.BannerAd.
 */
using Android.Content;
using Android.Gms.Ads;
using Deadpool.Droid.Renderers;
using Deadpool.Models;
using Deadpool.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdMobView), typeof(AdMobViewRenderer))]
namespace Deadpool.Droid.Renderers
{
    public class AdMobViewRenderer : ViewRenderer<AdMobView, AdView>
    {
        public AdMobViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdMobView> e)
        {
            base.OnElementChanged(e);

            // The ad view is built only while no native control exists yet, so a later element
            // change keeps the first AdView and its unit id; a null NewElement, on detach, skips
            // it.
            if (e.NewElement != null && Control == null)
            {
                var adView = new AdView(Context)
                {
                    AdSize = AdSize.SmartBanner,
                    AdUnitId = Element.AdUnitId
                };
                adView.LoadAd(new AdRequest.Builder().Build());

                SetNativeControl(adView);
                Globals.BannerAd = adView;
            }
        }
    }
}
