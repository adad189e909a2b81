/*
 * Static hub for the game: level and reward keys stored through PlayerPrefs, and thin wrappers
 * that route sound, rating and ad calls to the singleton instances of AudioPlay, the two ad
 * classes and GameScene, which must already exist when these are called.
 */
using UnityEngine;


public class Common : MonoBehaviour
{
    public static int L_ORDER = 10;
    public static int A_ORDER = 70;

    // maximum level
    public static int MAX_LEVEL = 205;

    public static string KEY_CURR_LEVEL = "CURR_LEVEL";
    public static string KEY_FIRST_PLAY = "FIRST_PLAY";
    public static string KEY_MAX_REACH_LEVEL = "MAX_REACH_LEVEL";
    public static string KEY_ADS_SHOW_COUNT = "ADS_SHOW_COUNT";
    public static string KEY_REWARD_COUNT = "REWARD_COUNT";// how many times show rewarded ads

    public static string androidUrl = "https://play.google.com/store/apps/details?id=com.elberio.wvsw";


    public static void SetInt(string keyStr, int val)
    {
        PlayerPrefs.SetInt(keyStr, val);
        // Saving at once keeps the value even if the app is closed right after.
        PlayerPrefs.Save();
    }

    public static int GetInt(string keyStr)
    {
        // Keys never written read as 0, so a first run starts at level 0 with no rewards counted.
        int val = 0;
        if (PlayerPrefs.HasKey(keyStr))
        {
            val = PlayerPrefs.GetInt(keyStr);
        }
        return val;
    }


    // sound
    public static void AppearSound()
    {
        AudioPlay.Inst.PlayAlert();
    }

    public static void DisappearSound()
    {
        AudioPlay.Inst.PlayDisappear();

    }

    public static void ClickSound()
    {
        AudioPlay.Inst.PlayClick();
    }



    public static void Rate()
    {
        // call rate app
        Application.OpenURL(androidUrl);
    }

    public static void CallRewardVid()
    {
        // The stored count picks the source by parity: 0 uses RewardAds and 1 uses
        // AdmobRewardedAds; the count is then written as 1, 2 and so on, whether or not a video
        // actually shows.
        int iCnt = Common.GetInt(KEY_REWARD_COUNT);
        if (iCnt % 2 == 0) // interleaving media source
        {
            RewardAds.instance.CallRewarded();
        }
        else
        {
            AdmobRewardedAds.Inst.CallAdmobReward();
        }
        Common.SetInt(KEY_REWARD_COUNT, iCnt+1);
    }

    

    public static void RewardSuccess()
    {
        // Adds one more to the same counter before letting GameScene grant the reward.
        int iCnt = Common.GetInt(KEY_REWARD_COUNT);
        Common.SetInt(KEY_REWARD_COUNT, iCnt + 1);
        GameScene.Inst.RewardSuccess();
    }

    // when user did not watch a reward video, do not call linked method
    public static void RewardFail()
    {
    }
    public static void ShowAds()
    {
        Ads.Inst.ShowInter0();
    }

    public static void HideBanner()
    {
        Ads.Inst.HideBanner();
    }

    public static void ShowBanner()
    {
        Ads.Inst.ShowBanner();
    }

    public static void CreateAds()
    {
        Ads.Inst.RequestInter0();
    }
}
