using UnityEngine;

/// <summary>
/// The rewarded video that gives the free daily chest.
/// </summary>
public class VideoAds : MonoBehaviour
{
    public static VideoAds video;

    void Start()
    {
        video = this;
    }

    public void VerVideoBau()
    {
    }
}
