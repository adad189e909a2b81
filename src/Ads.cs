using UnityEngine;
using GoogleMobileAds.Api; // admob

/// <summary>
/// Holds the banner and one interstitial for the whole app, reached through Ads.Inst.
/// </summary>
public class Ads : MonoBehaviour
{
    private bool testMode = false;

    // ios or android admob game id
    private string gameId;

    // ios or android admob ads id
    private string admobAdsId0, admobAdsId1;

    private InterstitialAd interstitial0, interstitial1;

    // ios or android admob banner id
    private string admobBannerAdsId;

    private BannerView bannerView;

    public static Ads Inst; // make static to use in all script


    // insert your ios or android admob ids here

    // android admob ads id
    private string androidAdmobId0 = "ca-app-pub-0000000000000000/0000000000"; // inter
    // [Admob only] Ad Unit ID for iOS.
    private string iosAdmobId = string.Empty;

    // android admob banner id
    private string androidBannerAds = "ca-app-pub-0000000000000000/0000000000";
    private string iosBannerAds = string.Empty;

    // same object must be called
    private void Awake()
    {
        // Same singleton guard as the other persistent managers: the first instance survives scene
        // loads and later copies destroy themselves.
        if (Inst == null)
        {
            Inst = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Inst != this)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        admobAdsId0 = androidAdmobId0;
        admobBannerAdsId = androidBannerAds;
        // The banner is created at the bottom and hidden at once, so bannerView exists before
        // ShowBanner or HideBanner can be called.
        RequestBanner(false);
        HideBanner();
    }


    /****************** Admob Banner **************/
    private void RequestBanner(bool isTop)
    {
        if (isTop)
        {
            // Each call builds a new BannerView and replaces the reference held in bannerView.
            bannerView = new BannerView(admobBannerAdsId, AdSize.SmartBanner, AdPosition.Top);
        }
        else
        {
            bannerView = new BannerView(admobBannerAdsId, AdSize.SmartBanner, AdPosition.Bottom);
        }

        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
    }

    public void HideBanner()
    {
        this.bannerView.Hide();
    }

    public void ShowBanner()
    {
        this.bannerView.Show();
    }

    /****************** Admob Inter 0 **************/
    public void RequestInter0()
    {
        // A new InterstitialAd is created per request, since one is shown only once.
        interstitial0 = new InterstitialAd(admobAdsId0);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial0.LoadAd(request);
    }

    /// <summary>
    /// Shows nothing when RequestInter0 was never called or the ad has not loaded.
    /// </summary>
    public void ShowInter0()
    {
        if (IsInterAds0_Available())
        {
            interstitial0.Show();
        }
    }

    /// <summary>
    /// A null check comes first so callers can ask before any request was made.
    /// </summary>
    public bool IsInterAds0_Available()
    {
        if (interstitial0 == null)
        {
            return false;
        }
        return interstitial0.IsLoaded();
    }
}
