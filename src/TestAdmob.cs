using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The game's ads: the rewarded video that revives the game, interstitials and the banner.
/// </summary>
public class TestAdmob : MonoBehaviour
{
    public static TestAdmob instance;

    void Awake()
    {
        instance = this;
    }

    public bool IsReadyVideoUnityAds(string placementId)
    {
        return Advertisement.IsReady(placementId);
    }

    public void ShowAd(string placementId)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show(placementId, options);
    }

    /// <summary>
    /// Only a video watched to the end revives the game.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            BlockLayer.instance.SaveMe();
        }
    }

    public void ShowInterstitial()
    {
        Advertisement.Show("video");
    }

    public void HideBaner()
    {
        Advertisement.Banner.Hide();
    }

    public void ShowBaner()
    {
        Advertisement.Banner.Show("banner");
    }
}
