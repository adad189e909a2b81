/*
 * End-of-level panel: it sets the title, level and bonus texts, shows or hides its buttons on
 * request, and each frame turns a tap into an action chosen by the name of the collider hit,
 * sending rewards through Common and navigation to GameScene.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class GameEnd : MonoBehaviour
{
    public GameObject txtProTitle;
    public GameObject txtProLevel;
    public GameObject txtProSecBonus;
    public GameObject videoSpr;
    public GameObject homeSpr;
    public GameObject rateSpr;

    public GameObject nextSpr;
    public GameObject retrySpr;



    void Start()
    {
        // The object needs a SpriteRenderer; the texts get an order one above it or the panel
        // would cover them.
        int sortingOrder = gameObject.GetComponent<SpriteRenderer>().sortingOrder;
        SetZOrder(txtProTitle, sortingOrder + 1);
        SetZOrder(txtProLevel, sortingOrder + 1);
        SetZOrder(txtProSecBonus, sortingOrder + 1);


        // A loop count of -1 repeats forever and Yoyo swings back and forth: rate to -25 degrees
        // in 0.30 s, video to 20 degrees in 0.25 s.
        rateSpr.transform.DORotate(new Vector3(0, 0, -25), 0.30f).SetLoops(-1, LoopType.Yoyo);
        videoSpr.transform.DORotate(new Vector3(0, 0, 20), 0.25f).SetLoops(-1, LoopType.Yoyo);
    }


    public void TxtSecBonusToggle(bool b)
    {
        txtProSecBonus.SetActive(b);
    }

    void SetZOrder(GameObject _txtPro, int zOrder)
    {
        _txtPro.GetComponentInChildren<TextMeshPro>().sortingOrder = zOrder;
    }

    public void RetrySprToggle(bool b)
    {
        retrySpr.SetActive(b);
    }

    public void NextSprToggle(bool b)
    {
        nextSpr.SetActive(b);
    }

    public void VideoSprToggle(bool b)
    {
        videoSpr.SetActive(b);
    }

    public void RateSprToggle(bool b)
    {
        rateSpr.SetActive(b);
    }

    public void SetLevel(string levelStr)
    {
        txtProLevel.GetComponentInChildren<TextMeshPro>().text = levelStr;
    }

    public void SetTitle(string titleStr)
    {
        txtProTitle.GetComponentInChildren<TextMeshPro>().text = titleStr;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A zero-length ray from the tap's world point hits only a 2D collider lying under
            // that point; a tap on empty space does nothing.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if (hit)
            {
                // Object names must match these strings exactly; a renamed button is silently
                // ignored.
                if (hit.transform.name == "video")
                {
                    Common.ClickSound();

                    // 1 in 2 use admob
                    Common.CallRewardVid();

                }
                else if (hit.transform.name == "home")
                {
                    Common.ClickSound();

                    // back to the max reach level list
                    Common.SetInt(Common.KEY_CURR_LEVEL, Common.GetInt(Common.KEY_MAX_REACH_LEVEL));
                    GameScene.Inst.BackHome();
                }
                else if (hit.transform.name == "next")
                {
                    Common.ClickSound();
                    // Next and retry both open the level list; neither starts a level directly.
                    GameScene.Inst.ShowAllLevels();
                }
                else if (hit.transform.name == "rate")
                {
                    Common.ClickSound();
                    Common.Rate();
                }
                else if (hit.transform.name == "retry")
                {
                    Common.ClickSound();
                    GameScene.Inst.ShowAllLevels();
                }
            }
        }
    }
}
