/*
 * Checks the leaderboard panel against a LeaderboardServer on the shared port; the field starts
 * one for each test, and Dispose stops it before GameTest's own clean-up. Other players are added
 * by sending a score straight to the server. On the panel, row 0 holds the player's own rank and
 * best, and the list starts at index 1. The offline case runs with no server; HomeTests covers the
 * home screen's settings, Escape, share, rate and notice.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The leaderboard, on the server stand-in as the example starts it.</summary>
public class LeaderboardTests : GameTest
{
    readonly LeaderboardServer server = new LeaderboardServer(Port);

    public override void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }

    static LeaderBoard Panel
    {
        get { return Engine.Find("LeaderBoard").GetComponent<LeaderBoard>(); }
    }

    static void OtherPlayer(string name, int score)
    {
        // Sends a score as another device, ime=other, and the request must come back without
        // error.
        Assert.Null(new WWW("http://127.0.0.1:" + Port + "/leaderboard/inapp/public/get_send_score?ime=other&name_game=BlockWood3D&mode_game=Normal&score=" + score + "&player_name=" + name).error);
    }

    [Fact]
    public void TheHomeScreenShowsTheRowsThePlayersRankAndHighlightsIt()
    {
        // Trace: Ann has 900 and the player 300, so row 0 shows rank 2 and 300. Ann is at index 1,
        // and the player at index 2 carries the highlight sprite.
        OtherPlayer("Ann", 900);
        PlayerPrefs.SetInt("BEST", 300);
        Do("click ranking", "wait 1");
        LeaderBoard board = Panel;
        Assert.Equal(("2", "300"), (board.hiScores[0].txtStt.text, board.hiScores[0].txtScore.text));
        Assert.Equal(PlayerPrefs.GetString("Name"), board.hiScores[0].txtName.text);
        Assert.Equal(("Ann", "900"), (board.hiScores[1].txtName.text, board.hiScores[1].txtScore.text));
        Assert.Equal(PlayerPrefs.GetString("Name"), board.hiScores[2].txtName.text);
        Assert.Same(board.spr, board.hiScores[2].GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.False(board.loadingObject.activeSelf);
    }

    [Fact]
    public void ThePauseLayerOpensItAndItsTabsSwitchAndLightUp()
    {
        Play();
        Do("click pause", "click setting_ranking", "wait 1");
        LeaderBoard board = Panel;
        // With only this player listed for the day, row 0 and the first list row both show rank 1.
        // Each tab shows its own list and lights only its own button.
        Do("click tab_day", "wait 0.1");
        Assert.Equal((true, false, false), (board.day.activeSelf, board.week.activeSelf, board.all.activeSelf));
        Assert.Equal("tab_day_on", board.btn[0].GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal(("1", "1"), (board.hiScoresDay[0].txtStt.text, board.hiScoresDay[1].txtStt.text));
        Assert.Equal(PlayerPrefs.GetString("Name"), board.hiScoresDay[1].txtName.text);
        Do("click tab_week", "wait 0.1");
        Assert.Equal((false, true, false), (board.day.activeSelf, board.week.activeSelf, board.all.activeSelf));
        Assert.Equal(("tab_day_off", "tab_week_on"), (board.btn[0].GetComponent<UnityEngine.UI.Image>().sprite.name, board.btn[1].GetComponent<UnityEngine.UI.Image>().sprite.name));
        Assert.Equal(PlayerPrefs.GetString("Name"), board.hiScoresWeek[1].txtName.text);
        Do("click tab_all", "wait 0.1");
        Assert.True(board.all.activeSelf);
        Do("click leaderboard_close", "wait 1");
        Assert.False(board.gameObject.activeSelf);
        Do("click ranking");
        // Escape also closes the board when it was opened from the pause layer.
        Do("click pause", "click setting_ranking", "wait 1", "key Escape", "wait 1");
        Assert.False(board.gameObject.activeSelf);
    }

    [Fact]
    public void RenameStoresTheTypedNameAndReloadsTheOpenBoardAndCancelLeavesIt()
    {
        // The name holds a space and '&', characters a query string must escape. After name_ok it
        // is stored and shown in row 0 and in the list.
        Do("click ranking", "wait 1", "click rename", "type name_input Zed & Co", "click name_ok");
        Assert.Equal("Zed & Co", PlayerPrefs.GetString("Name"));
        Assert.Equal(("Zed & Co", "Zed & Co"), (Panel.hiScores[0].txtName.text, Panel.hiScores[1].txtName.text));
        Do("wait 1", "click ranking", "wait 1", "click rename", "wait 1");
        Assert.True(Engine.Find("NameEntry"));
        // Cancel closes the entry and leaves the stored name as it was.
        Do("type name_input Max", "click name_cancel");
        Assert.False(Engine.Find("NameEntry"));
        Assert.Equal("Zed & Co", PlayerPrefs.GetString("Name"));
    }

    [Fact]
    public void AnEmptyNameBecomesAPlayerNumber()
    {
        // With no name stored, the first run is expected to make one from a number between 100 and
        // 1999.
        Do("wait 0.1");
        Match name = Regex.Match(PlayerPrefs.GetString("Name"), "^Player([0-9]+)$");
        Assert.InRange(int.Parse(name.Groups[1].Value), 100, 1999);
    }
}

public class OfflineLeaderboardTests : GameTest
{
    [Fact]
    public void WithTheServerUnreachableTheSpinnerStopsAndTheNoticeShowsUntilDismissed()
    {
        // No server runs here, so the request fails: the spinner goes, and the notice stays until
        // closed, leaving the panel open.
        Do("click ranking", "wait 0.5");
        Assert.False(Engine.Find("loading"));
        Assert.True(Engine.Find("noti"));
        Do("click noti_close");
        Assert.False(Engine.Find("noti"));
        Assert.True(Engine.Find("LeaderBoard"));
    }
}

public class HomeTests : GameTest
{
    [Fact]
    public void TheSettingsPanelResumesShowsTheRankingTogglesTheMusicAndOpensThePage()
    {
        Do("wait 0.1");
        Home home = Engine.Find("Home").GetComponent<Home>();
        Do("click settings");
        Assert.True(home.settingLayer.gameObject.activeSelf);
        Do("click setting_sound");
        Assert.False(home.bgMusic.isPlaying);
        Do("click setting_sound");
        Assert.True(home.bgMusic.isPlaying);
        Do("click setting_social", "wait 0.5");
        Assert.Contains("open: https://www.facebook.com/", output.ToString());
        Do("click setting_resume", "wait 0.5");
        Assert.False(home.settingLayer.gameObject.activeSelf);
        Do("click settings", "click setting_ranking", "wait 0.5");
        Assert.True(home.leaderBoard.gameObject.activeSelf);
    }

    [Fact]
    public void EscapeClosesTheSettingsPanelOrTheLeaderboardElseQuits()
    {
        // Escape closes an open panel first and quits only when none is open; Engine.quit stays
        // false after the first two.
        Do("click settings", "key Escape", "wait 0.5");
        Assert.False(Engine.Find("SettingLayer"));
        Assert.False(Engine.quit);
        Do("click ranking", "wait 1", "key Escape", "wait 1");
        Assert.False(Engine.Find("LeaderBoard"));
        Assert.False(Engine.quit);
        Do("key Escape");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ShareAndRateOpenTheirPages()
    {
        Do("click share", "click rate");
        Assert.Contains("open: https://www.facebook.com/", output.ToString());
        Assert.Contains("open: https://play.google.com/", output.ToString());
    }

    [Fact]
    public void TheNoticeShowsAndItsButtonRemovesIt()
    {
        Notice.show();
        Do("wait 0.1");
        Assert.True(Engine.Find("Notice"));
        // A press and release at (0, -1) hits the notice's button.
        Do("down 0 -1", "up");
        Assert.False(Engine.Find("Notice"));
    }
}
