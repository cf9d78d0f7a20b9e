using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Creates the AdMob session and then asks both ad handlers to load, so those handlers must have
/// run Awake before this Start.
/// </summary>
public class Ads_Initialization : MonoBehaviour
{
    //Declaring the Instance
    public static Ads_Initialization m_Instance;

    //Testing
    public bool m_UseTestingID;

    [Header("===== AdMob App ID =====")]
    //AdMob Subcription
    public string m_AndroidAppID;
    public string m_iOSAppID;
    private string m_AppID;

    void Start()
    {
        m_Instance = this;

        //Using Testing
        if(!m_UseTestingID)
        {
            m_AppID = (Application.platform == RuntimePlatform.IPhonePlayer) ? m_iOSAppID : m_AndroidAppID;
        }
        else if(m_UseTestingID)
        {
            m_AppID = "ca-app-pub-3940256099942544~3347511713"; //This is a testing ID from Google
        }
        
        //AdMob Initialize
        MobileAds.Initialize(m_AppID);

        //Registering Interstitial Slot
        Ads_Interstitial.m_Instance.f_RegisterInterstitial();

        //Registering Rewarded Video Slot
        Ads_RewardedVideo.m_Instance.f_RegisterRewardedVideo();
    }
}
