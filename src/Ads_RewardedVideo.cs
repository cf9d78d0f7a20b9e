using UnityEngine;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Rewarded video flow: the button sets m_OpeningIndex, the ad is shown, and the reward is paid on
/// the next Update through the matching UnityEvent.
/// </summary>
public class Ads_RewardedVideo : MonoBehaviour
{
    //Declaring the Instance
    public static Ads_RewardedVideo m_Instance;

    /// <summary>
    /// A value of -1 means no reward target has been chosen; if the reward arrives while it is
    /// still -1, the array lookup throws.
    /// </summary>
    public int m_OpeningIndex = -1;

    //Testing
    public bool m_UseTestingID;

    //AdMob
    [Header("===== AdMob App ID =====")]
    public string m_AndroidRewardedID;
    public string m_iOSRewardedID;
    private string m_RewardedVideoID;
    public UnityEvent[] m_GetRewardMethod;

    public RewardBasedVideoAd m_RewardedVideoAd;
    public TextMeshProUGUI m_RewardedVideo;
    public bool m_VideoAvailable;
    private AdRequest m_AdRequest;
    private bool m_GetReward;

    /// <summary>
    /// Assumes m_RewardedVideo is assigned, because Awake writes to it right away.
    /// </summary>
    public void Awake()
    {
        m_Instance = this;
        m_RewardedVideo.text = "Rewarded Video Status : \n";
    }
    void Update()
    {
        // The reward callback sets only a flag, so the UnityEvent runs on Unity's main loop rather
        // than inside the ad callback.
        if (m_GetReward)
        {
            m_GetRewardMethod[m_OpeningIndex].Invoke();
            // The index is reset so one reward cannot be applied twice to the same target.
            m_OpeningIndex = -1;
            m_GetReward = false;
        }
    }

    public void f_RegisterRewardedVideo()
    {
        if(!m_UseTestingID)
        {
            m_RewardedVideoID = (Application.platform == RuntimePlatform.IPhonePlayer) ? m_iOSRewardedID : m_AndroidRewardedID;
        }
        else if(m_UseTestingID)
        {
            m_RewardedVideoID = "ca-app-pub-3940256099942544/5224354917";   //Google Rewarded Video ID
        }

        //Subscribing to Rewarded ID
        f_RequestRewardedVideo();
    }

    //General Rewarded Video Handler
    private void f_RequestRewardedVideo()
    {
        //Making a new instance
        m_RewardedVideoAd = RewardBasedVideoAd.Instance;

        //Avoid stacking the same handlers on every reload
        m_RewardedVideoAd.OnAdRewarded -= f_ClaimReward;
        // The reward-based ad is a single shared instance, so each reload removes the handlers
        // before adding them again; without this every close would add another copy of each
        // handler.
        m_RewardedVideoAd.OnAdClosed -= f_ReloadAd;
        m_RewardedVideoAd.OnAdLoaded -= f_VideoLoaded;
        m_RewardedVideoAd.OnAdFailedToLoad -= f_VideoFailLoaded;
        m_RewardedVideoAd.OnAdClosed -= f_VideoClosed;

        //Rewarded Video Event Handler #1 - Ads Reward Event Handler
        m_RewardedVideoAd.OnAdRewarded += f_ClaimReward;

        //Rewarded Video Event Handler #2 - Ads After Closed Reward
        m_RewardedVideoAd.OnAdClosed += f_ReloadAd;

        //Rewarded Video Event Handler #3 - Ad Loaded
        m_RewardedVideoAd.OnAdLoaded += f_VideoLoaded;

        //Rewarded Video Event Handler #4 - Ad Fail Loaded
        m_RewardedVideoAd.OnAdFailedToLoad += f_VideoFailLoaded;

        //Rewarded Video Event Handler #5 - Ad After Closed
        m_RewardedVideoAd.OnAdClosed += f_VideoClosed;

        //Making an AdRequest
        m_AdRequest = new AdRequest.Builder().Build();

        //Fetch the Ads
        m_RewardedVideoAd.LoadAd(m_AdRequest, m_RewardedVideoID);
    }

    //Unsubscribing from the shared ad when the scene is unloaded
    void OnDestroy()
    {
        m_RewardedVideoAd.OnAdRewarded -= f_ClaimReward;
        m_RewardedVideoAd.OnAdClosed -= f_ReloadAd;
        m_RewardedVideoAd.OnAdLoaded -= f_VideoLoaded;
        m_RewardedVideoAd.OnAdFailedToLoad -= f_VideoFailLoaded;
        m_RewardedVideoAd.OnAdClosed -= f_VideoClosed;
    }

    //New Rewarded Video Handler
    public void f_LoadRewardedVideo()
    {
        //Loading ADs
        if (m_RewardedVideoAd.IsLoaded())
        {
            m_RewardedVideoAd.Show();
        }
    }

    //Claiming the Reward
    public void f_ClaimReward(object p_Sender, Reward p_Args)
    {
        m_GetReward = true;
    }

    //Reload the Ads
    public void f_ReloadAd(object p_Sender, System.EventArgs p_Args)
    {
        // The next ad is requested as soon as one closes, so a video can be ready for the next
        // loss.
        f_RequestRewardedVideo();
    }

    //Opening Index
    public void f_OpeningIndex(int p_Index)
    {
        m_OpeningIndex = p_Index;
    }

    #region ======== Rewarded Video Event Handlers =========

    //Video Ads Loaded Event Handler
    public void f_VideoLoaded(object p_Sender, System.EventArgs p_Args)
    {
        m_RewardedVideo.text += "Video Loaded\n";
        // Game_Manager checks this flag before offering loss protection.
        m_VideoAvailable = true;
    }

    //Video Ads Failed to Load Event Handler
    public void f_VideoFailLoaded(object p_Sender, AdFailedToLoadEventArgs p_Args)
    {
        m_RewardedVideo.text += "Video Not Loaded : " + p_Args.Message + "\n";
        m_VideoAvailable = false;
    }

    //Ads After Closed Event Handler
    public void f_VideoClosed(object p_Sender, System.EventArgs p_Args)
    {
        // If the match has not finished, closing the ad joins a room and marks the video as used.
        if(!Game_Manager.m_Instance.m_GameStatus.m_GameFinished)
        {
            Photon_GameManager.m_Instance.f_JoinRoom();
            m_VideoAvailable = false;
            return;
        }        

        if (Game_Manager.m_Instance.m_GameStatus.m_GameFinished)
        {
            // After a finished match, the protection offer is hidden because the ad has now been
            // watched.
            Game_Manager.m_Instance.m_GameUI.m_MMRProtection.SetActive(false);
        }        
    }

    #endregion
}
