/*
 * Plays the game screen from the home screen through Player commands and checks BlockLayer,
 * PlayerPrefs and the printed sound, scene, open and ad lines. Most tests first save a board,
 * score and tray with SaveGame, whose slots sit at x = -2, 0 and 2. Board strings list rows 0 to
 * 7, with '#' for a taken cell. Timed steps depend on waits long enough for the opening, landing,
 * panels and scene loads.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game screen's jobs, played from the home screen.</summary>
public class GameScreenTests : GameTest
{
    [Fact]
    public void PlayOpensTheGameWithThreePiecesInTheTray()
    {
        // Half a second in, the opening still holds the game paused. Two seconds later GameScreen
        // has loaded and play is open.
        Do("click play", "wait 0.5");
        Assert.True(Layer.isPause);
        Do("wait 2");
        Assert.Contains("scene: GameScreen", output.ToString());
        Assert.False(Layer.isPause);
        Assert.False(Layer.close.activeSelf);
        Assert.Equal(3, Layer.blocks.Count(b => b.gameObject.activeInHierarchy));
        Assert.Equal(new[] { -2f, 0f, 2f }, Layer.blocks.Select(b => b.transform.position.x));
    }

    [Fact]
    public void APieceThatDoesNotFitSnapsBackAndAnEmptyTrayRefills()
    {
        SaveGame(Empty, 0, 0, 1, 4);
        Play();
        BlockNew line = Layer.blocks[2];
        // The three-cell line (id 4) at column 6 would reach column 8, off the board. So it goes
        // back to its slot at x = 2, at tray scale, with the put2 sound.
        Drag(line, 0, 6);
        Assert.Equal(new Vector3(2f, Scenes.TrayY, -2f), line.transform.position);
        Assert.Equal(Data.scale_bottom, line.transform.localScale.x);
        Assert.Contains("sound: put2", output.ToString());
        // Trace: id 4 fills row 0, columns 5–7. Id 0 fills (1, 0). Id 1, now first, fills (2, 0)
        // and (2, 1). Six cells give a score of 6, and the emptied tray refills to three.
        Drag(line, 0, 5);
        Drag(Layer.blocks[0], 1, 0);
        Drag(Layer.blocks[0], 2, 0);
        Assert.Equal(".....###/#......./##....../......../......../......../......../........", Board());
        Assert.Equal(3, Layer.blocks.Count);
        Assert.Equal(6, PlayerPrefs.GetInt("Score_cur"));
    }

    [Fact]
    public void APieceTouchedAgainWhileLandingLandsOnce()
    {
        SaveGame(Empty, 0, 0, 1, 4);
        Play();
        BlockNew single = Layer.blocks[0];
        // The 0.05 s wait drags the piece again while it is still landing; the board and tray
        // afterwards show a single placement at (7, 0).
        Drag(single, 7, 0, "wait 0.05");
        Drag(single, 0, 7);
        Assert.Equal("......../......../......../......../......../......../......../#.......", Board());
        Assert.Equal(new[] { 1, 4 }, Layer.blocks.Select(b => b.id));
    }

    [Fact]
    public void FullRowsAndColumnsClearWithTheComboScoreEffectAndSound()
    {
        // Column 0 lacks only row 7, and row 7 lacks only column 0. So the single cell completes
        // one row and one column: 1 for the cell plus 202 for the lines.
        SaveGame(new[] { "#.......", "#.......", "#.......", "#.......", "#.......", "#.......", "#.......", ".#######" }, 0, 0);
        Play();
        Drag(Layer.blocks[0], 7, 0);
        Assert.Equal(string.Join("/", Empty), Board());
        Assert.Equal(1 + 202, PlayerPrefs.GetInt("Score_cur"));
        Assert.Contains("sound: erase", output.ToString());
        Assert.Contains("sound: sound_good", output.ToString());
    }
}

public class GameScreenJobTests : GameTest
{
    [Fact]
    public void TheOnlyPlaceForTheOnlyPieceThatFitsIsHinted()
    {
        // Only (7, 6) is free, so only the single cell fits, and in one place. The hint is
        // expected at that cell's effect position, 0.1 lower in z.
        string[] oneHole = Enumerable.Repeat("########", 7).Append("######.#").ToArray();
        SaveGame(oneHole, 0, 0);
        Play();
        GameObject hint = Engine.Find("suggest_cell");
        Assert.Equal(Layer.effects[7, 6].transform.position - new Vector3(0f, 0f, 0.1f), hint.transform.position);
    }

    [Fact]
    public void AQuitGameIsRestoredAtTheNextStart()
    {
        SaveGame(Empty, 10, 0, 1, 4);
        Play();
        Drag(Layer.blocks[0], 7, 0);
        // The quit command runs Application.Quit, which saves PlayerPrefs; the next run must bring
        // back the board, tray and score 10 + 1.
        Do("quit");
        Restart();
        Play();
        Assert.Equal("......../......../......../......../......../......../......../#.......", Board());
        Assert.Equal(new[] { 1, 4 }, Layer.blocks.Select(b => b.id));
        Assert.Equal("11", Layer.Txtscore.text);
    }

    [Fact]
    public void WhenNoPieceFitsTheGameEndsAndKeepsTheBestScore()
    {
        PlayerPrefs.SetInt("BEST", 50);
        SaveGame(Sparse, 100, 0, 3, 3);
        // Trace: the single cell at (0, 0) makes 101 and leaves only 3×3 pieces, which Sparse
        // never fits. So the game ends at once and the saved game is dropped. 101 beats the kept
        // 50, so the new-best panel shows for a while before game over.
        Play();
        Drag(Layer.blocks[0], 0, 0);
        Assert.Contains("sound: over", output.ToString());
        Assert.False(PlayerPrefs.HasKey("Score_cur"));
        Do("wait 3");
        Assert.True(Layer.highScoreObject.activeSelf);
        Assert.False(Layer.gameOver.gameObject.activeSelf);
        Assert.Equal(101, PlayerPrefs.GetInt("BEST"));
        Assert.Contains("sound: newbest", output.ToString());
        Do("wait 6");
        Assert.False(Layer.highScoreObject.activeSelf);
        Assert.True(Layer.gameOver.gameObject.activeSelf);
        Assert.False(Layer.gameOver.rate.activeSelf);
        Do("click over_facebook");
        Assert.Contains("open: https://www.facebook.com/", output.ToString());
        Do("click over_ranking");
        Assert.True(Layer.leaderBoard.gameObject.activeSelf);
        Do("click over_home", "wait 3");
        // Two GameScreen loads: one from play, one after over_home.
        Assert.Equal(2, output.ToString().Split("scene: GameScreen").Length - 1);
    }

    [Fact]
    public void WatchingTheVideoRevivesOnceAGame()
    {
        // At 2000 the end offers the video and pauses with cicle_chicken nearly full. Watching it
        // is expected to give back the board shown, and the next end offers nothing.
        SaveGame(Sparse, 2000, 0, 3, 3);
        Play();
        Drag(Layer.blocks[0], 0, 0);
        Assert.True(Layer.viewVideo.activeSelf);
        Assert.True(Layer.isPause);
        Assert.True(Layer.cicle_chicken.fillAmount > 0.9f);
        Do("click watch_video");
        Assert.False(Layer.viewVideo.activeSelf);
        Assert.Equal("....####/....####/....####/.....###/####..##/#####..#/######../.######.", Board());
        Do("wait 1");
        Drag(Layer.blocks[0], 0, 0);
        Assert.False(Layer.viewVideo.activeSelf);
        Assert.Contains("sound: over", output.ToString());
    }

    [Fact]
    public void ReplayStartsANewGameWithoutTheOpening()
    {
        SaveGame(Empty, 10, 0, 1, 4);
        Play();
        // Replay skips the opening: after two seconds close is hidden and play is not paused. The
        // board is empty with three new pieces, and the saved game is gone.
        Do("click replay", "wait 2");
        Assert.True(Data.is_replay);
        Assert.False(Layer.close.activeSelf);
        Assert.False(Layer.isPause);
        Assert.Equal(string.Join("/", Empty), Board());
        Assert.Equal(3, Layer.blocks.Count);
        Assert.False(PlayerPrefs.HasKey("Score_cur"));
    }

    [Fact]
    public void TheSoundButtonPausesAndResumesTheMusicAndIsKept()
    {
        Play();
        Do("click sound");
        Assert.False(Layer.bgMusic.isPlaying);
        Assert.Equal("music0", Layer.image_button_sound.sprite.name);
        // Restart sets SettingLayer.isAudio back to true, so music staying off must come from the
        // setting the click kept in PlayerPrefs.
        Restart();
        Play();
        Assert.False(Layer.bgMusic.isPlaying);
        Do("click sound");
        Assert.True(Layer.bgMusic.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt(Data.key_sound));
    }
}

public class PauseLayerTests : GameTest
{
    SettingLayer Setting
    {
        get { return Engine.Find("SettingLayer").GetComponent<SettingLayer>(); }
    }

    [Fact]
    public void ThePauseLayerResumesShowsTheRankingTogglesSoundOpensThePageAndCloses()
    {
        Play();
        Do("click pause");
        // Held while the panel is open, so its state can be read after it closes.
        SettingLayer setting = Setting;
        Do("click setting_sound");
        Assert.False(SettingLayer.isAudio);
        Assert.False(Layer.bgMusic.isPlaying);
        Do("click setting_social", "wait 0.5");
        Assert.Contains("open: https://www.facebook.com/", output.ToString());
        Do("click setting_resume", "wait 0.5");
        Assert.False(setting.gameObject.activeSelf);
        Assert.False(Layer.isPause);
        Do("click pause", "click setting_ranking", "wait 0.5");
        Assert.True(Layer.leaderBoard.gameObject.activeSelf);
        Do("click pause", "key Escape", "wait 0.5");
        Assert.False(setting.gameObject.activeSelf);
    }

    [Fact]
    public void RestartFromThePauseLayerDropsTheSavedGame()
    {
        SaveGame(Empty, 10, 0, 1, 4);
        Play();
        // Restarting from pause prints a video ad and drops the saved game; three seconds on,
        // GameScreen loads again with a full tray.
        Do("click pause", "click setting_restart", "wait 0.5");
        Assert.Contains("ad: video", output.ToString());
        Assert.False(PlayerPrefs.HasKey("Score_cur"));
        Do("wait 3");
        Assert.Equal(2, output.ToString().Split("scene: GameScreen").Length - 1);
        Assert.Equal(3, Layer.blocks.Count);
    }
}

public class CameraSpinnerParticleTests : GameTest
{
    [Fact]
    public void TheCameraLetterboxesToNineBySixteen()
    {
        // Trace: 9:16 at 1080 wide needs 1920 of the 2400 height, a height of 0.8 with bars of 0.1
        // above and below. The rect is copied before the screen is set back.
        Engine.SetScreen(1080, 2400);
        Restart();
        Do("wait 0.1");
        Rect rect = Camera.main.rect;
        Engine.SetScreen(1080, 1920);
        Assert.Equal((0f, 1f), (rect.x, rect.width));
        Assert.Equal(0.1f, rect.y, 4);
        Assert.Equal(0.8f, rect.height, 4);
    }

    [Fact]
    public void TheLoadingSpinnerTurns()
    {
        Play();
        Layer.leaderBoard.gameObject.SetActive(true);
        Layer.leaderBoard.loadingObject.SetActive(true);
        Do("wait 1");
        // One second brings the spinner to 180 degrees, a turn rate of 180 degrees a second.
        Assert.Equal(180f, Layer.leaderBoard.loadingObject.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void AParticleCollisionSwitchesCollisionsOffForHalfASecond()
    {
        SaveGame(Empty.Take(7).Append(".#######").ToArray(), 0, 0);
        Play();
        // Completing row 7 clears it and produces woodcubeparticle. One collision turns its
        // collisions off, still off at 0.4 s and back on by 0.6 s.
        Drag(Layer.blocks[0], 7, 0);
        ParticleSystem particle = Engine.Find("woodcubeparticle").GetComponent<ParticleSystem>();
        Engine.Collide(particle, Layer.gameObject);
        Assert.False(particle.collision.enabled);
        Do("wait 0.4");
        Assert.False(particle.collision.enabled);
        Do("wait 0.2");
        Assert.True(particle.collision.enabled);
    }
}
