// The rules the game rests on, where a fault would not show in the play tests.
using UnityEngine;
using Xunit;
using static Player;

public class RuleTests
{
    [Theory]
    [InlineData(4, 1, 0, "1/5")] // the second word first still counts
    [InlineData(5, 0, 1, "0/5")] // the decoy never scores
    public void PairJudgement(int line, int first, int second, string count)
    {
        var player = new Player();
        string[] pair = Level(0)[line];
        player.Pair(pair[first], pair[second]);
        Assert.Equal(count, Text("count"));
    }

    [Fact]
    public void FullSlotIsNeverTaken()
    {
        var player = new Player();
        string[][] level = Level(0);
        player.Place(level[0][0], 0);
        player.Place(level[1][0], 0);
        player.Do("wait 1");
        Assert.True(player.InSlot(level[0][0], 0));
        Assert.True(player.AtHome(level[1][0]));
    }

    [Theory]
    [InlineData(2, 5, 5)] // replaying an older level unlocks nothing
    [InlineData(204, 204, 204)] // the cap at MAX_LEVEL - 1
    public void UnlockOnlyFromTheFurthestLevelBelowTheCap(int current, int reached, int expected)
    {
        var player = new Player($"FIRST_PLAY=1\nCURR_LEVEL={current}\nMAX_REACH_LEVEL={reached}");
        player.Finish(current);
        Assert.Equal("LEVEL " + (current + 1), Text("panel/level"));
        Assert.Equal(expected, PlayerPrefs.GetInt(Common.KEY_MAX_REACH_LEVEL));
    }
}
