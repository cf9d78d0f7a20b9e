using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads one interstitial; the handler for a closed ad sends the game back to scene 0, and a failed
/// load asks for a new one.
/// </summary>
public class Ads_Interstitial : MonoBehaviour
{
    //Declaring the Instance
    public static Ads_Interstitial m_Instance;
    //Testing
    public bool m_UseTestingID;

    //AdMob
    [Header("===== AdMob App ID =====")]
    public string m_AndroidInterstitialID;
    public string m_iOSInterstitialID;
    private string m_InterstitialID;
    private InterstitialAd m_InterstitialAd;
    private AdRequest m_AdRequest;

    public void Awake()
    {
        //Instance Awake for every other scripts
        m_Instance = this;
    }

    public void f_RegisterInterstitial()
    {
        //If using Testing ID, or Not
        if (!m_UseTestingID)
        {
            m_InterstitialID = (Application.platform == RuntimePlatform.IPhonePlayer) ? m_iOSInterstitialID : m_AndroidInterstitialID;
        }
        else if (m_UseTestingID)
        {
            // With the testing flag set, Google's sample interstitial unit is used in place of the
            // inspector value.
            m_InterstitialID = "ca-app-pub-3940256099942544/1033173712";    //Google Interstitial AD ID
        }

        //Subscribing to Interstitial ID
        f_RequestInterstitial();
    }

    //General Interstitial Handler
    private void f_RequestInterstitial()
    {
        //Destroying the previous Interstitial Object before making a new one
        if (m_InterstitialAd != null)
        {
            m_InterstitialAd.Destroy();
        }
        //Calling the Interstitial Object, with the registered ID
        m_InterstitialAd = new InterstitialAd(m_InterstitialID);
        //Making an AdRequest
        m_AdRequest = new AdRequest.Builder().Build();

        //Interstitial Event Handler #1 - Ads Loaded
        m_InterstitialAd.OnAdLoaded += f_Loaded;

        //Interstitial Event Handler #2 - Ads FailedToLoad
        m_InterstitialAd.OnAdFailedToLoad += f_FailedToLoad;

        //Interstitial Event Handler #3 - Ads Getting Closed
        m_InterstitialAd.OnAdClosed += f_AdsClosed;

        //Loading the Ads
        m_InterstitialAd.LoadAd(m_AdRequest);
    }

    //New Interstitial Handler
    public void f_LoadInterstitial()
    {
        //Loading ADs
        if (m_InterstitialAd.IsLoaded())
        {
            // Shows only once loading has finished; otherwise the call does nothing and no later
            // retry is made.
            m_InterstitialAd.Show();
        }
    }
    #region ======== Interstitial Event Handlers =========

    //Ads Loaded Event Handler
    public void f_Loaded(object sender, System.EventArgs args)
    {
        //Interstitial Ad Loaded
        Game_Manager.m_Instance.m_GameStatus.m_IsAdLoaded = 1;
    }

    //Ads Failed to Load Event Handler
    public void f_FailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        //Re-Requests the Ads when Failed to Load
        f_RequestInterstitial();
        //Interstitial Ad Failed to Load
        // The game goes on; f_Retry reloads scene 0 itself while no interstitial is loaded.
        Game_Manager.m_Instance.m_GameStatus.m_IsAdLoaded = 2;
    }

    //Ads After Closed Event Handler
    public void f_AdsClosed(object sender, System.EventArgs args)
    {
        // A value of 2 tells Game_Manager that no loaded interstitial is waiting, so f_Retry will
        // not try to show one.
        Game_Manager.m_Instance.m_GameStatus.m_IsAdLoaded = 2;        
        SceneManager.LoadScene(0);
    }
    #endregion

    //Destroying the Interstitial Object when the scene is unloaded
    void OnDestroy()
    {
        if (m_InterstitialAd != null)
        {
            m_InterstitialAd.Destroy();
        }
    }
}
