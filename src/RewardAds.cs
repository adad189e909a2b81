using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Keeps the Unity Ads rewarded video alive across scenes, the source Common.CallRewardVid uses on an even
/// count; results are passed to Common.RewardSuccess or Common.RewardFail.
/// </summary>
public class RewardAds : MonoBehaviour
{
    public static RewardAds instance;

    // unity ads game id
    private string gameId = "0000000";
    private bool testMode = false;

    // reward placement id
    private string rewardedPlacementId = "rewardedVideo";


    /// <summary>
    /// Singleton guard: the first instance survives scene loads, and any later copy destroys itself.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        Advertisement.Initialize(gameId, testMode);
    }

    /// <summary>
    /// Nothing happens if the placement is not ready yet, so a tap can pass without any reward.
    /// </summary>
    public void CallRewarded()
    {
        if (Advertisement.IsReady(rewardedPlacementId))
        {
            ShowOptions options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(rewardedPlacementId, options);
        }
    }

    // only a video watched to the end gives the reward
    private void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            Common.RewardSuccess();
        }
        else
        {
            Common.RewardFail();
        }
    }
}
