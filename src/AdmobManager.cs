using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persists across scene loads and picks between a live banner and an offline promo canvas,
/// deciding by connectivity each time it shows one.
/// </summary>
public class AdmobManager : Singleton<AdmobManager> {
    BannerView bannerView;
    public Sprite[] adsOfflineSprite;
    public GameObject canvasAdsOffline;
    GameObject adsOfflineObj;

    void Start () {
        DontDestroyOnLoad (this);
        // The banner must exist before ShowBanner, which calls Show on it when online.
        RequestBanner ();

        ShowBanner ();
    }

    private void RequestBanner () {
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
        Debug.Log ("adUnitId:" + adUnitId);
        bannerView = new BannerView (adUnitId, AdSize.Banner, AdPosition.Bottom);

        AdRequest request = new AdRequest.Builder ().Build ();
        Debug.Log ("=========== abg: " + request + ".");
        bannerView.LoadAd (request);
        Debug.Log ("=========== abg after load: " + bannerView.ToString () + ".");
    }

    /* Funtion banner*/
    public void ShowBanner () {
        Debug.Log ("Utilities.IsInternetAvailable(): " + Utilities.IsInternetAvailable () + " ///");
        if (Utilities.IsInternetAvailable ()) {
            Debug.Log ("===IsInternetAvailable:true");
            bannerView.Show ();
        } else {
            ShowAdsOffline ();
        }
    }

    /// <summary>
    /// Tears down the kind that is showing: the offline canvas if there is one, else the banner.
    /// </summary>
    public void DisableBanner () {
        if (adsOfflineObj == null) {
            bannerView.Destroy ();
        } else {
            DestroyAdsOffline ();
        }
    }

    /// <summary>
    /// Tears down both kinds, whichever one is actually showing.
    /// </summary>
    public void DestroyBanner () {
        bannerView.Destroy ();
        Destroy (adsOfflineObj);
    }

    public void ShowAdsOffline () {
        // Only one offline canvas exists at a time; repeat calls keep the sprite already chosen.
        if (adsOfflineObj == null) {
            Debug.Log ("AAAAAAAAAAAAAAA");
            adsOfflineObj = Instantiate (canvasAdsOffline);
            // Random.Range with int bounds excludes the upper one, so any index from 0 to Length
            // minus 1 can be picked.
            adsOfflineObj.transform.GetChild (0).GetComponent<Image> ().sprite = adsOfflineSprite[Random.Range (0, adsOfflineSprite.Length)];
        }
    }

    public void DestroyAdsOffline () {
        Destroy (adsOfflineObj);
    }
}
