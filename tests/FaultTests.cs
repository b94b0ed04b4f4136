/*
 * Each test plays a saved board, score and tray through Player commands, then reads labels, the
 * board, PlayerPrefs or the printed output. The ranking check runs a LeaderboardServer on the
 * shared port only inside its using block.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Faults that showed in play.</summary>
public class FaultTests : GameTest
{
    [Fact]
    public void TheScoreLabelsShowTheScoreAndTheBestThatWereKept()
    {
        // Empty board, score 0, tray ids 0, 1 and 4; id 0 is the single cell, so dropping it adds
        // one point.
        SaveGame(Empty, 0, 0, 1, 4);
        Play();
        Assert.Equal("0", Layer.Txtscore.text);
        Drag(Layer.blocks[0], 7, 0);
        Do("wait 2");
        Assert.Equal("1", Layer.Txtscore.text);

        // EndGame plays a saved 100 to its end, and its single cell makes 101. The best of 500 is
        // higher, so it stays the best.
        Restart();
        PlayerPrefs.SetInt("BEST", 500);
        EndGame(100);
        Assert.Equal(("101", "500"), (Layer.gameOver.Txtscore.text, Layer.gameOver.TxtHigh.text));
        using (new LeaderboardServer(Port))
        {
            Do("click over_ranking", "wait 1");
            Assert.Equal("500", Layer.leaderBoard.hiScores[0].txtScore.text);
            Do("click tab_day", "wait 0.1");
            Assert.Equal("500", Layer.leaderBoard.hiScoresDay[0].txtScore.text);
            Do("click tab_week", "wait 0.1");
            Assert.Equal("500", Layer.leaderBoard.hiScoresWeek[0].txtScore.text);
        }
    }

    [Fact]
    public void AGameKilledAfterAMoveComesBackWithThatMove()
    {
        // Restart follows Drag's one-second wait with no quit, so the move must already have been
        // saved: 10 plus one cell gives 11, and ids 1 and 4 are left.
        SaveGame(Empty, 10, 0, 1, 4);
        Play();
        Drag(Layer.blocks[0], 7, 0);
        Restart();
        Play();
        Assert.Equal("......../......../......../......../......../......../......../#.......", Board());
        Assert.Equal("11", Layer.Txtscore.text);
        Assert.Equal(new[] { 1, 4 }, Layer.blocks.Select(b => b.id));
    }

    [Fact]
    public void ThreeRowsAndThreeColumnsAtOnceScoreInTheTopTier()
    {
        // A 3×3 at (0, 0) fills the gaps of rows 0–2 and of columns 0–2, completing three rows and
        // three columns at once.
        string[] rows = { "...#####", "...#####", "...#####", "###.....", "###.....", "###.....", "###.....", "###....." };
        SaveGame(rows, 0, 3);
        Play();
        Drag(Layer.blocks[0], 0, 0);
        Assert.Equal(string.Join("/", Empty), Board());
        // Trace: 9 for the nine cells, at one point per cell as elsewhere, plus 9 * 39 * 4 = 1404
        // for the six lines, 1413 in all.
        Assert.Equal(9 + 9 * 39 * 4, PlayerPrefs.GetInt("Score_cur"));
        Assert.Contains("sound: sound_exilent", output.ToString());
    }

    /// <summary>
    /// A hundred refills make it likely the largest allowed id appears; the maximum must equal it,
    /// so no larger id may ever be drawn.
    /// </summary>
    [Theory]
    [InlineData(3000, 12)]
    [InlineData(5000, 13)]
    public void TheTrayDrawsFromTheRangeOfTheScore(int score, int largest)
    {
        SaveGame(Empty, score, 0);
        Play();
        List<int> ids = new List<int>();
        for (int i = 0; i < 100; i++)
        {
            Layer.blocks.Clear();
            Layer.SpawnBlocks();
            ids.AddRange(Layer.blocks.Select(b => b.id));
        }
        Assert.Equal(largest, ids.Max());
    }
}
