/*
 * Screen overlay for the level: it sets the timer, level and count texts, opens the guide that
 * pauses GameScene, and builds the level list, unlocking and wiring entries up to the furthest
 * level reached and scrolling near it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class GameFace : MonoBehaviour
{
    public GameObject canvasGuide;
    public Text txtTimer;
    public Text txtLevel;
    public Text txtCount;

    public GameObject canvasLevel;

    public GameObject levelContent;
    public GameObject scrollView;


    public static GameFace Inst;


    // same object must be called
    void Awake()
    {
        // Not kept across scene loads; a destroyed earlier instance compares equal to null in
        // Unity, so the new scene's copy takes over Inst.
        if (Inst == null)
        {
            Inst = this;
        }
        else if (Inst != this)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowGuide()
    {
        canvasGuide.SetActive(true);
    }



    public void BtnClose()
    {
        Common.ClickSound();
        canvasGuide.SetActive(false);
        GameScene.Inst.GuideExit();
    }

    // during help page is opened, stop for a while the game
    public void BtnHelp()
    {
        Common.ClickSound();
        canvasGuide.SetActive(true);
        GameScene.Inst.StopTimer();
        GameScene.Inst.TouchToggle(false);
        Common.HideBanner();
    }

    public void SetLevel(string txt)
    {
        txtLevel.text = txt;
    }

    public void SetTimer(string txt)
    {
        txtTimer.text = txt;
    }

    public void SetTxtCount(string txt)
    {
        txtCount.text = txt;

    }

    // called when level-up is success
    public void ShowCanvasLevel()
    {
        this.canvasLevel.SetActive(true);
        int maxReachLevel = Common.GetInt(Common.KEY_MAX_REACH_LEVEL);
        for (int i = 0; i < levelContent.transform.childCount; i++)
        {
            // Entries past maxReachLevel keep their lock child and current label; for example
            // maxReachLevel 2 unlocks the first three, labelled 1 to 3.
            if (i <= maxReachLevel)
            {
                Transform child = levelContent.transform.GetChild(i);
                child.transform.GetChild(0).GetComponent<Text>().text = (i + 1).ToString();
                child.transform.GetChild(1).gameObject.SetActive(false); // unlock locked
            }
        }

        // Earlier listeners are removed first, so opening the list again adds no duplicate handlers.
        for (int i = 0; i < levelContent.transform.childCount; i++)
        {
            // A C# for-loop shares one loop variable, so each handler needs its own copy to
            // remember which entry it belongs to.
            int newI = i;
            Button btn = levelContent.transform.GetChild(i).GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                // maxReachLevel is fixed when the list opens; taps on locked entries are ignored
                // without a sound.
                if (newI <= maxReachLevel)
                {
                    Common.ClickSound();
                    Common.SetInt(Common.KEY_CURR_LEVEL, newI);
                    GameScene.Inst.NewGame();
                }

            });

        }

        // scroll
        int row = maxReachLevel - (maxReachLevel % 4); // 0,4,8,12,...
        // A verticalNormalizedPosition of 1 is the top; for example maxReachLevel 10 gives row 8
        // and 1 - 8/205 ≈ 0.961.
        scrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f - ((float)row / Common.MAX_LEVEL);


    }
}
/// <summary>
/// Plain pair of integers set together by the constructor.
/// </summary>
class INDEX
{
    public int i;
    public int j;

    public INDEX(int _i, int _j)
    {
        i = _i;
        j = _j;
    }
}
