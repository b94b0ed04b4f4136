/*
 * Runs a pause and settings panel. show activates the panel and, after the given delay, tweens its
 * icon and buttons into place; Hide tweens them away over 0.3s and then deactivates the panel.
 * Clicked maps button indices to resume, restart, leaderboard, an audio toggle and opening an
 * external page. The audio state is the static isAudio flag, shared by every instance and kept
 * across scene loads, and it decides which speaker sprite is shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingLayer : MonoBehaviour
{
    public Button pkButtons;
    public Sprite[] audioSprites;
    public GameObject pauseIcon;
    public GameObject btnPlay;
    public GameObject btnRe;
    public GameObject btnSou;
    public GameObject btnHome;
    public GameObject btnRank;
    /// <summary>
    /// Index 0 of audioSprites is the audio-on sprite and index 1 the audio-off sprite.
    /// </summary>
    public static bool isAudio = true;
    private ISettingLayerListener settingLayerListener;
    public void setSettingLayerListener(ISettingLayerListener settingLayerListener)
    {
        this.settingLayerListener = settingLayerListener;
    }
    void Start()
    {
        // Set in Start so a newly loaded panel matches an audio setting toggled earlier.
        pkButtons.gameObject.GetComponent<Image>().sprite = audioSprites[isAudio ? 0 : 1];
    }

    void Update()
    {
        // Escape only hides the panel; unlike button 0, it never calls SettingLayer_Play.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Hide();
        }
    }

    /// <summary>
    /// The panel becomes active at once, but its parts stay where they are until time seconds pass.
    /// Then play and restart settle at x = ±1.1, sound and home at x = ±1.86, and the rank button
    /// grows to full scale.
    /// </summary>
    public void show(float time)
    {
        gameObject.SetActive(true);
        DOVirtual.DelayedCall(time, () =>
        {
            pauseIcon.transform.DOMoveY(5.7f, 0.3f);
            btnPlay.transform.DOMoveX(1.1f, 0.3f);
            btnRe.transform.DOMoveX(-1.1f, 0.3f);
            btnSou.transform.DOMoveX(-1.86f, 0.3f);
            btnHome.transform.DOMoveX(1.86f, 0.3f);
            btnRank.transform.DOScale(1f, 0.3f);
        });
    }

    public void Hide()
    {
        // Clears the game's pause flag as soon as hiding starts. The home screen, which has no
        // game, sets a listener.
        if (settingLayerListener == null)
        {
            BlockLayer.instance.isPause = false;
        }
        // Moves everything off screen (y = 7, x = ±5, rank scale 0) over the same 0.3s that the
        // deactivation waits.
        pauseIcon.transform.DOMoveY(0.7f * 10, 0.3f);
        btnPlay.transform.DOMoveX(5f, 0.3f);
        btnRe.transform.DOMoveX(-5f, 0.3f);
        btnSou.transform.DOMoveX(-5f, 0.3f);
        btnHome.transform.DOMoveX(5f, 0.3f);
        btnRank.transform.DOScale(0f, 0.3f);

        DOVirtual.DelayedCall(0.3f, () =>
        {
            gameObject.SetActive(false);
        });
    }

    public interface ISettingLayerListener
    {
        void SettingLayer_Play();
        void SettingLayer_ChangeAudioSetting(bool isEnabled);
        void SettingLayer_ShowLeaderBoard();
    }

    public void Clicked(int buttonIndex)
    {
        SoundManager.PlaySound("btn");
        switch (buttonIndex)
        {
            case 0:
                Hide();
                // Waits out the 0.3s hide before resuming. Ranking and sound also go through
                // settingLayerListener when there is one, else to BlockLayer.instance.
                DOVirtual.DelayedCall(0.3f, () =>
                          {
                              gameObject.SetActive(false);
                              if (settingLayerListener != null)
                              {
                                  settingLayerListener.SettingLayer_Play();
                              }
                          });
                break;

            case 1:
                Hide();
                // After the hide finishes, shows an interstitial, clears the saved board through
                // BlockLayer and reloads GameScreen from scratch.
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    TestAdmob.instance.ShowInterstitial();
                    BlockLayer.instance.ClearDataMap();
                    SceneManager.LoadScene("GameScreen");
                });
                break;

            case 2:
                Hide();
                DOVirtual.DelayedCall(0.3f, () =>
                {

                    if (settingLayerListener != null)
                    {
                        settingLayerListener.SettingLayer_ShowLeaderBoard();
                    }
                    else
                    {
                        BlockLayer.instance.SettingLayer_ShowLeaderBoard();
                    }
                });
                break;
            case 3:
                // The toggle applies immediately, and the panel stays open so the new sprite is
                // visible.
                isAudio = !isAudio;
                pkButtons.gameObject.GetComponent<Image>().sprite = audioSprites[isAudio ? 0 : 1];
                if (settingLayerListener != null)
                {
                    settingLayerListener.SettingLayer_ChangeAudioSetting(isAudio);
                }
                else
                {
                    BlockLayer.instance.SettingLayer_ChangeAudioSetting(isAudio);
                }
                break;
            case 4:
                // Leaves the panel open and opens the page after 0.3s.
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    Application.OpenURL("https://www.facebook.com/ExampleGameStudio/?fref=ts");
                });
                break;

        }
    }
}
