/*
 * Game-over panel: show displays it and counts the score and best values up over two seconds
 * through properties that also update their text fields. OnClick handles its buttons, and Start
 * decides whether to show the rating prompt. The leaderboard button works only after a listener
 * has been registered through addGameOverListener.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
public class GameOver : MonoBehaviour
{
    public Text Txtscore, TxtHigh;
    public Sprite[] audioSprites;

    public GameObject rate;
   

    private IGameOverListener gameOverListener;

    public void addGameOverListener(IGameOverListener gameOverListener)
    {
        this.gameOverListener = gameOverListener;
    }

    void Start()
    {
        // Counts panel starts; the prompt appears when the count is exactly 5, the rate button was
        // never pressed and the prompt has been shown fewer than two times, after which the count
        // restarts at 0.
        PlayerPrefs.SetInt("ClickRateCount", PlayerPrefs.GetInt("ClickRateCount") + 1);
        if (!PlayerPrefs.HasKey("ClickRate") && PlayerPrefs.GetInt("ClickRateCount") == 5 && PlayerPrefs.GetInt("ClickRateCountTotal") < 2)
        {
            PlayerPrefs.SetInt("ClickRateCountTotal", PlayerPrefs.GetInt("ClickRateCountTotal") + 1);
            rate.SetActive(true);
            PlayerPrefs.SetInt("ClickRateCount", 0);
            PlayerPrefs.Save();
        }
    }

    private int numScore = 0;

    public int NumberScore
    {
        get { return numScore; }
        set
        {
            numScore = value;
            Txtscore.text = numScore.ToString();
        }
    }

    private int numBest = 0;

    public int NumberBest
    {
        get { return numBest; }
        set
        {
            numBest = value;
            TxtHigh.text = numBest.ToString();
        }
    }

    public void show(int score, int best)
    {
        gameObject.SetActive(true);

       
       
        // Tweens from the current value, so a second show counts on from the last numbers rather
        // than from 0.
        DOTween.To(() => NumberScore, x => NumberScore = x, score, 2);
        DOTween.To(() => NumberBest, x => NumberBest = x, best, 2);
    }
    void StartActions()
    {
    }
    public interface IGameOverListener
    {
        void GameOver_ShowLeaderBoard();
    }
    public void OnClick(int buttonIndex)
    {
        SoundManager.PlaySound("btn");
        switch (buttonIndex)
        {
            case 0: // home
                SceneManager.LoadScene("GameScreen");
                break;
            case 1: // leaderboard
                if (gameOverListener != null)
                {
                    gameOverListener.GameOver_ShowLeaderBoard();
                }
                break;
            case 2: // close rate
                rate.SetActive(false);
                break;
            case 3:
                
                break;
            case 4: // fb
                Application.OpenURL("https://www.facebook.com/ExampleGameStudio/?fref=ts");
                break;
            case 5: // rate
                // Setting ClickRate stops the prompt from appearing again.
                PlayerPrefs.SetInt("ClickRate", 1);
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.blockcube3d");
                break;
        }
    }
}
