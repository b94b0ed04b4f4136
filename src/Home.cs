/*
 * Runs the home screen. Start registers this object as listener for the input field, settings
 * layer and leaderboard, makes sure a player name is saved, switches the logo animation and starts
 * the background music when audio is on. The callbacks below pass button presses between those
 * panels. Settings opens the leaderboard, the leaderboard's rename opens the input field, and
 * confirming the input field saves the name under "Name" in PlayerPrefs. Play loads the game
 * scene, and Escape closes the settings layer or quits.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Home : MonoBehaviour, SettingLayer.ISettingLayerListener, BInputField.IBInputFieldListener, LeaderBoard.ILeaderBoardListener
{
    public GameObject btnPlay;
    public GameObject logo;
    public GameObject play;
    public SettingLayer settingLayer;
    public LeaderBoard leaderBoard;
    public BInputField bInputField;
    public AudioSource bgMusic;

    /// <summary>
    /// Set by the first Home whose Start runs; any later Home destroys its own GameObject.
    /// </summary>
    public static Home instance;

    void Start()
    {
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        Screen.fullScreen = false;

        bInputField.addInputFieldListener(this);
        settingLayer.setSettingLayerListener(this);

        // Stores the current name, or an empty string if none was saved, so the key always exists.
        PlayerPrefs.SetString("Name", PlayerPrefs.GetString("Name", string.Empty));

        // The true argument runs the half-second delay on unscaled time, so a changed time scale
        // does not hold back the logo switch.
        DOVirtual.DelayedCall(0.5f, delegate
        {
            logo.GetComponent<SkeletonAnimation>().AnimationName = "name2";
        }, true);

        if (PlayerPrefs.GetString("Name") == string.Empty)
        {
            // Integer Random.Range excludes its upper bound, so names run from Player100 to
            // Player1999, e.g. Player742.
            PlayerPrefs.SetString("Name", "Player" + UnityEngine.Random.Range(100, 2000));
            PlayerPrefs.Save();
        }

        if (SettingLayer.isAudio)
        {
            bgMusic.Play();
        }

        leaderBoard.addLeaderBoardListener(this);

    }

    public void SettingLayer_Play()
    {
        settingLayer.gameObject.SetActive(false);
    }

    /// <summary>
    /// The button index is ignored; every index opens the settings layer.
    /// </summary>
    public void PKButton_Clicked(int buttonIndex)
    {
        settingLayer.show(0f);
    }

    void Update()
    {
        // Back closes the settings layer if it is open and quits only when nothing is open. The
        // leaderboard closes itself.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (settingLayer.gameObject.activeSelf)
            {
                settingLayer.gameObject.SetActive(false);
            }
            else if (!leaderBoard.gameObject.activeSelf)
            {
                Application.Quit();
            }
        }
    }

    public void SettingLayer_ChangeAudioSetting(bool isEnabled)
    {
        if (isEnabled)
        {
            bgMusic.Play();
        }
        else
        {
            if (bgMusic.isPlaying)
            {
                bgMusic.Pause();
            }
        }
    }

    public void SettingLayer_ShowLeaderBoard()
    {
        SoundManager.PlaySound("btn");
        leaderBoard.Show();
    }

    public void GameOver_ShowLeaderBoard()
    {
        SoundManager.PlaySound("btn");
        leaderBoard.Show();
    }

    public void BInputField_ButtonClicked(string text, int buttonIndex)
    {
        // Index 0 saves the typed name and calls Show again on an open leaderboard; index 1 only
        // plays the click sound; other indices do nothing.
        if (buttonIndex == 0)
        {
            SoundManager.PlaySound("btn");
            PlayerPrefs.SetString("Name", text);
            PlayerPrefs.Save();
            if (leaderBoard.gameObject.activeSelf)
            {
                leaderBoard.Show();
            }
        }
        else
        {
            if (buttonIndex == 1)
            {
                SoundManager.PlaySound("btn");
            }
        }
    }

    public void LeaderBoard_Rename()
    {
        SoundManager.PlaySound("btn");
        bInputField.Show();
    }

    public void OnClickPlay()
    {
        SoundManager.PlaySound("btn"); 
        btnPlay.GetComponent<SkeletonAnimation>().AnimationName = "press";
        // Loading by name needs a scene called GameScreen in the build settings.
        SceneManager.LoadScene("GameScreen");
    }

    public void Share()
    {
        Application.OpenURL("https://www.facebook.com/ExampleGameStudio/?fref=ts");
        SoundManager.PlaySound("btn");
    }

    public void Rate()
    {
        SoundManager.PlaySound("btn");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.blockcube3d");
    }
}
