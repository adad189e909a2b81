/*
 * Runs one timed round of a word-pairing game. Start loads a level's word pairs from Resources,
 * shuffles the words onto twelve draggable tiles and lays them out around two target slots in the
 * middle row. Update drags a tile until it comes close enough to a free slot. Once both slots are
 * filled, AfterReach checks the pair in either order against the level's right pairs and plays an
 * alert. Valid or NotValid then hides the tiles or sends them back, and NextTask re-enables touch.
 * A coroutine counts down the seconds, and the round ends either when every right pair is found or
 * when time runs out, after which the end alert, level unlock and ad counter are handled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using DG.Tweening;

using System.IO;
using System;
using TMPro;

/// <summary>
/// Input is gated by touchAllowed, which is cleared whenever a tween or alert runs. It is set again
/// only by a MoveBack completion, NextTask, RewardSuccess or TouchToggle(true).
/// </summary>
public class GameScene : MonoBehaviour {
    public GameObject frameEmptyPrefab;         // Top
    public GameObject frameHiddenPrefab;
    public GameObject frameMovableFrefab;       // Bottom
    public GameObject frameFocusPrefab;
    public GameObject frameAlertFrefab;
    public GameObject frameBgBlurPrefab;
    public GameObject frameGEFrefab;
    public TextAsset textAsset;
    public TextAsset textAssetFull;

    /// <summary>
    /// Uniform scale for every tile and slot, written by GetPos through its out parameter.
    /// </summary>
    float gSC = 1f;
    bool touchAllowed = true;
    /// <summary>
    /// Grid indices of the tile being dragged or tapped, parsed from its object name; -1 when no
    /// tile is tracked.
    /// </summary>
    int moving_i = -1;
    int moving_j = -1;
    INDEX emptyIndex = new INDEX(-1, -1);
    Vector2 centerPos;

    public static GameScene Inst;// Singleton instance of class GameScene
    /// <summary>
    /// World positions of the two target slots and of the twelve tile homes; MoveBack always tweens
    /// a tile back to its botPosArr entry.
    /// </summary>
    Vector2[,] topPosArr;
    Vector2[,] botPosArr;
    /// <summary>
    /// Grid sizes 1x2 for slots and 6x2 for tiles; Start maps them onto a seven-row layout, so all
    /// four values must stay consistent with that mapping.
    /// </summary>
    int TOP_ROW = 1;
    int TOP_COL = 2;
    int BOT_ROW = 6;
    int BOT_COL = 2;
    GameObject[,] moveableInstArr;
    GameObject[,] topInstArr; // Top row
    /// <summary>
    /// rightLst holds the accepted pairs as "word-word"; strLst holds every level word shuffled,
    /// one per tile in row-major order.
    /// </summary>
    List<string> rightLst = new List<string>();
    List<string> strLst = new List<string>();
    bool gameEnded = false;
    bool isMoving;
    bool targetReached;
    Vector2 lastMousePos;
    /// <summary>
    /// Tile and slot indices of the first (0) and second (1) tile placed for the current pair; all
    /// are reset to -1 after each pair is judged.
    /// </summary>
    INDEX botIndex0 = new INDEX(-1, -1);
    INDEX botIndex1 = new INDEX(-1, -1);
    INDEX topIndex0 = new INDEX(-1, -1);
    INDEX topIndex1 = new INDEX(-1, -1);
    /// <summary>
    /// bTopArr is true while a slot holds a tile. bBotArr is true once a tile has left home, and it
    /// stays true for matched tiles.
    /// </summary>
    bool[,] bTopArr;
    bool[,] bBotArr;
    /// <summary>
    /// Number of tiles sitting in slots for the current pair, 0 to 2.
    /// </summary>
    int count = 0;
    GameObject alertInst;
    GameObject bgBlurInst;
    GameObject bgBlurGEInst;
    GameObject alertGEInst;
    Coroutine myCorTimer;
    int timeCount = 0;
    int rightCount = 0;
    List<string> fullLst = new List<string>();
    int MAX_TIME = 60;
    
    /// <summary>
    /// The orthographic size is half the screen height at 100 pixels per world unit; for example,
    /// 1920 px gives size 9.6.
    /// </summary>
    private void Awake() {
        Application.targetFrameRate = 60;
        Camera.main.orthographicSize = Screen.height / 100f / 2f;
        // Keeps a single instance in Inst and destroys any later duplicate.
        if (Inst == null) {
            Inst = this;
        }
        else if (Inst != this) {
            Destroy(gameObject);
        }
    }

    void Start() {
        fullLst = ReadAllLines(this.textAssetFull);

        timeCount = MAX_TIME;
        // LevelInfo has to run before the tile loop below, because that loop reads strLst.
        LevelInfo();
        // GetPos builds seven rows by two columns and sets gSC; MakeAShift then spreads rows 1, 2,
        // 4 and 5 away from the middle row.
        Vector2[,] posArr = GetPos(7, 2, out gSC);
        MakeAShift(posArr, 7, 2);
        // Screen centre in world space, used as the spawn point for alerts and the blurred
        // background.
        centerPos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width / 2f, Screen.height / 2f));
        
        // init Vector2[,] topPosArr
        this.topPosArr = new Vector2[TOP_ROW, TOP_COL];
        for (int i = 0; i < TOP_ROW; i++) {
            for (int j = 0; j < TOP_COL; j++) {
                // Both slots sit in layout row index 3, the middle of the seven rows.
                this.topPosArr[i, j] = posArr[3, j]; // 3rd row
            }
        } // end for 
        this.botPosArr = new Vector2[BOT_ROW, BOT_COL];
        int[] tmpArr = new int[BOT_ROW];
        // Tile rows use layout rows 0, 1, 2, 4, 5 and 6, which skips row 3 where the slots are.
        tmpArr[0] = 0; tmpArr[1] = 1; tmpArr[2] = 2; tmpArr[3] = 4; tmpArr[4] = 5; tmpArr[5] = 6;
        for (int i = 0; i < BOT_ROW; i++) {
            for (int j = 0; j < BOT_COL; j++) {
                this.botPosArr[i, j] = posArr[tmpArr[i], j];
            }
        }
        // end for
        this.topInstArr = new GameObject[TOP_ROW, TOP_COL];
        this.bTopArr = new bool[TOP_ROW, TOP_COL];
        for (int i = 0; i < TOP_ROW; i++) {
            for (int j = 0; j < TOP_COL; j++) {
                // Slot frames are drawn one sorting order below the tiles, so a snapped tile shows
                // on top.
                this.topInstArr[i, j] = InstGO(frameEmptyPrefab, this.topPosArr[i, j], this.gSC, Common.L_ORDER - 1);
                this.bTopArr[i, j] = false;
            }
        } // end for
        this.moveableInstArr = new GameObject[BOT_ROW, BOT_COL];
        this.bBotArr = new bool[BOT_ROW, BOT_COL];
        int cnt_ = 0;
        for (int i = 0; i < BOT_ROW; i++) {
            for (int j = 0; j < BOT_COL; j++) {
                // This needs at least twelve words in strLst. The name "moving_i_j" is what Update
                // splits to recover the grid indices from a raycast hit.
                this.moveableInstArr[i, j] = InstGO(frameMovableFrefab, this.botPosArr[i, j], this.gSC, strLst[cnt_], Common.L_ORDER);
                this.moveableInstArr[i, j].name = "moving_" + i + "_" + j;
                this.bBotArr[i, j] = false;
                cnt_++;
            }
        } // end for 

        // On the first play the guide is shown with touch disabled and no timer running; GuideExit
        // later starts the timer and enables touch.
        if (Common.GetInt(Common.KEY_FIRST_PLAY) == 0) {
            Common.SetInt(Common.KEY_FIRST_PLAY, 1);
            GameFace.Inst.ShowGuide();
            touchAllowed = false;
        } else {
            StartTimer();
            Common.ShowBanner();
        }
        GameFace.Inst.SetTxtCount("0/" + rightLst.Count.ToString());

        // Ads are prepared only while the stored show counter is 0 (see ShowAds).
        AdsPrepare();
    }

    /// <summary>
    /// Shifts rows in screen space by multiples of 8% of the pixel distance between rows 0 and 1.
    /// With rows 100 px apart, the step is 8 px: row 1 moves up 8 and row 2 up 16, while row 4
    /// moves down 16 and row 5 down 8. Rows 0, 3 and 6 stay where they are.
    /// </summary>
    private void MakeAShift(Vector2[,]_arr, int _row, int _col) {
        float y0 = Camera.main.WorldToScreenPoint(_arr[0, 0]).y;
        float y1 = Camera.main.WorldToScreenPoint(_arr[1, 0]).y;
        float shiftStep = 0.08f * Mathf.Abs(y1 - y0);
        // With seven rows, _row / 2 is 3, so this loop touches only rows 1 and 2, each moved up by
        // its index times the step.
        for (int i = 1; i < _row / 2; i++) {
            for (int j = 0; j < _col; j++) {
                Vector2 screenPos = Camera.main.WorldToScreenPoint(_arr[i, j]);
                screenPos.y += i * shiftStep;
                _arr[i, j] = Camera.main.ScreenToWorldPoint(screenPos);
            }
        }
        float tmp = 2 * shiftStep;
        // This loop touches rows 4 and 5; tmp starts at two steps and drops by one step per row.
        for (int i = _row / 2 + 1; i < _row - 1; i++) { // _row / 2 + 1 == 4
            for (int j = 0; j < _col; j++) {
                Vector2 screenPos = Camera.main.WorldToScreenPoint(_arr[i, j]);
                screenPos.y -= tmp;
                _arr[i, j] = Camera.main.ScreenToWorldPoint(screenPos);
            }
            tmp -= shiftStep;
        }
    }

    private void AdsPrepare() {
        if (Common.GetInt(Common.KEY_ADS_SHOW_COUNT) == 0) {
            Common.CreateAds();
        }
    }

    /// <summary>
    /// The first decrement comes after two waits and each later one after one. A gameEnded set
    /// during a wait still lets that pending decrement run.
    /// </summary>
    IEnumerator TimeCountDown(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        while (!gameEnded) {
            yield return new WaitForSeconds(waitTime);
            timeCount -= 1;
            // At zero the loop stops and GameOver decides whether to show the out-of-time alert.
            if (timeCount <= 0) {
                gameEnded = true;
                GameFace.Inst.SetTimer("0");
                StartCoroutine(GameOver(0.25f));
            } else {
                GameFace.Inst.SetTimer(timeCount.ToString());
            }
        }
    }

    /// <summary>
    /// Only the latest coroutine handle is kept, and StopTimer stops that one.
    /// </summary>
    public void StartTimer() {
        myCorTimer = StartCoroutine(TimeCountDown(1f));
    }

    public void StopTimer() {
        StopCoroutine(myCorTimer);
    }

    /// <summary>
    /// Each level line is split on '-'; its first two fields become two tile words, so every line
    /// needs a '-'.
    /// </summary>
    private void LevelInfo() {
        int currLevel = Common.GetInt(Common.KEY_CURR_LEVEL);
        GameFace.Inst.SetLevel("LEVEL " + (currLevel + 1).ToString());

        List<string> lst = GetLevelInfo("Data/level_" + currLevel);
        for (int i = 0; i < lst.Count; i++) {
            string[] strArr = lst[i].Split('-');
            strLst.Add(strArr[0]);
            strLst.Add(strArr[1]);
            // The last line's words become tiles but are left out of rightLst, so that pair can
            // never be scored as right.
            if (i < lst.Count - 1) rightLst.Add(strArr[0] + "-" + strArr[1]);
        }
        // Shuffles the words so tile placement does not follow pair order.
        MessALst(strLst);

        for (int i = 0; i < rightLst.Count; i++) {
            Debug.Log(rightLst[i]);
        }
    }

    /// <summary>
    /// Loads a TextAsset from Resources and returns its lines with '\r' stripped.
    /// </summary>
    private List<string> GetLevelInfo(string fileName) {
        List<string> lines = new List<string>();
        var targetFile = Resources.Load(fileName) as TextAsset;
        string[] lineArray = targetFile.text.Split('\n');
        for (var i = 0; i < lineArray.Length; i++) {
            lineArray[i] = lineArray[i].Replace("\n", string.Empty).Replace("\r", string.Empty);
            lines.Add(lineArray[i]);
        }
        return lines;
    }

    /// <summary>
    /// Builds level files from the word pairs in textAsset. joinedLst holds every pair glued with
    /// no separator, so a word combination counts as "known" if its concatenation appears there.
    /// Each group takes five pairs whose words do not form a known pair with any word already in
    /// the group, in either order. It then adds one crossed pair made from two different entries,
    /// and files are written as level_0, level_1 and so on.
    /// </summary>
    private void SaveLevels() {
        List<string> joinedLst = new List<string>();
        List<string> inLst = ReadAllLines(this.textAsset);
        for (int i = 0; i < inLst.Count; i++) {
            string[] strArr = inLst[i].Split('-');
            joinedLst.Add(strArr[0] + strArr[1]);
        }
        // The shuffle runs after joinedLst is built, and joinedLst is only used for membership
        // checks, so its order does not matter.
        MessALst(inLst);

        bool bNext = true;
        int cnt = 0;
        int totalCnt = 0;
        while(bNext) {
            List<string> rndLst = new List<string>();
            int index = 0;
            int totalCnt2 = 0;
            bool groupDone = false;
            while (!groupDone) {
                // rndLst phải đủ 5 phần tử mới break
                if (rndLst.Count < 5) {
                    string[] strArr = inLst[index].Split('-');
                    bool bAdd = true;
                    // All eight orderings of this pair's words against each chosen pair's words
                    // are tested against joinedLst.
                    for (int j = 0; j < rndLst.Count; j++) {
                        string[] tmpArr = rndLst[j].Split('-');
                        string tmp1 = strArr[0] + tmpArr[0];
                        string tmp2 = strArr[0] + tmpArr[1];
                        string tmp3 = strArr[1] + tmpArr[0];
                        string tmp4 = strArr[1] + tmpArr[1];
                        string tmp5 = tmpArr[0] + strArr[0];
                        string tmp6 = tmpArr[0] + strArr[1];
                        string tmp7 = tmpArr[1] + strArr[0];
                        string tmp8 = tmpArr[1] + strArr[1];
                        if (IsInLst(tmp1, joinedLst) || IsInLst(tmp2, joinedLst) || IsInLst(tmp3, joinedLst) || IsInLst(tmp4, joinedLst) 
                            || IsInLst(tmp5, joinedLst) || IsInLst(tmp6, joinedLst) || IsInLst(tmp7, joinedLst) || IsInLst(tmp8, joinedLst)
                            ) {
                            bAdd = false;
                            break;
                        }
                    } // end for j
                    if (bAdd) {
                        // The "-t" suffix becomes a third field, so later splits still find the
                        // words at indices 0 and 1. RemoveAt shifts the next pair into the same
                        // index, which is why index does not advance here.
                        rndLst.Add(inLst[index] + "-t");
                        inLst.RemoveAt(index);
                    } else {
                        index++;
                    }
                } else {
                    totalCnt2++;
                    if (inLst.Count >= 2) {
                        MessALst(inLst);
                        // The two picks are independent and can be the same pair; in that case
                        // strArr1[0] + strArr2[1] is a real pair from joinedLst, and the next line
                        // rejects it.
                        string[] strArr1 = inLst[RndInt(0, inLst.Count)].Split('-');
                        string[] strArr2 = inLst[RndInt(0, inLst.Count)].Split('-');
                        // The crossed pair is accepted only if neither ordering is a known pair
                        // and neither word forms a known pair with any word already in the group.
                        // Its source pairs stay in inLst.
                        bool bAdd1 = !IsInLst(strArr1[0] + strArr2[1], joinedLst) && !IsInLst(strArr2[1] + strArr1[0], joinedLst);
                        for (int j = 0; j < rndLst.Count; j++) {
                            string[] tmpArr = rndLst[j].Split('-');
                            string tmp1 = strArr1[0] + tmpArr[0]; string tmp2 = strArr1[0] + tmpArr[1];
                            string tmp3 = tmpArr[0] + strArr1[0]; string tmp4 = tmpArr[1] + strArr1[0];
                            string tmp5 = tmpArr[0] + strArr2[1]; string tmp6 = tmpArr[1] + strArr2[1];
                            string tmp7 = strArr2[1] + tmpArr[0]; string tmp8 = strArr2[1] + tmpArr[1];
                            if (IsInLst(tmp1, joinedLst) || IsInLst(tmp2, joinedLst) || IsInLst(tmp3, joinedLst) || IsInLst(tmp4, joinedLst)
                          || IsInLst(tmp5, joinedLst) || IsInLst(tmp6, joinedLst) || IsInLst(tmp7, joinedLst) || IsInLst(tmp8, joinedLst)) {
                                bAdd1 = false;
                                break;
                            }
                        } // end for j
                        if (bAdd1) {
                            rndLst.Add(strArr1[0] + "-" + strArr2[1] + "-f");
                            groupDone = true;
                        }
                        // After 100 failed crossing attempts the inner loop is left with five
                        // entries, so nothing is written and generation stops.
                        if (totalCnt2 >= 100) {
                            Debug.Log("Here");
                            break;
                        }
                    } else {
                        groupDone = true;
                    }
                } // end if - count lst = 5
                // The group also ends once index reaches the end of inLst, which can happen right
                // after a removal. Any group with fewer than six entries ends the outer loop.
                if (rndLst.Count == 6 || inLst.Count == index) {
                    groupDone = true;
                } // end break
            } // end while
            if (rndLst.Count == 6) {
                // Do lưu
                StreamWriter sW = new StreamWriter("Assets/Resources/Data/level_" + cnt + ".txt", false);
                for (int i = 0; i < rndLst.Count; i++) {
                    // The last line is written without a newline; otherwise GetLevelInfo would
                    // return a trailing empty line, and LevelInfo's strArr[1] on it would be out
                    // of range.
                    if (i < rndLst.Count - 1) {
                        sW.WriteLine(rndLst[i]);
                    } else {
                        sW.Write(rndLst[i]);
                    }
                }
                sW.Close();
                cnt++;
            } else {
                bNext = false;
            }
            totalCnt++;
            // Caps the outer loop at 601 passes.
            if (totalCnt > 600) {
                Debug.Log("Breaked.");
                break;
            }
        } // end while_big
    } // end SaveLevels

    /// <summary>
    /// Swaps random pairs Count * 0.75 times, rounded up through the float comparison; 12 entries
    /// give 9 swaps. A swap can pick the same index twice and do nothing, and an empty list is left
    /// as it is.
    /// </summary>
    private void MessALst(List<string> lst) {
        for (int i = 0; i < lst.Count * 0.75f; i++) {
            int rnd1 = RndInt(0, lst.Count);
            int rnd2 = RndInt(0, lst.Count);
            string tmp = lst[rnd1];
            lst[rnd1] = lst[rnd2];
            lst[rnd2] = tmp;
        }
    }

    /// <summary>
    /// Linear search using exact string equality.
    /// </summary>
    bool IsInLst(string s, List<string> lst) {
        bool b = false;
        for (int i = 0; i < lst.Count; i++) {
            if (s == lst[i]) {
                b = true;
                break;
            }
        }
        return b;
    }

    /// <summary>
    /// Same line splitting as GetLevelInfo, but it reads from an already assigned TextAsset.
    /// </summary>
    List<string> ReadAllLines(TextAsset textFile) {
        List<string> lines = new List<string>();
        var lineArray = textFile.text.Split('\n');
        for (var i = 0; i < lineArray.Length; i++) {
            lineArray[i] = lineArray[i].Replace("\n", string.Empty).Replace("\r", string.Empty);
            lines.Add(lineArray[i]);
        }
        return lines;
    }

    /// <summary>
    /// UnityEngine.Random.Range with ints excludes end, so this returns start to end - 1.
    /// </summary>
    int RndInt(int start, int end) {
        return UnityEngine.Random.Range(start, end);
    }

    /// <summary>
    /// Swaps the tile sprite to the focus prefab's sprite with black text, or back to the movable
    /// prefab's sprite with white text.
    /// </summary>
    void SetFocus(bool b, int i, int j) {
        if (b) {
            moveableInstArr[i, j].GetComponent<SpriteRenderer>().sprite = frameFocusPrefab.GetComponent<SpriteRenderer>().sprite;
            moveableInstArr[i, j].GetComponentInChildren<TextMeshPro>().color = new Color32(0, 0, 0, 255);
        } else {
            moveableInstArr[i, j].GetComponent<SpriteRenderer>().sprite = frameMovableFrefab.GetComponent<SpriteRenderer>().sprite;
            moveableInstArr[i, j].GetComponentInChildren<TextMeshPro>().color = new Color32(255, 255, 255, 255);
        }
    }

    void Update() {
        if (touchAllowed) {
            if (Input.GetMouseButtonDown(0)) {
                Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero);
                if (hit) {
                    // Only objects named "moving_i_j" are handled, and the hit's name gives the
                    // tile indices.
                    string[] strArr = hit.transform.name.Split('_');
                    if (strArr[0] == "moving") {
                        Common.ClickSound();
                        moving_i = int.Parse(strArr[1]); moving_j = int.Parse(strArr[2]);
                        // A tile still at home starts a drag. A placed tile can be tapped back
                        // only while exactly one tile sits in a slot. Matched tiles are
                        // deactivated by Valid, so the raycast cannot hit them.
                        if (!bBotArr[moving_i, moving_j]) {
                            isMoving = true;
                            lastMousePos = Input.mousePosition;
                            SetFocus(true, moving_i, moving_j);
                        } else if (count == 1) {
                            touchAllowed = false;
                            this.MoveBack(moving_i, moving_j, Input.mousePosition, 1);
                            moving_i = -1; moving_j = -1;
                        } else {
                            moving_i = -1; moving_j = -1;
                        }
                    } // end [0]: moving
                }
            } else if (Input.GetMouseButtonUp(0) && isMoving) {
                ResetState();
            } // end GetMouseButtonDown

            if (isMoving) {
                float dx = Input.mousePosition.x - lastMousePos.x;
                float dy = Input.mousePosition.y - lastMousePos.y;
                float tmp = Mathf.Abs(dx) + Mathf.Abs(dy);
                // A drag step is applied only after more than 1 px of combined x and y movement
                // since the last applied position.
                if (tmp > 1f) {
                    MoveObj(moving_i, moving_j, Input.mousePosition);
                    INDEX indexReach = this.CheckReach(moving_i, moving_j);
                    // The first placed tile goes to index 0 and the second to index 1. count is
                    // raised before AfterReach, which reads it.
                    if (indexReach.i > -1) {// Khi touch got reaching the target pos
                        targetReached = true;
                        isMoving = false;
                        if (count == 0) {
                            AssignVal(botIndex0, moving_i, moving_j);
                            AssignVal(topIndex0, indexReach.i, indexReach.j);
                        } else if (count == 1) {
                            AssignVal(botIndex1, moving_i, moving_j);
                            AssignVal(topIndex1, indexReach.i, indexReach.j);
                        }
                        this.count++;
                        AfterReach(moving_i, moving_j, indexReach.i, indexReach.j);
                    }
                }  // end tmp > 1f:
            }
        }
    } // end Update

    /// <summary>
    /// A release short of any slot tweens the tile home with touch disabled until the tween
    /// finishes.
    /// </summary>
    private void ResetState() {
        this.isMoving = false;
        if (!targetReached) { // when not going to reach any target at mouse up: back to orginal bottom position
            touchAllowed = false;
            this.MoveBack(moving_i, moving_j, Input.mousePosition, 0);
            moving_i = -1; moving_j = -1;
        } 
    }

    /// <summary>
    /// When time runs out mid-drag, the tracked tile is sent home and touch stays off until that
    /// tween completes.
    /// </summary>
    void OutOfTimeReset() {
        if (moving_i > -1 && moving_j > -1) {
            this.touchAllowed = false;
            this.targetReached = false;
            this.isMoving = false;
            this.MoveBack(moving_i, moving_j, Input.mousePosition, 0);
        }
    }

    private void AssignVal(INDEX _index, int i, int j) {
        _index.i = i; _index.j = j;
    }

    private void Reset(INDEX _index) {
        _index.i = -1; _index.j = -1;
    }

    /// <summary>
    /// Snaps the tile into the slot and marks both flags. With one tile placed, touch comes back
    /// after 0.5 s. With two, the pair is judged and count goes back to 0.
    /// </summary>
    private void AfterReach(int i, int j, int r_i, int r_j) {
        moveableInstArr[i, j].transform.position = this.topPosArr[r_i, r_j];
        bTopArr[r_i, r_j] = true;
        bBotArr[i, j] = true;

        this.touchAllowed = false;
        if (count == 2) {
            // Both orders are built because rightLst stores each pair in one order only.
            string pair = moveableInstArr[botIndex0.i, botIndex0.j].GetComponentInChildren<TextMeshPro>().text
                + "-" + moveableInstArr[botIndex1.i, botIndex1.j].GetComponentInChildren<TextMeshPro>().text;
            string reversedPair = moveableInstArr[botIndex1.i, botIndex1.j].GetComponentInChildren<TextMeshPro>().text
                + "-" + moveableInstArr[botIndex0.i, botIndex0.j].GetComponentInChildren<TextMeshPro>().text;
            string[] strArr = pair.Split('-');
            string description = strArr[0] + " vs. " + strArr[1];
            if (IsRight(pair) || IsRight(reversedPair)) { // Right
                rightCount++;
                GameFace.Inst.SetTxtCount(rightCount.ToString() + "/" + rightLst.Count.ToString());
                if (this.IsAllDone()) { // Game Done
                    Debug.Log("Game Done.");
                    touchAllowed = false;
                    gameEnded = true;
                    StartCoroutine(ShowGameEndAlert(0.3f, 0));
                } else {
                    // Every judged pair that does not end the level adds one second to the clock.
                    timeCount += 1;
                    StartCoroutine(ShowAlert(0.3f, 0.3f, 0.1f, 1.3f, 0, description));
                }
            } else {
                timeCount += 1;
                StartCoroutine(ShowAlert(0.3f, 0.3f, 0.1f, 1.3f, 1, description));
            }
            count = 0;
        } else {
            StartCoroutine(NextTask(0.5f));
        }
    }

    private bool IsAllDone() {
        bool val = true;
        int cnt = 0;
        for (int i = 0; i < this.BOT_ROW; i++) {
            for (int j = 0; j < this.BOT_COL; j++) {
                if (this.bBotArr[i, j]) {
                    cnt++;
                }
            }
        }
        // The level is done when every tile except the two decoy words has been placed. With 12
        // tiles that means cnt == 10. Valid hides matched tiles but leaves their bBotArr flags
        // true, and that is what lets them count here. A wrong pair keeps its flags until
        // NotValid, so every right pair must also have been counted.
        if (cnt == this.strLst.Count - 2 && rightCount == rightLst.Count) {
            val = true;
        } else {
            val = false;
        }
        return val;
    }

    /// <summary>
    /// Exact match against rightLst entries.
    /// </summary>
    private bool IsRight(string _str) {
        bool val = false;
        for (int i = 0; i < this.rightLst.Count; i++){
            if (this.rightLst[i] == _str) {
                val = true;
                break;
            }
        }
        return val;
    }

    private void ResetIndexes() {
        this.Reset(botIndex0); this.Reset(botIndex1); this.Reset(topIndex0); this.Reset(topIndex1);
    }

    /// <summary>
    /// This reads the four saved indices, so it must run before ResetIndexes, which clears them.
    /// </summary>
    private void ResetBVal() {
        this.bBotArr[botIndex0.i, botIndex0.j] = false;
        this.bBotArr[botIndex1.i, botIndex1.j] = false;
        this.bTopArr[topIndex0.i, topIndex0.j] = false;
        this.bTopArr[topIndex1.i, topIndex1.j] = false;
    }

    /// <summary>
    /// Hides the matched tiles and frees their slots, but leaves their bBotArr flags set, which
    /// IsAllDone relies on.
    /// </summary>
    IEnumerator Valid(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        moveableInstArr[botIndex0.i, botIndex0.j].SetActive(false);
        moveableInstArr[botIndex1.i, botIndex1.j].SetActive(false);
        this.bTopArr[topIndex0.i, topIndex0.j] = false;
        this.bTopArr[topIndex1.i, topIndex1.j] = false;
        ResetIndexes();
        StartCoroutine(NextTask(0.1f));
    } // end Valid

    /// <summary>
    /// Each tile's tween duration is measured from its slot's screen position. Flags are cleared
    /// before the indices they depend on are reset.
    /// </summary>
    IEnumerator NotValid(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        this.MoveBack(botIndex0.i, botIndex0.j, Camera.main.WorldToScreenPoint(topPosArr[topIndex0.i, topIndex0.j]), 0);
        this.MoveBack(botIndex1.i, botIndex1.j, Camera.main.WorldToScreenPoint(topPosArr[topIndex1.i, topIndex1.j]), 0);
        ResetBVal();
        ResetIndexes();
        StartCoroutine(NextTask(0.1f));
    }

    /// <summary>
    /// Ends a step of the pair cycle: it restores the free slot frames, clears the tracked tile,
    /// and re-enables touch and reach detection.
    /// </summary>
    IEnumerator NextTask(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        this.ResetHightLight();
        moving_i = -1; moving_j = -1;
        emptyIndex.i = -1; emptyIndex.j = -1;
        touchAllowed = true;
        targetReached = false;
    }

    /// <summary>
    /// Returns the slot whose screen distance to the tile centre is under 30% of the slot sprite's
    /// unscaled pixel width, with slot 0 tested first. A 300 px wide sprite gives a 90 px radius,
    /// and an occupied slot is never returned.
    /// </summary>
    private INDEX CheckReach(int i, int j) {
        INDEX index = new INDEX(-1, -1);
        float d = frameEmptyPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
        Vector2 botPos = Camera.main.WorldToScreenPoint(moveableInstArr[i, j].transform.position);
        Vector2 topPos1 = Camera.main.WorldToScreenPoint(topInstArr[0, 0].transform.position);
        Vector2 topPos2 = Camera.main.WorldToScreenPoint(topInstArr[0, 1].transform.position);
        float l1 = Mathf.Sqrt(Mathf.Pow(botPos.x - topPos1.x, 2) + Mathf.Pow(botPos.y - topPos1.y, 2));
        float l2 = Mathf.Sqrt(Mathf.Pow(botPos.x - topPos2.x, 2) + Mathf.Pow(botPos.y - topPos2.y, 2));
        float reachRange = 0.3f * d;
        if (l1 < reachRange && !bTopArr[0, 0]) {
            index.i = 0; index.j = 0;
        } else if (l2 < reachRange && !bTopArr[0, 1]) {
            index.i = 0; index.j = 1;
        }
        return index;
    }
    /// <summary>
    /// Leaves only the first free slot frame active and deactivates the others.
    /// </summary>
    private void DoHightLight() {
        emptyIndex = FindFirstEmptyIndex();
        if (emptyIndex.i > -1) {
            for (int i = 0; i < TOP_ROW; i++) {
                for (int j = 0; j < TOP_COL; j++) {
                    if (i == emptyIndex.i && j == emptyIndex.j) continue;
                    else topInstArr[i, j].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Reactivates every slot frame whose slot is free.
    /// </summary>
    private void ResetHightLight() {
        for (int i = 0; i < TOP_ROW; i++) {
            for (int j = 0; j < TOP_COL; j++) {
                if (!bTopArr[i, j]) topInstArr[i, j].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Scans row by row and returns the first free slot, or -1, -1 if both are taken.
    /// </summary>
    private INDEX FindFirstEmptyIndex() {
        INDEX index = new INDEX(-1, -1);
        for (int i = 0; i < TOP_ROW; i++) {
            bool found = false;
            for (int j = 0; j < TOP_COL; j++) {
                if (!bTopArr[i, j]) {
                    found = true;
                    index.i = i;
                    index.j = j;
                    break;
                }
            }
            if (found) break;
        }
        return index;
    }

    /// <summary>
    /// The duration scales with the distance to home, as 2 × distance / screen height: 960 px on a
    /// 1920 px tall screen takes 1 s. With opt 1, SingleReset also runs once the tween completes.
    /// </summary>
    private void MoveBack(int i, int j, Vector2 currPos, int opt = 0) { // Move from top to bottom to original position : Not Reached toppos
        Vector2 botPos = Camera.main.WorldToScreenPoint(botPosArr[i, j]);
        float l = Mathf.Sqrt(Mathf.Pow(currPos.x - botPos.x, 2) + Mathf.Pow(currPos.y - botPos.y, 2));
        float time = 2f * (l / Screen.height);
        SetFocus(false, i, j);
        moveableInstArr[i, j].transform.DOMove(botPosArr[i, j], time)
            .OnComplete(()=> {
                touchAllowed = true;
                if (opt == 1) {
                    SingleReset(i, j);
                }
            });
        // Restores the normal sorting orders that MoveObj raised for the drag.
        moveableInstArr[i, j].GetComponent<SpriteRenderer>().sortingOrder = Common.L_ORDER;
        moveableInstArr[i, j].GetComponentInChildren<TextMeshPro>().sortingOrder = Common.L_ORDER + 1;
    }

    /// <summary>
    /// Undoes a single placement and frees slot topIndex0; it is only valid while count is 1, when
    /// that index holds the placed tile's slot.
    /// </summary>
    private void SingleReset(int i, int j) {
        bBotArr[i, j] = false;
        topInstArr[topIndex0.i, topIndex0.j].SetActive(true);
        bTopArr[topIndex0.i, topIndex0.j] = false;
        count = 0; topIndex0.i = -1; topIndex0.j = -1;
    }

    /// <summary>
    /// Moves the tile by the mouse delta in screen space, so the grab offset is kept rather than
    /// snapping the tile centre to the cursor.
    /// </summary>
    private void MoveObj(int i, int j, Vector2 mousePos) {
        float deltaX = mousePos.x - lastMousePos.x;
        float deltaY = mousePos.y - lastMousePos.y;
        Vector2 botPos = Camera.main.WorldToScreenPoint(moveableInstArr[i, j].transform.position);
        botPos.x += deltaX; botPos.y += deltaY;
        Vector2 worldPos = Camera.main.ScreenToWorldPoint(botPos);
        moveableInstArr[i, j].transform.position = worldPos;

        // While dragged, the tile is drawn at A_ORDER - 5, with its text one order above.
        int v = Common.A_ORDER - 5;
        moveableInstArr[i, j].GetComponentInChildren<TextMeshPro>().sortingOrder = v + 1;
        moveableInstArr[i, j].GetComponent<SpriteRenderer>().sortingOrder = v;
        this.lastMousePos = mousePos;
    }

    /// <summary>
    /// Tiles get 40% of the screen width, unless seven rows would then fill more than 85% of a
    /// 78%-high canvas. In that case they shrink to canvasHeight / (rows + 1.5). For a 1080x1920
    /// screen and a 300x100 sprite, the scale is 1.44: rows are 1008 px tall in total, which is
    /// below 1273. Tiles are then 144 px high, the gap is 81.6 px, and the first row centre is at y
    /// 1656.
    /// </summary>
    Vector2[,] GetPos(int row, int col, out float sc) {
        Vector2[,] vec2 = new Vector2[row, col];
        float canvasHeight = 0.78f * Screen.height;
        float spriteW = this.frameEmptyPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
        float spriteH = this.frameEmptyPrefab.GetComponent<SpriteRenderer>().sprite.rect.height;
        float canvasW = 0.4f * Screen.width;
        float scRatio = canvasW / spriteW;
        float totalHeight = spriteH * scRatio * row;
        if (totalHeight > (0.85f * canvasHeight)) {
            float newHeight = canvasHeight / (row + 1.5f);
            float heightScRatio = newHeight / spriteH;
            sc = heightScRatio;
        } else {
            sc = scRatio;
        }
        float newSW = sc * spriteW;
        float newSH = sc * spriteH;
        // The gap spreads the rows so that their total span equals canvasHeight.
        float gap = (canvasHeight - row * newSH) / (row - 1);
        float startY = 0.9f * Screen.height - newSH/2;
        float marginX = 0.09f * Screen.width;
        // The side margin drops from 9% to 4% of the width when the screen is narrower than three
        // tiles.
        if (Screen.width < 3*newSW) marginX = 0.04f * Screen.width;
        for (int i = 0; i < row; i++) {
            float x0 = marginX + newSW/2;
            float x1 = Screen.width - marginX - newSW / 2;
            vec2[i, 0] = Camera.main.ScreenToWorldPoint(new Vector2(x0, startY));
            vec2[i, 1] = Camera.main.ScreenToWorldPoint(new Vector2(x1, startY));
            startY -= (newSH + gap);
        }
        return vec2;
    }  // end posArr

    /// <summary>
    /// Instantiates the prefab at the given position with uniform scale and sets the sprite's
    /// sorting order.
    /// </summary>
    GameObject InstGO(GameObject _go, Vector2 pos, float sc, int zOrder) {
        GameObject tmpGO = Instantiate(_go, pos, Quaternion.identity);
        tmpGO.transform.localScale = new Vector2(sc, sc);
        tmpGO.GetComponent<SpriteRenderer>().sortingOrder = zOrder;
        return tmpGO;
    }

    /// <summary>
    /// Also sets the child text and draws it one order above the sprite.
    /// </summary>
    GameObject InstGO(GameObject _go, Vector2 pos, float sc, string txt, int zOrder) {
        GameObject tmpGO = InstGO(_go, pos, sc, zOrder);
        tmpGO.GetComponentInChildren<TextMeshPro>().text = txt;
        tmpGO.GetComponentInChildren<TextMeshPro>().sortingOrder = zOrder + 1;
        return tmpGO;
    }

    /// <summary>
    /// The scale is the larger screen dimension divided by the blur sprite's pixel width, and it is
    /// drawn at A_ORDER - 5.
    /// </summary>
    GameObject InstBlurBg() {
        float h = Screen.height;
        if (h < Screen.width) h = Screen.width;
        float s = h / frameBgBlurPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
        GameObject gO = InstGO(frameBgBlurPrefab, this.centerPos, s, Common.A_ORDER - 5);
        return gO;
    }

    /// <summary>
    /// Scale that makes the sprite's pixel width equal r times the screen width; r = 0 gives a zero
    /// scale for the grow-in start.
    /// </summary>
    private float ScaleRatio(float r, GameObject _go) {
        return r * Screen.width / _go.GetComponent<SpriteRenderer>().sprite.rect.width;
    }

    /// <summary>
    /// With the arguments used by AfterReach (0.3, 0.3, 0.1, 1.3), the alert waits 0.3 s, grows for
    /// 0.3 s, stays for 1.3 s and shrinks for 0.3 s. Valid or NotValid follows 0.1 s later and
    /// NextTask 0.1 s after that, so about 2.4 s in total. An existing blur or alert is destroyed
    /// first.
    /// </summary>
    IEnumerator ShowAlert(float waitTime, float t0, float t1, float tExist, int val, string txt) {
        yield return new WaitForSeconds(waitTime);
        if (bgBlurInst != null) Destroy(bgBlurInst);
        this.bgBlurInst = InstBlurBg();

        float sc_init = this.ScaleRatio(0f, frameAlertFrefab);
        Common.AppearSound();
        if (alertInst != null) Destroy(alertInst);
        alertInst = this.InstGO(frameAlertFrefab, centerPos, sc_init, txt, Common.A_ORDER);
        Alert alertScr = alertInst.GetComponent<Alert>();
        if (val == 1) {
            alertScr.CryToggle(true);
        } else {
            alertScr.SmileToggle(true);
        }
        alertScr.SetTxtPro(txt);
        float sc_end = this.ScaleRatio(0.9f, frameAlertFrefab);
        alertInst.transform.DOScale(sc_end, t0).SetEase(Ease.OutBack).OnComplete(() => {
            StartCoroutine(ExistThenContinue(tExist, alertInst, val, sc_init, t0, t1));
        });
    }

    /// <summary>
    /// val 0 leads to Valid and any other value to NotValid; both destroy the alert and the blur
    /// once shrinking finishes.
    /// </summary>
    IEnumerator ExistThenContinue(float waitTime, GameObject _inst, int val, float scDown, float t0, float t1) {
        yield return new WaitForSeconds(waitTime);
        Common.DisappearSound();
        if (val == 0) {
            _inst.transform.DOScale(scDown, t0).SetEase(Ease.InBack).OnComplete(()=> {
                StartCoroutine(Valid(t1));
                Destroy(bgBlurInst);
                Destroy(_inst);
            });
        } else {
            _inst.transform.DOScale(scDown, t0).SetEase(Ease.InBack).OnComplete(()=> {
                StartCoroutine(NotValid(t1));
                Destroy(_inst);
                Destroy(bgBlurInst);
            });
        }
    }

    /// <summary>
    /// Changes only tiles still at home, so matched and slotted tiles keep their state;
    /// RewardSuccess reshows exactly the set that was hidden here.
    /// </summary>
    void ToggleMoveable(bool b) {
        for (int i = 0; i < this.BOT_ROW; i++) {
            for (int j = 0; j < this.BOT_COL; j++) {
                if (!bBotArr[i, j]) moveableInstArr[i, j].SetActive(b);
            }
        }
    }

    /// <summary>
    /// Hides every tile regardless of its flags.
    /// </summary>
    void ToggleMoveable() {
        for (int i = 0; i < this.BOT_ROW; i++) {
            for (int j = 0; j < this.BOT_COL; j++) {
                moveableInstArr[i, j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// val 0 is the level-cleared alert and 1 is the out-of-time alert. Both hide the banner and
    /// advance the ad counter.
    /// </summary>
    IEnumerator ShowGameEndAlert(float waitTime, int val) {
        yield return new WaitForSeconds(waitTime);
        Common.AppearSound();
        if (bgBlurGEInst != null) Destroy(bgBlurGEInst);
        this.bgBlurGEInst = InstBlurBg();
        float t0 = 0.5f;
        float sc_init = this.ScaleRatio(0f, frameGEFrefab);
        float sc_end = this.ScaleRatio(0.9f, frameGEFrefab);
        if (alertGEInst != null) Destroy(alertGEInst);
        alertGEInst = this.InstGO(frameGEFrefab, centerPos, sc_init, Common.A_ORDER);
        GameEnd geScr = alertGEInst.GetComponent<GameEnd>();
        if (val == 0) {
            geScr.NextSprToggle(true);
            geScr.SetLevel("LEVEL " + (Common.GetInt(Common.KEY_CURR_LEVEL) + 1).ToString());
            int currLevel = Common.GetInt(Common.KEY_CURR_LEVEL);
            int maxLevel = Common.GetInt(Common.KEY_MAX_REACH_LEVEL);
            // The next level is unlocked only when playing the highest reached level and that
            // level is below the last one.
            if ((currLevel == maxLevel) && (maxLevel < Common.MAX_LEVEL - 1) ) Common.SetInt(Common.KEY_MAX_REACH_LEVEL, maxLevel + 1);
            ToggleMoveable();
        } else {
            OutOfTimeReset();
            geScr.SetTitle("OUT OF TIME !");
            geScr.SetLevel("Watch a short video to have +30 extra seconds ?");
            geScr.RetrySprToggle(true);
            geScr.VideoSprToggle(true);
            geScr.RateSprToggle(false);
            ToggleMoveable(false);
        }
        alertGEInst.transform.DOScale(sc_end, t0).SetEase(Ease.OutBack).OnComplete(() => {
            
        });
        Common.HideBanner();

        // Runs on every end alert, so an ad is shown on every second one.
        StartCoroutine(ShowAds(0.2f));
    }

    /// <summary>
    /// Called when the first-play guide closes; it starts what Start skipped.
    /// </summary>
    public void GuideExit() {
        StartTimer();
        TouchToggle(true);
        Common.ShowBanner();
    }

    /// <summary>
    /// If the last pair completes while the countdown is running out, IsAllDone is already true and
    /// no out-of-time alert appears.
    /// </summary>
    IEnumerator GameOver(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        if (!IsAllDone()) {
            this.TouchToggle(false);
            StartCoroutine(ShowGameEndAlert(0.3f, 1));
        }
    }

    /// <summary>
    /// Closes the end alert, then restores the tiles and restarts the clock at 30 seconds.
    /// </summary>
    public void RewardSuccess() {
        float sc_init = this.ScaleRatio(0f, frameGEFrefab);
        alertGEInst.transform.DOScale(sc_init, 0.3f).SetEase(Ease.InBack).OnComplete(()=> {
            ToggleMoveable(true);
            Destroy(bgBlurGEInst);
            Destroy(alertGEInst);
            timeCount = 30;
            GameFace.Inst.SetTimer(timeCount.ToString());
            StartTimer();
            // Setting gameEnded after StartTimer still works: the countdown yields before its
            // first check of gameEnded.
            gameEnded = false;
            touchAllowed = true;
        });
        AdsPrepare();
        Common.ShowBanner();
    }

    public void TouchToggle(bool b) {
        this.touchAllowed = b;
    }

    public void ShowAllLevels() {
        float sc_init = this.ScaleRatio(0f, frameGEFrefab);
        alertGEInst.transform.DOScale(sc_init, 0.3f).SetEase(Ease.InBack).OnComplete(() => {
            GameFace.Inst.ShowCanvasLevel();
            Destroy(bgBlurGEInst);
            Destroy(alertGEInst);
        });
    }

    public void NewGame() {
        SceneManager.LoadScene("GameScene");
    }

    public void BackHome() {
        SceneManager.LoadScene("StartScene");
    }

    /// <summary>
    /// Stores a persistent counter that goes 1, then 2; at 2 it shows an ad and resets to 0.
    /// </summary>
    IEnumerator ShowAds(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        int adsShowCount = Common.GetInt(Common.KEY_ADS_SHOW_COUNT) + 1;
        if (adsShowCount == 2) {
            Common.ShowAds();
            adsShowCount = 0;
        }
        Common.SetInt(Common.KEY_ADS_SHOW_COUNT, adsShowCount);
    }

} // end class
