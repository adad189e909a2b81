// One test for each thing the game does, played through the example as a player would.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

/// <summary>
/// Each test builds a fresh Player, which writes its own temporary prefs file and boots the game on
/// it. Player's assembly attribute turns off parallel tests, because the engine objects and
/// PlayerPrefs are static and every test shares them.
/// </summary>
public class PlayTests
{
    [Fact]
    public void StartShowsTheLevelsWordsOnTilesAndRunsTheClock()
    {
        // PlayerPrefs.Load reads one key=value per line, so CURR_LEVEL=2 is stored as the number
        // 2. The level label then shows it plus one ("LEVEL 3"), and the words come from
        // level_2.txt.
        var player = new Player("FIRST_PLAY=1\nCURR_LEVEL=2");
        Assert.Equal("LEVEL 3", Text("level"));
        // Each line of the level file splits on '-' and Take(2) drops the third field, so every
        // word of the level must appear on exactly one tile. Sorting both sides makes tile order
        // irrelevant.
        Assert.Equal(Level(2).SelectMany(p => p.Take(2)).OrderBy(w => w), player.Tiles.Keys.OrderBy(w => w));
        Assert.Equal("0/5", Text("count"));
        Assert.Equal("60", Text("timer"));
        // Do returns whatever the engine reported during the command, so the banner line is
        // searched in that text.
        Assert.Contains("* ad banner shown", player.Do("wait 2"));
        Assert.Equal("59", Text("timer"));
    }

    [Fact]
    public void GuideOnFirstPlayHoldsTheGameUntilClosed()
    {
        // An empty prefs file loads no keys at all, so FIRST_PLAY is missing and the guide opens.
        var player = new Player("");
        string word = player.Tiles.Keys.First();
        // While the guide is open, the drop leaves the tile at home and the clock stays at 60.
        player.Place(word, 0);
        player.Do("wait 2");
        Assert.True(Find("guide").activeSelf);
        Assert.True(player.AtHome(word));
        Assert.Equal("60", Text("timer"));
        Assert.Contains("* ad banner shown", player.Do("click close"));
        player.Do("wait 2");
        Assert.Equal("59", Text("timer"));
        // The second boot reads the same prefs file, so the guide must not appear again once the
        // first run has passed it.
        player.Restart();
        Assert.False(Find("guide").activeSelf);
    }

    [Fact]
    public void HelpStopsTheGameUntilClosed()
    {
        // The default prefs hold FIRST_PLAY=1, which skips the guide.
        var player = new Player();
        player.Do("wait 2");
        Assert.Contains("* ad banner hidden", player.Do("click help"));
        string word = player.Tiles.Keys.First();
        player.Place(word, 0);
        // Place plus three more seconds of waiting leaves the clock at 59, the value it had when
        // help opened.
        player.Do("wait 3");
        Assert.True(Find("guide").activeSelf);
        Assert.True(player.AtHome(word));
        Assert.Equal("59", Text("timer"));
        Assert.Contains("* ad banner shown", player.Do("click close"));
        // After close, the drag is accepted again and the clock resumes.
        player.Place(word, 0);
        player.Do("wait 1");
        Assert.True(player.InSlot(word, 0));
        Assert.Equal("58", Text("timer"));
    }

    [Fact]
    public void DragSnapsToAFreeSlotOrGoesBack()
    {
        var player = new Player();
        string[] words = player.Tiles.Keys.ToArray();
        // The screen is 1080x1920 and orthographicSize is 5, so one pixel is 10/1920 world units.
        // The point (540, 1100) maps to about (0, 0.73), which is expected to be no slot, so the
        // tile returns home.
        player.Do($"drag {Pos(player.Tiles[words[0]])} 540 1100");
        player.Do("wait 1");
        Assert.True(player.AtHome(words[0]));
        player.Place(words[0], 0);
        Assert.True(player.InSlot(words[0], 0));
        // Tapping a tile that sits in a slot sends it home and frees the slot, which the next
        // Place reuses.
        player.Do($"tap {Pos(player.Tiles[words[0]])}");
        player.Do("wait 1");
        Assert.True(player.AtHome(words[0]));
        player.Place(words[1], 0);
        Assert.True(player.InSlot(words[1], 0));
    }

    [Fact]
    public void PairIsJudgedWithAnAlertAndASecond()
    {
        var player = new Player();
        string[][] level = Level(0);
        player.Do("wait 2");
        player.Place(level[0][0], 0);
        player.Place(level[0][1], 1);
        // The alert joins the two placed words with " vs. ".
        Assert.Equal(level[0][0] + " vs. " + level[0][1], Text("alert/text"));
        Assert.True(Find("alert/smile").activeSelf);
        player.Do("wait 3");
        Assert.False(player.Tiles[level[0][0]].activeSelf || player.Tiles[level[0][1]].activeSelf);
        Assert.Equal("1/5", Text("count"));
        Assert.Equal("55", Text("timer"));

        player.Place(level[1][0], 0);
        // These words come from different lines, so they make a wrong pair: the cry face shows,
        // both tiles return home and the count stays unchanged.
        player.Place(level[2][1], 1);
        Assert.True(Find("alert/cry").activeSelf);
        player.Do("wait 3");
        Assert.True(player.AtHome(level[1][0]) && player.AtHome(level[2][1]));
        Assert.Equal("1/5", Text("count"));
        Assert.Equal("51", Text("timer"));
    }

    [Fact]
    public void FinishedLevelShowsTheEndPanelAndUnlocksTheNext()
    {
        // CURR_LEVEL equals MAX_REACH_LEVEL, so finishing this level raises the furthest level
        // from 3 to 4.
        var player = new Player("FIRST_PLAY=1\nCURR_LEVEL=3\nMAX_REACH_LEVEL=3");
        Assert.Contains("* ad banner hidden", player.Finish(3));
        Assert.Equal("LEVEL 4", Text("panel/level"));
        Assert.True(Find("panel/next").activeSelf);
        Assert.Equal(4, PlayerPrefs.GetInt(Common.KEY_MAX_REACH_LEVEL));
    }

    [Fact]
    public void OutOfTimeShowsThePanelAndSendsTheDraggedTileBack()
    {
        var player = new Player();
        string word = player.Tiles.Keys.First();
        player.Do("wait 60");
        // The pointer is put over the tile's resting point in screen pixels. Press only counts
        // from the next frame, so one Frame is run with the button held down.
        Input.mousePosition = Camera.main.WorldToScreenPoint(player.Home[word]);
        Input.Press();
        Engine.Frame();
        // Moving the pointer 150 pixels down while the button is held turns the press into a drag
        // that is still under way when the clock runs out.
        Input.mousePosition += new Vector3(0, -150, 0);
        player.TimeOut();
        Assert.Equal("0", Text("timer"));
        Assert.Equal("OUT OF TIME !", Text("panel/title"));
        Assert.True(Find("video").activeSelf && Find("retry").activeSelf);
        Assert.False(Find("rate").activeSelf);
        Assert.True(player.AtHome(word));
        Assert.All(player.Tiles.Values, t => Assert.False(t.activeSelf));
        // The tile stays home when the held pointer moves on behind the panel.
        Input.mousePosition += new Vector3(0, 300, 0);
        Engine.Frame();
        Assert.True(player.AtHome(word));

        // Four pairs matched, then the decoy words placed as a pair just before the clock runs out.
        var late = new Player();
        string[][] level = Level(0);
        foreach (string[] pair in level.Take(4)) late.Pair(pair[0], pair[1]);
        late.Do("wait 43");
        late.Place(level[5][0], 0);
        late.Place(level[5][1], 1);
        late.Do("wait 3");
        Assert.Equal("OUT OF TIME !", Text("panel/title"));
    }

    [Theory]
    [InlineData(0, "Unity Ads")]
    [InlineData(1, "AdMob")]
    public void VideoGivesThirtySeconds(int rewardCount, string source)
    {
        // The InlineData value goes into REWARD_COUNT, and each value expects a different ad
        // source in the report.
        var player = new Player("FIRST_PLAY=1\nREWARD_COUNT=" + rewardCount);
        player.TimeOut();
        Assert.Contains($"* ad {source} rewarded video shown", player.Do("tap " + Pos(Find("video"))));
        player.Do("wait 1");
        // Find uses FirstOrDefault, so null here means no object named panel remains.
        Assert.Null(Find("panel"));
        Assert.Equal("30", Text("timer"));
        Assert.All(player.Tiles.Values, t => Assert.True(t.activeSelf));
        player.Do("wait 2");
        Assert.Equal("29", Text("timer"));
    }

    [Fact]
    public void LevelListOpensTheReachedLevelsOnly()
    {
        var player = new Player("FIRST_PLAY=1\nCURR_LEVEL=5\nMAX_REACH_LEVEL=5");
        player.TimeOut();
        player.Do("tap " + Pos(Find("retry")));
        player.Do("wait 1");
        // With 5 reached, level6 is the furthest open entry, and level7 is the first locked one.
        Assert.Equal("6", Text("level6/number"));
        Assert.False(Find("level6/lock").activeSelf);
        Assert.True(Find("level7/lock").activeSelf);
        Assert.Equal(1 - 4f / Common.MAX_LEVEL, Find("scrollView").GetComponent<UnityEngine.UI.ScrollRect>().verticalNormalizedPosition);
        // A locked entry loads nothing, so no scene line appears in the output.
        Assert.DoesNotContain("scene", player.Do("click level7"));
        Assert.Contains("* scene GameScene loaded", player.Do("click level3"));
        Assert.Equal("LEVEL 3", Text("level"));
        // Clicking level3 stores 2, the same zero-based numbering as the label.
        Assert.Equal(2, PlayerPrefs.GetInt(Common.KEY_CURR_LEVEL));
    }

    [Fact]
    public void HomeGoesToTheStartSceneAtTheFurthestLevel()
    {
        // CURR_LEVEL is 2 and MAX_REACH_LEVEL is 7, so going home must move CURR_LEVEL to 7.
        var player = new Player("FIRST_PLAY=1\nCURR_LEVEL=2\nMAX_REACH_LEVEL=7");
        player.TimeOut();
        Assert.Contains("* scene StartScene loaded", player.Do("tap " + Pos(Find("home"))));
        Assert.Equal(7, PlayerPrefs.GetInt(Common.KEY_CURR_LEVEL));
        Assert.Null(Find("GameScene"));
    }

    [Fact]
    public void RateOpensTheStore()
    {
        var player = new Player();
        player.Finish(0);
        // Application.OpenURL reports "open " followed by the address, and that report is what
        // gets matched here.
        Assert.Contains("* open " + Common.androidUrl, player.Do("tap " + Pos(Find("rate"))));
    }

    [Fact]
    public void InterstitialOnEverySecondEndPanelAcrossRestarts()
    {
        var player = new Player();
        Assert.DoesNotContain("interstitial", player.Finish(0));
        player.Restart();
        // Joining the wait output catches any error reported a second after the panel.
        Assert.DoesNotContain("exception", player.Finish(0) + player.Do("wait 1"));
        Assert.Equal(0, PlayerPrefs.GetInt(Common.KEY_ADS_SHOW_COUNT));
        player.Restart();
        Assert.DoesNotContain("interstitial", player.Finish(0));
        player.Do("tap " + Pos(Find("next")));
        player.Do("wait 1");
        player.Do("click level1");
        // Loading a scene builds new tiles, so Look rebuilds Tiles and Home; without it Finish
        // would drag the old objects.
        player.Look();
        Assert.Contains("* ad interstitial shown", player.Finish(0) + player.Do("wait 1"));
    }

    [Fact]
    public void SoundsForTapsAlertsAndTheirEnd()
    {
        var player = new Player();
        string[][] level = Level(0);
        Assert.Contains("* sound clickClip", player.Place(level[0][0], 0));
        string alert = player.Place(level[1][0], 1);
        Assert.Contains("* sound alertClip", alert);
        Assert.Contains("* sound disappearClip", player.Do("wait 3"));
        Assert.Contains("* sound clickClip", player.Do("click help"));
    }

    [Fact]
    public void SaveLevelsWritesFiveRightPairsAndADecoyThatJoinNoOtherLine()
    {
        // Several words start more than one pair (sun, fire, butter, rain, snow), so a careless
        // decoy could form a listed pair.
        string[] pairs = { "sun-flower", "sun-light", "moon-light", "fire-fly", "fire-place", "butter-fly", "butter-cup", "tea-cup", "rain-bow", "rain-coat",
            "over-coat", "snow-man", "post-man", "foot-ball", "snow-ball", "book-case", "brief-case", "door-bell", "egg-shell", "sea-shell", "tooth-brush", "hair-cut" };
        // SaveLevels and Resources work on paths relative to the current folder, so the test runs
        // in a temporary folder. The finally block restores the Assets folder that Player's static
        // constructor chose, which later tests depend on.
        string root = Directory.GetCurrentDirectory(), scratch = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(scratch, "Assets/Resources/Data"));
        Directory.SetCurrentDirectory(scratch);
        try
        {
            Directory.CreateDirectory("Assets/Data");
            File.WriteAllText("Assets/Data/pairs.txt", string.Join("\n", pairs));
            Program.SaveLevels();
            string[] files = Directory.GetFiles("Assets/Resources/Data");
            Assert.NotEmpty(files);
            foreach (string file in files)
            {
                string[][] lines = File.ReadAllText(file).Split('\n').Select(l => l.Split('-')).ToArray();
                // The third field marks each line: five "t" lines and then one "f" line.
                Assert.Equal(new[] { "t", "t", "t", "t", "t", "f" }, lines.Select(l => l[2]));
                Assert.All(lines.Take(5), l => Assert.Contains(l[0] + "-" + l[1], pairs));
                // The check fails if any two words from different lines, or from the decoy line
                // itself, join into a listed pair. For example, sun-flower on one line and
                // moon-light on another would fail, because sun-light is in the list.
                for (int a = 0; a < 6; a++)
                    for (int b = 0; b < 6; b++)
                        foreach (string first in lines[a].Take(2))
                            foreach (string second in lines[b].Take(2))
                                Assert.False((a != b || a == 5) && pairs.Contains(first + "-" + second), first + "-" + second + " in " + file);
            }
        }
        finally
        {
            Directory.SetCurrentDirectory(root);
        }
    }
}
