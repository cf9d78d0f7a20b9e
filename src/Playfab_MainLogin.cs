/*
 * Signs the device in to PlayFab and keeps the UI in step with the account. Awake either logs in
 * by device ID or, if already logged in, fetches title data. Both the login path and the naming
 * path end in a title-data fetch that sets m_PlayFabDone. Update counts down three currency
 * recharge timers, refreshes the inventory when a timer runs out, and hides the authenticator
 * canvas once PlayFab and Photon_GameManager are both done and the versions match. Every request
 * reports errors through f_RequestsFailed.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;

using UnityEngine.UI;

public class Playfab_MainLogin : MonoBehaviour
{    
    #region Variables
    [Space(10)]
    [Header("Singleton")]
    [Space(2)]
    public static Playfab_MainLogin m_Instance;
    [Space(10)]
    [Header("Requests")]
    [Space(2)]
    public s_Requests m_Requests;
    [Space(10)]
    [Header("Playfab Data")]
    [Space(2)]
    public s_PlayfabData m_PlayfabData;
    [Space(10)]
    [Header("Gameobject Canvas")]
    [Space(2)]
    public s_GameobjectCanvas m_GameObjectCanvas;
    [Space(10)]
    [Header("Game UI Elements")]
    [Space(2)]
    public s_GameUI m_GameUI;
    private string m_Name;
    #endregion
    private void Awake()
    {
        // Assigned before any request is sent, so other scripts can reach this instance while its
        // callbacks are still pending.
        m_Instance = this;

        // The authenticator canvas stays up until Update passes the version check, or until
        // f_LoginSuccess swaps it for the new-player canvas.
        m_GameObjectCanvas.m_AuthenticatorCanvas.SetActive(true);

        if (!m_PlayfabData.m_LoggedIn)
        {
            // TitleId has to be set before the first client call, because the login request is
            // sent against it.
            PlayFabSettings.TitleId = m_PlayfabData.m_TitleID;
            // The device identifier is the account key, and CreateAccount makes the first login on
            // a new device register that device instead of failing.
            m_Requests.m_Login = new LoginWithCustomIDRequest
            {
                CustomId = SystemInfo.deviceUniqueIdentifier,
                CreateAccount = true,
            };
            PlayFabClientAPI.LoginWithCustomID(m_Requests.m_Login, f_LoginSuccess, f_RequestsFailed);
        }
        else
        {
            // When already logged in, login and naming are skipped and the code goes straight to
            // the version lookup that completes setup.
            m_Requests.m_GameVersion = new GetTitleDataRequest();
            PlayFabClientAPI.GetTitleData(m_Requests.m_GameVersion, f_GetTitleData, f_RequestsFailed);
        }
        //TestingEnergy
        m_PlayfabData.m_RechargeRate =  new float[3];
        // Each timer starts at -5, and the first Update pushes it below -5. That keeps all three
        // out of the refresh window in Update until an inventory result supplies real recharge
        // seconds.
        for (int i = 0; i < m_PlayfabData.m_RechargeRate.Length; i++)
        {
            m_PlayfabData.m_RechargeRate[i] = -5.0f;
        }
    }
    private void Update()
    {
        //TestingEnergy
        m_GameUI.m_Energies[0].text = "Energy : " + m_PlayfabData.m_Energy + "/ 15";
        m_GameUI.m_Energies[1].text = "(" + m_PlayfabData.m_SLitWinning + "/5)";
        m_GameUI.m_Energies[2].text = "(" + m_PlayfabData.m_SLitLosing + "/5)";
      
        // Timers keep falling every frame, even after they pass the refresh window, so a stale
        // timer stays below -5 and triggers nothing.
        m_PlayfabData.m_RechargeRate[0] -= Time.deltaTime;
        m_PlayfabData.m_RechargeRate[1] -= Time.deltaTime;
        m_PlayfabData.m_RechargeRate[2] -= Time.deltaTime;

        // The window (-5, 0] requests the inventory on every frame while a timer sits in it. The
        // reply resets the timer from SecondsToRecharge. For example, a timer that reaches 0 and
        // gets its reply two frames later triggers about two requests.
        if (m_PlayfabData.m_RechargeRate[0] > -5.0f && m_PlayfabData.m_RechargeRate[0] <= 0.0f)
        {
            f_GetInventory();
        }
        if (m_PlayfabData.m_RechargeRate[1] > -5.0f && m_PlayfabData.m_RechargeRate[1] <= 0.0f)
        {
            f_GetInventory();
        }
        if (m_PlayfabData.m_RechargeRate[2] > -5.0f && m_PlayfabData.m_RechargeRate[2] <= 0.0f)
        {
            f_GetInventory();
        }
        // The energy cap of 15 matches the "/ 15" label above. At or above the cap the countdown
        // text is cleared.
        if (m_PlayfabData.m_Energy < 15)
        {
            m_GameUI.m_RechargeEnergy[0].text = "Recharged in " + Mathf.CeilToInt(m_PlayfabData.m_RechargeRate[0]) + " S";
        }
        else if (m_PlayfabData.m_Energy >= 15)
        {
            m_GameUI.m_RechargeEnergy[0].text = "";
        }
        // The two S-Lit balances use a cap of 5, matching their "/5" labels.
        if (m_PlayfabData.m_SLitWinning < 5.0f)
        {
            m_GameUI.m_RechargeEnergy[1].text = "Recharged in " + Mathf.CeilToInt(m_PlayfabData.m_RechargeRate[1]) + " S";
        }
        else if (m_PlayfabData.m_SLitWinning >= 5.0f)
        {
            m_GameUI.m_RechargeEnergy[1].text = "";
        }
        if (m_PlayfabData.m_SLitLosing < 5.0f)
        {
            m_GameUI.m_RechargeEnergy[2].text = "Recharged in " + Mathf.CeilToInt(m_PlayfabData.m_RechargeRate[2]) + " S";
        }
        else if (m_PlayfabData.m_SLitLosing >= 5.0f)
        {
            m_GameUI.m_RechargeEnergy[2].text = "";
        }

        // The gate needs a finished title-data fetch, Photon_GameManager's done flag, and an
        // authenticator canvas that is still showing. Once the canvas is hidden, the check never
        // runs again.
        if (m_PlayfabData.m_PlayFabDone && Photon_GameManager.m_Instance.m_PhotonData.m_PhotonDone && m_GameObjectCanvas.m_AuthenticatorCanvas.activeInHierarchy)
        {
            // Compares the server's "Game Version" title value with the version text shown in the
            // UI as plain strings, so any difference in spelling counts as a mismatch.
            if (m_PlayfabData.m_GameVersion == m_GameUI.m_VersionText.text)
            {
                m_GameObjectCanvas.m_AuthenticatorCanvas.SetActive(false);
            }
            else if (m_PlayfabData.m_GameVersion != m_GameUI.m_VersionText.text)
            {
                Application.OpenURL("market://details?id=com.MelnoMex.KeepTheFire");
                //Opened once: the check waits until PlayFab is done again
                m_PlayfabData.m_PlayFabDone = false;
            }
        }
    }
    //On Button New Account
    public void f_PlayerNewAccount()
    {
        // Takes the display name straight from the input field. Whatever PlayFab rejects comes
        // back through f_RequestsFailed, and the new-player canvas then stays open.
        m_Requests.m_Renaming = new UpdateUserTitleDisplayNameRequest
        {
            DisplayName = m_GameUI.m_NewName.text,
        };
        PlayFabClientAPI.UpdateUserTitleDisplayName(m_Requests.m_Renaming, f_RenameSuccess, f_RequestsFailed);
    }
    // Set Leaderboard
    public void f_SetLeaderboard(int p_Value)
    {
        // Before login has succeeded the call does nothing and sends no request.
        if (m_PlayfabData.m_LoggedIn)
        {
            // Sends a single value for the configured statistic; how PlayFab combines it with the
            // earlier value depends on the statistic's server settings.
            m_Requests.m_SetLeaderboards = new UpdatePlayerStatisticsRequest
            {
                Statistics = new List<StatisticUpdate>
            {
                new StatisticUpdate
                {
                    StatisticName = m_PlayfabData.m_LeaderboardName,
                    Value = p_Value,
                }
            },
            };
            PlayFabClientAPI.UpdatePlayerStatistics(m_Requests.m_SetLeaderboards, f_SetSuccess, f_RequestsFailed);
        }
    }
    //Get TitleData from Playfab
    private void f_GetTitleData(GetTitleDataResult p_Result)
    {
        // This flag, together with m_GameVersion, is what Update's version gate waits for.
        m_PlayfabData.m_PlayFabDone = true;
        m_GameObjectCanvas.m_NewPlayerCanvas.SetActive(false);
        // The dictionary indexer throws if the title data has no "Game Version" key. In that case
        // m_PlayFabDone is already true and m_GameVersion keeps its old value.
        m_PlayfabData.m_GameVersion = p_Result.Data["Game Version"];
    }
    //Update PlayerStats
    private void f_SetSuccess(UpdatePlayerStatisticsResult p_Result)
    {
        Debug.Log("Updated");
    }
    //GetPlayerStats on Leaderboard
    public void f_GetLeaderboard()
    {
        if (m_PlayfabData.m_LoggedIn)
        {
            // m_EndPosition is sent as a result count, not as an end index. For example,
            // StartPosition 0 and EndPosition 10 ask for up to 10 rows.
            m_Requests.m_GetLeaderboards = new GetLeaderboardRequest
            {
                StatisticName = m_PlayfabData.m_LeaderboardName,
                Version = (int)m_PlayfabData.m_Version,
                StartPosition = m_PlayfabData.m_StartPosition,
                MaxResultsCount = m_PlayfabData.m_EndPosition
            };
            PlayFabClientAPI.GetLeaderboard(m_Requests.m_GetLeaderboards, f_GetSuccess, f_RequestsFailed);
            // The canvas opens and the column headers are reset here, so the rows that
            // f_GetSuccess appends start under fresh headers.
            m_GameObjectCanvas.m_LeaderboardCanvas.SetActive(true);
            m_GameUI.m_RankText.text = "Rank\n\n";
            m_GameUI.m_NameText.text = "Name\n\n";
            m_GameUI.m_MMRText.text = "S-Lit\n\n";
        }
    }
    //Get Virtual Currency UserData
    public void f_GetInventory()
    {
        m_Requests.m_Inventory = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(m_Requests.m_Inventory, f_GetInventorySucceed, f_RequestsFailed);
    }
    public void f_RemoveVirtualCurrency(int p_Amount,string p_Name)
    {
        m_Requests.m_RemoveEnergy = new SubtractUserVirtualCurrencyRequest();
        m_Requests.m_RemoveEnergy.Amount = p_Amount;
        m_Requests.m_RemoveEnergy.VirtualCurrency = p_Name;
        PlayFabClientAPI.SubtractUserVirtualCurrency(m_Requests.m_RemoveEnergy, f_CurrencyChanging, f_RequestsFailed);
    }
    public void f_AddVirtualCurrency()
    {
        m_Requests.m_AddEnergy = new AddUserVirtualCurrencyRequest();
        m_Requests.m_AddEnergy.Amount = 10;
        m_Requests.m_AddEnergy.VirtualCurrency = "NE";
        PlayFabClientAPI.AddUserVirtualCurrency(m_Requests.m_AddEnergy, f_CurrencyChanging, f_RequestsFailed);
    }
    private void f_LoginSuccess(LoginResult p_Result)
    {
        Debug.Log("Logged In");
        m_PlayfabData.m_LoggedIn = true;
        // The PlayerPrefs key "PlayerExist" is written only by f_RenameSuccess, so its absence
        // means this device has never finished naming and the player is sent to the new-player
        // canvas.
        if (m_PlayfabData.m_LoggedIn && !PlayerPrefs.HasKey("PlayerExist"))
        {
            m_GameObjectCanvas.m_NewPlayerCanvas.SetActive(true);
            m_GameObjectCanvas.m_AuthenticatorCanvas.SetActive(false);
        }
        else if (m_PlayfabData.m_LoggedIn && PlayerPrefs.HasKey("PlayerExist"))
        { 
            m_Requests.m_Player = new GetPlayerProfileRequest();
            PlayFabClientAPI.GetPlayerProfile(m_Requests.m_Player, f_GetNameSuccessed, f_RequestsFailed);
        }
        // The inventory is fetched after every successful login on both branches, which replaces
        // the -5 placeholders in the recharge timers.
        f_GetInventory();
    }
    //Renaming player and Save Player
    private void f_RenameSuccess(UpdateUserTitleDisplayNameResult p_Result)
    {
        Debug.Log("New Name : " + p_Result.DisplayName);
        // Hands the new display name to Photon_GameManager before setup continues, so the name is
        // available for the leaderboard match in f_GetSuccess.
        Photon_GameManager.m_Instance.f_CreateRandomName(p_Result.DisplayName);
        // Only the key's presence matters, so the stored value is left empty.
        PlayerPrefs.SetString("PlayerExist", "");
        m_GameObjectCanvas.m_AuthenticatorCanvas.SetActive(true);
        m_GameObjectCanvas.m_NewPlayerCanvas.SetActive(false);
        m_Requests.m_GameVersion = new GetTitleDataRequest();
        // Setup then continues like a returning player: the version fetch sets m_PlayFabDone and
        // hides the new-player canvas.
        PlayFabClientAPI.GetTitleData(m_Requests.m_GameVersion, f_GetTitleData, f_RequestsFailed);
        m_Name = p_Result.DisplayName;
    }
    private void f_GetNameSuccessed(GetPlayerProfileResult p_Name)
    {
        Photon_GameManager.m_Instance.f_CreateRandomName(p_Name.PlayerProfile.DisplayName);
        m_Requests.m_GameVersion = new GetTitleDataRequest();
        PlayFabClientAPI.GetTitleData(m_Requests.m_GameVersion, f_GetTitleData, f_RequestsFailed);
        m_Name = p_Name.PlayerProfile.DisplayName;
    }
    private void f_GetSuccess(GetLeaderboardResult p_Result)
    {
        Debug.Log("Calls");
        for (int i = 0; i < p_Result.Leaderboard.Count; i++)
        {
            // Rank labels count from 1 by position in the returned list, whatever StartPosition
            // was.
            m_GameUI.m_RankText.text += (i+1).ToString() + ".\n";
            m_GameUI.m_NameText.text += p_Result.Leaderboard[i].DisplayName + "\n";
            m_GameUI.m_MMRText.text += p_Result.Leaderboard[i].StatValue + "\n";
            // A row is marked as the player's own when its display name equals the name from
            // Photon_GameManager. If several rows share that name, the last one wins.
            if (p_Result.Leaderboard[i].DisplayName == Photon_GameManager.m_Instance.f_GetName())
            {
                m_GameUI.m_YourRankText.text = (i + 1).ToString() + ".";
                m_GameUI.m_YourNameText.text = p_Result.Leaderboard[i].DisplayName;
                m_GameUI.m_YourMMRText.text = p_Result.Leaderboard[i].StatValue.ToString();
            }
        }
    }
    public void f_CurrencyChanging(ModifyUserVirtualCurrencyResult p_Result)
    {
        Debug.Log(p_Result.Balance);
    }
    public void f_GetInventorySucceed(GetUserInventoryResult p_Result)
    {
        // Indexes 0, 1 and 2 of m_RechargeRate pair with the currency codes "NE", "SW" and "SL".
        // Each dictionary indexer throws if its code is missing, and every field after that point
        // keeps its old value.
        m_PlayfabData.m_Energy = p_Result.VirtualCurrency["NE"];
        m_PlayfabData.m_RechargeRate[0] = p_Result.VirtualCurrencyRechargeTimes["NE"].SecondsToRecharge;
        m_PlayfabData.m_SLitWinning = p_Result.VirtualCurrency["SW"];
        m_PlayfabData.m_RechargeRate[1] = p_Result.VirtualCurrencyRechargeTimes["SW"].SecondsToRecharge;
        m_PlayfabData.m_SLitLosing = p_Result.VirtualCurrency["SL"];
        m_PlayfabData.m_RechargeRate[2] = p_Result.VirtualCurrencyRechargeTimes["SL"].SecondsToRecharge;

    }
    /// <summary>
    /// Every request shares this handler, so failures outside login also carry the "Log In Error"
    /// prefix. Nothing is retried and no flag is changed.
    /// </summary>
    private void f_RequestsFailed(PlayFabError p_Result)
    {
        Debug.Log("Log In Error : " + p_Result.GenerateErrorReport());
    }
    //On Click Close Button
    public void f_CloseLeaderboard()
    {
        m_GameObjectCanvas.m_LeaderboardCanvas.SetActive(false);
    }
    //Structs
    [System.Serializable]
    public struct s_GameUI
    {
        public TMP_InputField m_NewName;
        public TextMeshProUGUI m_RankText;
        public TextMeshProUGUI m_NameText;
        public TextMeshProUGUI m_MMRText;
        public TextMeshProUGUI m_YourRankText;
        public TextMeshProUGUI m_YourNameText;
        public TextMeshProUGUI m_YourMMRText;
        public TextMeshProUGUI[] m_Energies;
        public TextMeshProUGUI[] m_RechargeEnergy;
        public TextMeshProUGUI m_VersionText;
    }
    [System.Serializable]
    public struct s_GameobjectCanvas
    {
        public GameObject m_AuthenticatorCanvas;
        public GameObject m_NewPlayerCanvas;
        public GameObject m_LeaderboardCanvas;
    }
    [System.Serializable]
    public struct s_PlayfabData
    {
        public string m_TitleID;
        public bool m_LoggedIn;
        public bool m_PlayFabDone;
        public string m_LeaderboardName;
        public uint m_Version;
        public int m_StartPosition;
        public int m_EndPosition;
        public int m_Energy;
        public float m_SLitLosing;
        public float m_SLitWinning;
        /// <summary>
        /// Three countdown timers in seconds, indexed like the m_Energies and m_RechargeEnergy
        /// labels. Awake sizes it to 3, and Update indexes it without checking its length.
        /// </summary>
        public float[] m_RechargeRate;
        public string m_GameVersion;
    }
    [System.Serializable]
    public struct s_Requests
    {
        public GetLeaderboardRequest m_GetLeaderboards;
        public UpdatePlayerStatisticsRequest m_SetLeaderboards;
        public LoginWithCustomIDRequest m_Login;
        public UpdateUserTitleDisplayNameRequest m_Renaming;
        public GetPlayerProfileRequest m_Player;
        public GetUserInventoryRequest m_Inventory;
        public SubtractUserVirtualCurrencyRequest m_RemoveEnergy;
        public AddUserVirtualCurrencyRequest m_AddEnergy;
        public GetTitleDataRequest m_GameVersion;
    }
}
