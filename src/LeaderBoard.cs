/*
 * Shows an online leaderboard panel with all-time, day and week views. Show slides the panel in
 * and starts the all-time request. PKButton_Clicked starts the day or week request and switches
 * which view object and tab highlight are active. Each request coroutine builds a GET URL from the
 * stored "BEST" score, the device identifier and the player name. When the response arrives, the
 * coroutine hides the loading object and either shows the notification object on error or passes
 * the text to that view's parser. Each parser keeps the larger of the server score and the local
 * best, then fills its HiScore array: index 0 holds the local player and the following rows hold
 * other players.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LeaderBoard : MonoBehaviour
{
    public GameObject btns;
    public HiScore[] hiScores;
    public HiScore[] hiScoresDay;
    public HiScore[] hiScoresWeek;
    public Button[] btn;
    public Sprite spr;
    /// <summary>
    /// Multiplies the score sent by the all-time request and divides the scores it receives; Awake
    /// sets it to 1, so a best of 250 goes out as 250 and a returned 300 stays 300.
    /// </summary>
    private int numCoefficient;
    private string gameName;
    public string link = "http://203.0.113.1/leaderboard/inapp/public/";
    /// <summary>
    /// Endpoint names are appended to link, one per view: all-time, day and week.
    /// </summary>
    private readonly string get_send_score = "get_send_score";
    private readonly string get_send_score_day = "get_send_score_day";
    private readonly string get_send_score_week = "get_send_score_week";
    public GameObject loadingObject;

    public GameObject day;
    public GameObject week;
    public GameObject all;
    public GameObject noti;
    /// <summary>
    /// Stays null unless addLeaderBoardListener is called; only the rename button uses it, and it
    /// checks for null first.
    /// </summary>
    private ILeaderBoardListener leaderBoardListener;

    public void addLeaderBoardListener(ILeaderBoardListener leaderBoardListener)
    {
        this.leaderBoardListener = leaderBoardListener;
    }

    private void Awake()
    {
        // Set before any request runs, because every URL embeds gameName and the all-time score
        // uses numCoefficient.
        gameName = "BlockWood3D";
        numCoefficient = 1;
    }

    void Start()
    {
    }

    public void Show()
    {
        TestAdmob.instance.ShowInterstitial();
        TestAdmob.instance.HideBaner();
        // Buttons move to y = -3.5. Row i takes i * 0.1s to reach x = 0, so row 1 lands at 0.1s
        // and row 7 at 0.7s, giving a staggered entry; row 0 takes 0.7s and arrives with the last
        // row.
        btns.transform.DOMoveY(-0.7f * 5, 0.3f);
        for (var i = 1; i <= 7; i++) hiScores[i].gameObject.transform.DOMoveX(0, i * 0.1f);

        hiScores[0].gameObject.transform.DOMoveX(0, 0.7f);
        // The panel is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive GameObject.
        gameObject.SetActive(true);
        loadingObject.SetActive(true);
        StartCoroutine(SendGETRequest());
    }

    void Update()
    {
        // Update runs only while the panel is active, so Escape closes the leaderboard only when
        // it is showing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide(true);
        }
    }
    public void Hide(bool isPause)
    {
        TestAdmob.instance.ShowBaner();
        btns.transform.DOMoveY(-0.7f * 10, 0.3f);
        // Even rows slide right to x = 7 and odd rows slide left to x = -7, each over i * 0.1s.
        // Row 0 moves instantly and row 7 takes 0.7s, so the 0.7s deactivation below waits for the
        // slowest tween.
        for (var i = 0; i <= 7; i++)
            if (i % 2 == 0)
                hiScores[i].gameObject.transform.DOMoveX(0.7f * 10, i * 0.1f);
            else
                hiScores[i].gameObject.transform.DOMoveX(-0.7f * 10, i * 0.1f);
        DOVirtual.DelayedCall(0.7f, () => { gameObject.SetActive(false); });
    }

    private IEnumerator SendGETRequest()
    {
        // Only the player name is URL-escaped; the score, device identifier and fixed mode
        // "Normal" are appended as they are.
        var score = PlayerPrefs.GetInt("BEST") * numCoefficient;
        var imei = SystemInfo.deviceUniqueIdentifier;
        var gameMode = "Normal";
        var playerName = PlayerPrefs.GetString("Name");
        var url = link + get_send_score + "?ime=" + imei + "&name_game=" + gameName + "&mode_game=" + gameMode +
                  "&score=" + score + "&player_name=" + WWW.EscapeURL(playerName);
        var www = new WWW(url);
        // Suspends until the download finishes; after that the loading object is hidden whether
        // the request failed or succeeded.
        yield return www;
        loadingObject.SetActive(false);
        // On error only the notification appears, and the rows keep whatever they showed before.
        if (www.error != null)
        {
            noti.SetActive(true);
        }
        else
        {
            RequestSuccess(www.text, score);
        }
    }

    /// <summary>
    /// Expects current_position, score and a pre_player array. With a local best of 120, a server
    /// score of 150 is saved to "BEST" and shown in row 0; a server score of 100 leaves the
    /// preference alone and row 0 shows 120.
    /// </summary>
    private void RequestSuccess(string text, int m_score)
    {
        var data = JSON.Parse(text);
        var current_position = data["current_position"].AsInt;
        var score = data["score"].AsInt / numCoefficient;
        var playerName = PlayerPrefs.GetString("Name");
        if (score > m_score)
        {
            PlayerPrefs.SetInt("BEST", score);
            PlayerPrefs.Save();
        }
        else
        {
            score = m_score;
        }

        hiScores[0].gameObject.SetActive(true);
        hiScores[0].setStt(current_position);
        hiScores[0].setName(playerName);
        hiScores[0].setScore(score);
        // Gives the row at the player's own position the highlight sprite, so position 3 marks
        // hiScores[3]; positions 8 and above get no highlight.
        if (current_position < 8) hiScores[current_position].GetComponent<Image>().sprite = spr;

        var pre_player = data["pre_player"];
        // Fills rows 1 upward in array order, so hiScores needs at least pre_player.Count + 1
        // entries. These rows get a name and score but no rank, and rows past the count are left
        // as they were.
        for (var i = 0; i < pre_player.Count; i++)
        {
            var p = pre_player[i];
            var p_score = p["score"].AsInt / numCoefficient;
            var p_playerName = p["player_name"].Value;
            hiScores[i + 1].gameObject.SetActive(true);
            hiScores[i + 1].setName(p_playerName);
            hiScores[i + 1].setScore(p_score);
        }
    }

    private IEnumerator SendGETRequestDay()
    {
        // Unlike the all-time request, this score is sent without numCoefficient, and the URL is
        // logged.
        var score = PlayerPrefs.GetInt("BEST");
        var imei = SystemInfo.deviceUniqueIdentifier;
        var playerName = PlayerPrefs.GetString("Name");
        var url = link + get_send_score_day + "?imei=" + imei + "&name=" + WWW.EscapeURL(playerName) + "&score=" + score + "&id_game=" +
                  gameName;
        var www = new WWW(url);
        Debug.Log(url);
        yield return www;
        loadingObject.SetActive(false);
        if (www.error != null)
        {
            noti.SetActive(true);
            Debug.Log(www.text + "error");

        }
        else
        {
            RequestSuccessDay(www.text, score);
            Debug.Log(www.text);
        }
    }
    private void RequestSuccessDay(string text, int m_score)
    {
        var data = JSON.Parse(text);

        // The player's own entry is the first element of the "me" array.
        var me = data["me"];
        var current_position = me[0]["position"].AsInt;
        var score = me[0]["score"].AsInt;

        var playerName = PlayerPrefs.GetString("Name");
        if (score > m_score)
        {
            PlayerPrefs.SetInt("BEST", score);
            PlayerPrefs.Save();
        }
        else
        {
            score = m_score;
        }

        hiScoresDay[0].gameObject.SetActive(true);
        hiScoresDay[0].setStt(current_position);
        hiScoresDay[0].setName(playerName);
        hiScoresDay[0].setScore(score);

        var top_ten = data["top_ten"];
        // Reads exactly seven top_ten entries into rows 1–7 with ranks 1–7, whatever the array's
        // length.
        for (var i = 0; i < 7; i++)
        {
            var p = top_ten[i];
            var p_score = p["score"].AsInt;
            var p_playerName = p["name"].Value;
            hiScoresDay[i + 1].gameObject.SetActive(true);
            hiScoresDay[i + 1].setStt(i + 1);
            hiScoresDay[i + 1].setName(p_playerName);
            hiScoresDay[i + 1].setScore(0);
            hiScoresDay[i + 1].setScore(p_score);
        }
    }
    private IEnumerator SendGETRequestWeek()
    {
        var score = PlayerPrefs.GetInt("BEST");
        var imei = SystemInfo.deviceUniqueIdentifier;
        var playerName = PlayerPrefs.GetString("Name");
        // Same query layout as the day request, only the endpoint differs.
        var url = link + get_send_score_week + "?imei=" + imei + "&name=" + WWW.EscapeURL(playerName) + "&score="
            + score + "&id_game=" + gameName;
        var www = new WWW(url);
        yield return www;
        loadingObject.SetActive(false);
        if (www.error != null)
        {
            noti.SetActive(true);
            Debug.Log(www.text + "error");
        }
        else
        {
            RequestSuccessWeek(www.text, score);
            Debug.Log(www.text);
        }
    }
    private void RequestSuccessWeek(string text, int m_score)
    {
        // Takes position and score from top-level fields like the all-time response, but takes the
        // list from top_ten like the day response.
        var data = JSON.Parse(text);
        var current_position = data["current_position"].AsInt;
        var score = data["score"].AsInt;
        var playerName = PlayerPrefs.GetString("Name");
        if (score > m_score)
        {
            PlayerPrefs.SetInt("BEST", score);
            PlayerPrefs.Save();
        }
        else
        {
            score = m_score;
        }
        hiScoresWeek[0].gameObject.SetActive(true);
        hiScoresWeek[0].setStt(current_position);
        hiScoresWeek[0].setName(playerName);
        hiScoresWeek[0].setScore(score);

        var pre_player = data["top_ten"];
        for (var i = 0; i < 7; i++)
        {
            var p = pre_player[i];
            var p_score = p["score"].AsInt;
            var p_playerName = p["name"].Value;
            hiScoresWeek[i + 1].gameObject.SetActive(true);
            hiScoresWeek[i + 1].setStt(i + 1);
            hiScoresWeek[i + 1].setName(p_playerName);
            hiScoresWeek[i + 1].setScore(p_score);
        }
    }
    /// <summary>
    /// Index 0 hides the panel and asks the listener to rename, 1 closes, 2 to 4 load the day, week
    /// and all-time views, and 5 dismisses the error notification. In cases 2 to 4, btn[0], btn[1]
    /// and btn[2] are the day, week and all-time tabs, and exactly one of them is highlighted.
    /// </summary>
    public void PKButton_Clicked(int buttonIndex)
    {
        switch (buttonIndex)
        {
            case 0:
                SoundManager.PlaySound("btn");
                Hide(false);
                if (leaderBoardListener != null)
                {
                    leaderBoardListener.LeaderBoard_Rename();
                }
                break;
            case 1:
                SoundManager.PlaySound("btn");
                Hide(true);
                break;
            case 2:
                // Activated first so the coroutine can start; the loading object stays up until
                // the response arrives.
                gameObject.SetActive(true);
                loadingObject.SetActive(true);
                StartCoroutine(SendGETRequestDay());
                btn[0].GetComponent<btnHigSprite>().changeSpr(true);
                btn[1].GetComponent<btnHigSprite>().changeSpr(false);
                btn[2].GetComponent<btnHigSprite>().changeSpr(false);
                day.SetActive(true);
                week.SetActive(false);
                all.SetActive(false);
                break;
            case 3:
                gameObject.SetActive(true);
                loadingObject.SetActive(true);
                StartCoroutine(SendGETRequestWeek());
                day.SetActive(false);
                week.SetActive(true);
                all.SetActive(false);
                btn[0].GetComponent<btnHigSprite>().changeSpr(false);
                btn[1].GetComponent<btnHigSprite>().changeSpr(true);
                btn[2].GetComponent<btnHigSprite>().changeSpr(false);
                break;
            case 4:
                gameObject.SetActive(true);
                loadingObject.SetActive(true);
                StartCoroutine(SendGETRequest());
                day.SetActive(false);
                week.SetActive(false);
                all.SetActive(true);
                btn[0].GetComponent<btnHigSprite>().changeSpr(false);
                btn[1].GetComponent<btnHigSprite>().changeSpr(false);
                btn[2].GetComponent<btnHigSprite>().changeSpr(true);
                break;
            case 5:
                noti.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Implemented by whatever handles renaming; it is called after the panel starts hiding.
    /// </summary>
    public interface ILeaderBoardListener {
        void LeaderBoard_Rename();

    }
}
