/*
 * Tests the game's rules through the GameTest helpers: each test sets up state with SaveGame or
 * EndGame, then drives play with Play, Drag and scripted Do steps. Results are checked against the
 * board string, PlayerPrefs keys and logged output lines for sounds, ads, scenes and opened links.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the game screen rests on.</summary>
public class RuleTests : GameTest
{
    static string[] FullBut(int column, params int[] fullRows)
    {
        // Builds eight rows of eight characters, with listed rows all '#' except a '.' at the
        // given column; FullBut(0, 7) gives seven "........" rows and ".#######" last.
        return Enumerable.Range(0, 8).Select(i => fullRows.Contains(i) ? new string('#', column) + "." + new string('#', 7 - column) : "........").ToArray();
    }

    /// <summary>
    /// Each case expects the cleared row count plus that tier's bonus, and asserts that a sound
    /// from another tier is absent.
    /// </summary>
    [Theory]
    [InlineData(0, new[] { 7 }, 7, 1 + 72, "erase", "sound_good")]
    [InlineData(5, new[] { 5, 6, 7 }, 5, 3 + 432, "sound_great", "sound_amazing")]
    [InlineData(7, new[] { 4, 5, 6, 7 }, 4, 4 + 864, "sound_amazing", "sound_exilent")]
    [InlineData(13, new[] { 3, 4, 5, 6, 7 }, 3, 5 + 1440, "sound_exilent", "sound_amazing")]
    public void ClearedLinesScoreByTheirComboTier(int piece, int[] fullRows, int row, int score, string sound, string notSound)
    {
        SaveGame(FullBut(0, fullRows), 0, piece);
        Play();
        // Dropping at column 0 fills the one gap in every full row, so all of them clear and the
        // board ends empty.
        Drag(Layer.blocks[0], row, 0);
        Assert.Equal(string.Join("/", Empty), Board());
        Assert.Equal(score, PlayerPrefs.GetInt("Score_cur"));
        Assert.Contains("sound: " + sound, output.ToString());
        Assert.DoesNotContain("sound: " + notSound, output.ToString());
    }

    [Fact]
    public void APieceDroppedOnATakenCellSnapsBackAndAPieceThatFitsNowhereIsGreyedOut()
    {
        SaveGame(Sparse, 0, 0, 3);
        Play();
        Assert.Equal("block_gameover3", Layer.blocks[1].trans[0].GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("block3", Layer.blocks[0].trans[0].GetComponent<SpriteRenderer>().sprite.name);
        // The target cell is taken, so the piece returns to its tray slot instead of landing.
        Drag(Layer.blocks[0], 0, 2 + 1);
        Assert.Equal(new Vector3(-2f, Scenes.TrayY, -2f), Layer.blocks[0].transform.position);
        Assert.Equal(string.Join("/", Sparse), Board());
    }

    [Fact]
    public void ASavedGameInWhichNothingFitsIsDroppedForANewOne()
    {
        SaveGame(Sparse, 50, 3, 3);
        Play();
        // Splitting on the scene line and subtracting one counts how often GameScreen loaded; two
        // means the saved game was discarded and a new one started.
        Assert.Equal(2, output.ToString().Split("scene: GameScreen").Length - 1);
        Assert.False(PlayerPrefs.HasKey("Score_cur"));
        Do("wait 3");
        Assert.Equal(string.Join("/", Empty), Board());
        Assert.Equal(3, Layer.blocks.Count);
    }

    [Fact]
    public void NoReviveIsOfferedAtOrBelow1500Points()
    {
        EndGame(1499);
        Assert.True(Layer.gameOver.gameObject.activeSelf);
        Assert.DoesNotContain("ad: rewardedVideo", output.ToString());
    }

    [Fact]
    public void RefusingTheReviveEndsTheGame()
    {
        SaveGame(Sparse, 2000, 0, 3, 3);
        Play();
        Drag(Layer.blocks[0], 0, 0);
        Do("click no_thanks", "wait 9");
        Assert.False(Layer.viewVideo.activeSelf);
        Assert.True(Layer.gameOver.gameObject.activeSelf);
        // The dragged piece adds one point to 2000, so BEST records 2001.
        Assert.Equal(2001, PlayerPrefs.GetInt("BEST"));
    }

    [Fact]
    public void TheRatingPromptShowsOnEveryFifthGameAtMostTwice()
    {
        // Starting at 3, the first EndGame is the fourth game and shows nothing; the second is the
        // fifth, which shows the prompt and resets the count.
        PlayerPrefs.SetInt("ClickRateCount", 3);
        EndGame(10);
        Assert.False(Layer.gameOver.rate.activeSelf);
        EndGame(10);
        Assert.True(Layer.gameOver.rate.activeSelf);
        Assert.Equal((0, 1), (PlayerPrefs.GetInt("ClickRateCount"), PlayerPrefs.GetInt("ClickRateCountTotal")));
        Do("click rate_later");
        Assert.False(Layer.gameOver.rate.activeSelf);
        PlayerPrefs.SetInt("ClickRateCount", 4);
        // With the total already at 2, the prompt stays hidden even on a fifth game.
        PlayerPrefs.SetInt("ClickRateCountTotal", 2);
        EndGame(10);
        Assert.False(Layer.gameOver.rate.activeSelf);
    }

    [Fact]
    public void RatingOpensTheStoreAndStopsThePrompt()
    {
        PlayerPrefs.SetInt("ClickRateCount", 4);
        EndGame(10);
        Do("click rate_now");
        Assert.Contains("open: https://play.google.com/", output.ToString());
        // The ClickRate key set by rate_now stops later prompts.
        Assert.True(PlayerPrefs.HasKey("ClickRate"));
        PlayerPrefs.SetInt("ClickRateCount", 4);
        EndGame(10);
        Assert.False(Layer.gameOver.rate.activeSelf);
    }
}
