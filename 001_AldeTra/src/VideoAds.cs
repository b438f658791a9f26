using AldeTra;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The rewarded video that gives the free daily chest: watched to the end, it asks the server for
/// "daily0" as a daily purchase; a skipped or failed video gives nothing.
/// </summary>
public class VideoAds : MonoBehaviour
{
    public static VideoAds video;

    public string placementId = "rewardedVideo";

    void Awake()
    {
        video = this;
    }

    public void VerVideoBau()
    {
        Advertisement.Show(placementId, new ShowOptions { resultCallback = ResultadoVideo });
    }

    void ResultadoVideo(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            UIManager.manager.shopCallback = "Shop";
            Core.main.moss.PurchaseItem("daily0", "Daily");
            UIManager.manager.comprar = true;
        }
        else
        {
            Debug.Log("Video not watched: " + result);
        }
    }
}
