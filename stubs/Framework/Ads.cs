// Stand-in for Google Mobile Ads (Android.Gms.Ads): no network; a load marks the ad loaded and is counted,
// and an interstitial shows on the phone once per load.
using Android.Content;
using Android.Runtime;

namespace Android.Gms.Ads
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdView
    {
        public AdView(Context context) { }
        public string AdUnitId { get; set; }
        public AdSize AdSize { get; set; }
        public int Loads { get; private set; }
        public void LoadAd(AdRequest request) => Loads++;
        public void Pause() { }
        public void Resume() { }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public bool IsLoaded { get; private set; }
        public void LoadAd(AdRequest request) => IsLoaded = true;

        public void Show()
        {
            IsLoaded = false;
            Host.Print("interstitial: " + AdUnitId);
        }
    }
}
