using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Keeps one rewarded-video loader alive across scenes; results are passed to Common.RewardSuccess
/// or Common.RewardFail.
/// </summary>
public class AdmobRewardedAds : MonoBehaviour
{
    private RewardBasedVideoAd rewardBasedVideo;
    public static AdmobRewardedAds Inst;

    // android app id in admob
    private string androidAppId = "ca-app-pub-0000000000000000~0000000000";

    // reward ads id
    private string androidAdmobRewardId = "ca-app-pub-0000000000000000/0000000000"; // reward


    /// <summary>
    /// Singleton guard: the first instance survives scene loads, and any later copy, for example
    /// from reloading a scene that contains it, destroys itself.
    /// </summary>
    private void Awake()
    {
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
        // The SDK is initialised before the rewarded instance is fetched and the first request is
        // made.
        MobileAds.Initialize(androidAppId);

        // RewardBasedVideoAd.Instance is shared, so handlers are attached only once, in this
        // single surviving object.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        this.rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        this.rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        this.rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        this.rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        this.rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        this.RequestRewardBasedVideo();
    }


    private void RequestRewardBasedVideo()
    {
        // Request Reward Based video
        AdRequest request = new AdRequest.Builder().Build();
        this.rewardBasedVideo.LoadAd(request, androidAdmobRewardId);
    }

    /// <summary>
    /// Nothing happens if no video is loaded yet, so a tap can pass without any reward; a new
    /// video is requested then, so a load that failed is tried again.
    /// </summary>
    public void CallAdmobReward()
    {
        if (this.rewardBasedVideo.IsLoaded())
        {
            this.rewardBasedVideo.Show();
        }
        else
        {
            this.RequestRewardBasedVideo();
        }
    }


    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
           + args.Message);

        // A failed load is reported to Common. No new request is made here, so a lost network
        // does not make requests loop; CallAdmobReward asks again when the next video is wanted.
        Common.RewardFail();
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
    }

    /// <summary>
    /// Each shown video is used up, so closing it triggers the next request.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");

        // reload another reward video
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// Amount and type are only logged; the game's reward is decided by GameScene.RewardSuccess.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);

        Common.RewardSuccess();

    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }
}
