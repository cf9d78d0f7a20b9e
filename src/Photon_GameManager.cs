/*
 * Runs online matchmaking and the pre-match flow for a two-sided survival match, and falls back to
 * a locally simulated bot opponent when no real opponent arrives in time. Button handlers join a
 * random room (spending energy) or a named private room, and the Photon callbacks create a room
 * whenever joining fails. Once in a room, Update mirrors each player's score, MMR, light intensity
 * and paddle rotation through player custom properties, and runs the start countdown. When the bot
 * flag is set, Update instead drives random boons, life loss and paddle moves for the fake enemy.
 * Game_Manager.m_Instance holds the shared game status (starting, finished, win, MMR) that both
 * paths read and write.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using ExitGames.Client.Photon;

public class Photon_GameManager : MonoBehaviourPunCallbacks, IPunObservable
{
    /// <summary>
    /// Singleton reference assigned in Start; other scripts reach this manager through it.
    /// </summary>
    public static Photon_GameManager m_Instance;

    [System.Serializable]
    public struct s_PhotonData
    {
        public bool m_RoomJoined;
        /// <summary>
        /// Passed as RoomOptions.MaxPlayers when rooms are created, and compared with the room's
        /// player count to detect a full room.
        /// </summary>
        public byte m_MaxPlayer;
        /// <summary>
        /// Counts down while the room is full or a bot is active, and is clamped to 0 when it
        /// expires; it is exchanged through OnPhotonSerializeView.
        /// </summary>
        public float m_CountDownTime;
        /// <summary>
        /// Created in OnJoinedRoom and reused by f_UpdatingHashtable, so it is null until a room
        /// has been joined.
        /// </summary>
        public Hashtable m_SurvivalSecondsMulti;

        public bool m_UnlimitedGame;

        public bool m_FriendlyMatch;
        public bool m_PhotonDone;
    }

    [System.Serializable]
    public struct s_PhotonTexts
    {
        public TextMeshProUGUI m_StartingTime;
        public TextMeshProUGUI m_VersusNames1, m_VersusNames2, m_MMR1, m_MMR2;
        public TextMeshProUGUI m_CurrentOnlinePlayer;
        public TMP_InputField m_RoomName;
        public TextMeshProUGUI m_RoomNameText;
    }

    [System.Serializable]
    public struct s_PhotonUI
    {
        public GameObject m_StartingCanvas;
        public GameObject m_MainMenuCanvas, m_MainUICanvas, m_MasterGameplay, m_CreateRoomCanvas;
    }

    [System.Serializable]
    public struct s_PhotonEnemys
    {
        public Light m_EnemyLight;
        public GameObject m_EnemyPaddle, m_EnemyFireSize, m_EnemyParticleSize, m_EnemyFireLit;
    }

    [System.Serializable]
    public struct s_BotData
    {
        /// <summary>
        /// Seconds still to wait in a public room that is not full before switching to a bot
        /// opponent.
        /// </summary>
        public float m_BotTime;
        public bool m_BotEnemy;
        public List<string> m_BotNames;
    }

    public s_PhotonData m_PhotonData;
    public s_PhotonTexts m_PhotonTexts;
    public s_PhotonUI m_PhotonUI;
    public s_PhotonEnemys m_PhotonEnemys;
    public s_BotData m_BotData;

    private bool m_AskingToLeave;

    private Vector3 m_TempVector3;

    /// <summary>
    /// Index into m_BotNames picked for the current bot.
    /// </summary>
    private int m_SelectBot;

    // Start is called before the first frame update
    private void Start()
    {
        // Set before anything else so other scripts can reach this instance from their own Start.
        m_Instance = this;
        if (!PhotonNetwork.IsConnected) PhotonNetwork.ConnectUsingSettings();
        m_PhotonUI.m_StartingCanvas.SetActive(false);
        m_PhotonUI.m_MainMenuCanvas.SetActive(true);
        // If a previous session is already connected and ready, no connect callback will follow,
        // so the ready flag is set here.
        if (PhotonNetwork.IsConnectedAndReady) m_PhotonData.m_PhotonDone = true;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!Game_Manager.m_Instance.m_GameStatus.m_GameFinished)
        {
            if (m_PhotonData.m_RoomJoined && !m_BotData.m_BotEnemy)
            {
                f_PlayerPhoton();
                // The bot fallback only applies to public rooms; an empty room-name field means
                // the player did not ask for a private room.
                if (PhotonNetwork.CurrentRoom.PlayerCount < m_PhotonData.m_MaxPlayer && m_PhotonTexts.m_RoomName.text == "")
                {
                    m_BotData.m_BotTime -= Time.deltaTime;
                    if (m_BotData.m_BotTime <= 0)
                    {
                        m_SelectBot = Random.Range(0, m_BotData.m_BotNames.Count);
                        // Random.Range with ints excludes the upper bound, so the suffix runs from
                        // 10 to 98.
                        m_PhotonTexts.m_VersusNames2.text = m_BotData.m_BotNames[m_SelectBot] + Random.Range(10, 99);
                        // Bot MMR is the player's MMR plus a multiple of 5 from 0 to 145, e.g. a
                        // roll of 4 on 1000 MMR shows "S-Lit 1020".
                        m_PhotonTexts.m_MMR2.text = "S-Lit " + (Random.Range(0, 30) * 5 + Game_Manager.m_Instance.m_GameStatus.m_MMR);
                        // Cleared before leaving so this branch stops running at once, without
                        // waiting for OnLeftRoom.
                        m_PhotonData.m_RoomJoined = false;
                        PhotonNetwork.LeaveRoom();
                        m_BotData.m_BotEnemy = true;
                    }
                }
                else if (PhotonNetwork.CurrentRoom.PlayerCount == m_PhotonData.m_MaxPlayer)
                {
                    f_CalculateLife();

                    f_UpdatingHashtable();

                    f_PlayerPhoton();

                    // Closing the full room keeps matchmaking from placing anyone else in it.
                    PhotonNetwork.CurrentRoom.IsOpen = false;

                    // The local player is found by nickname; every other entry fills the enemy
                    // panel from that player's custom properties.
                    for (int i = 0; i < PhotonNetwork.CurrentRoom.PlayerCount; i++)
                        if (PhotonNetwork.NickName == PhotonNetwork.PlayerList[i].NickName)
                            f_PlayerPhoton();
                        else f_EnemyPhoton(i);

                    m_PhotonData.m_CountDownTime -= Time.deltaTime;
                    m_PhotonUI.m_MainUICanvas.SetActive(true);
                    m_PhotonUI.m_MasterGameplay.SetActive(true);

                    if (m_PhotonData.m_CountDownTime <= 0)
                    {
                        m_PhotonData.m_CountDownTime = 0;
                        Game_Manager.m_Instance.m_GameStatus.m_GameStarting = true;
                        m_PhotonUI.m_StartingCanvas.SetActive(false);
                    }
                    m_PhotonTexts.m_StartingTime.text = ((int)m_PhotonData.m_CountDownTime).ToString();
                }
                // With one player gone after the match has begun, the remaining local player is
                // given the win.
                if (PhotonNetwork.CurrentRoom.PlayerCount == m_PhotonData.m_MaxPlayer - 1 && Game_Manager.m_Instance.m_GameStatus.m_GameStarting)
                {
                    m_PhotonData.m_CountDownTime = 0;
                    Game_Manager.m_Instance.m_GameStatus.m_IsWin = true;
                    Game_Manager.m_Instance.m_GameStatus.m_GameFinished = true;
                }
            }
            if (m_BotData.m_BotEnemy)
            {
                f_CalculateLife();

                m_PhotonTexts.m_VersusNames1.text = PhotonNetwork.NickName;
                m_PhotonTexts.m_MMR1.text = "S-Lit " + Game_Manager.m_Instance.m_GameStatus.m_MMR;

                m_PhotonData.m_CountDownTime -= Time.deltaTime;
                m_PhotonUI.m_MainUICanvas.SetActive(true);
                m_PhotonUI.m_MasterGameplay.SetActive(true);
                if (m_PhotonData.m_CountDownTime <= 0)
                {
                    m_PhotonData.m_CountDownTime = 0;
                    Game_Manager.m_Instance.m_GameStatus.m_GameStarting = true;
                    m_PhotonUI.m_StartingCanvas.SetActive(false);
                }
                m_PhotonTexts.m_StartingTime.text = ((int)m_PhotonData.m_CountDownTime).ToString();



                // The bot only acts after the countdown has finished and set m_GameStarting.
                if (Game_Manager.m_Instance.m_GameStatus.m_GameStarting)
                {
                    f_BotRandomBoons();
                    f_BotRandomLife();
                    f_BotHandMovement();
                }
            }
        }
        else if (m_PhotonData.m_RoomJoined && !m_AskingToLeave)
        {
            PhotonNetwork.LeaveRoom();
            m_AskingToLeave = true;
        }
        m_PhotonTexts.m_CurrentOnlinePlayer.text = "Current Online : " + (PhotonNetwork.CountOfPlayers + 20) + " Players";
    }

    /// <summary>
    /// Called each frame: each branch is a separate 10 in 10000 roll, so about 0.1% per roll, and
    /// at most one of boons 0, 3 or 5 fires per frame.
    /// </summary>
    public void f_BotRandomBoons()
    {
        if(Random.Range(0,10000) < 10)
        {
            Game_Manager.m_Instance.f_ActivatingBoons(0);
        }
        else if(Random.Range(0, 10000) < 10)
        {
            Game_Manager.m_Instance.f_ActivatingBoons(3);
        }
        else if(Random.Range(0,10000) < 10)
        {
            Game_Manager.m_Instance.f_ActivatingBoons(5);
        }
    }

    /// <summary>
    /// Each frame there is a 50 in 10000 chance the bot's light range drops by 0.1, and both fire
    /// objects are rescaled from the range; e.g. range 0.6 gives fire scale 4.2 and particle scale
    /// 0.06. At zero the range is clamped and the local player wins.
    /// </summary>
    public void f_BotRandomLife()
    {
        if (Random.Range(0, 10000) < 50)
            m_PhotonEnemys.m_EnemyLight.range -= 0.1f;

        m_PhotonEnemys.m_EnemyFireSize.transform.localScale = f_AssignToVector3(m_PhotonEnemys.m_EnemyLight.range * 7);
        m_PhotonEnemys.m_EnemyParticleSize.transform.localScale = f_AssignToVector3(m_PhotonEnemys.m_EnemyLight.range / 10);

        if (m_PhotonEnemys.m_EnemyLight.range <= 0)
        {
            m_PhotonEnemys.m_EnemyLight.range = 0;
            Game_Manager.m_Instance.m_GameStatus.m_GameFinished = true;
            Game_Manager.m_Instance.m_GameStatus.m_IsWin = true;
        }
    }

    /// <summary>
    /// About 2% of frames replace only the z component of the paddle's rotation quaternion with a
    /// random value from -1 to 1, keeping x, y and w.
    /// </summary>
    public void f_BotHandMovement()
    {
        if(Random.Range(0,10000) < 200)
        {
            m_PhotonEnemys.m_EnemyPaddle.transform.rotation = new Quaternion(
                m_PhotonEnemys.m_EnemyPaddle.transform.rotation.x,
                m_PhotonEnemys.m_EnemyPaddle.transform.rotation.y,
                Random.Range(-1f,1f),
                m_PhotonEnemys.m_EnemyPaddle.transform.rotation.w
                );
        }
    }

    /// <summary>
    /// The owning side writes its countdown and the other side overwrites its own with the received
    /// value, so both clients show the same count.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(m_PhotonData.m_CountDownTime);
        }
        else
        {
            m_PhotonData.m_CountDownTime = (float)stream.ReceiveNext();
        }
    }

    public override void OnConnectedToMaster()
    {
        m_PhotonData.m_PhotonDone = true;
    }

    public override void OnJoinedLobby()
    {
        m_PhotonData.m_PhotonDone = true;
    }

    public override void OnDisconnected(DisconnectCause cause)
    {

    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        // A null name lets the server name the new room, so this only happens when random
        // matchmaking finds no open room.
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = m_PhotonData.m_MaxPlayer });
    }

    public override void OnJoinedRoom()
    {
        // Publishes the starting values under the keys that f_EnemyPhoton reads on the other
        // client; "MMR" is set only here and is not refreshed later.
        m_PhotonData.m_SurvivalSecondsMulti = new Hashtable();
        m_PhotonData.m_SurvivalSecondsMulti.Add("Score", Game_Manager.m_Instance.m_GameStatus.m_SurvivingSeconds.ToString("0.00"));
        m_PhotonData.m_SurvivalSecondsMulti.Add("MMR", Game_Manager.m_Instance.m_GameStatus.m_MMR);
        // Invariant culture keeps the decimal separator stable so the other client's float.Parse
        // reads it the same on any locale.
        m_PhotonData.m_SurvivalSecondsMulti.Add("Intensity", Game_Manager.m_Instance.m_GameStatus.m_Life.range.ToString(CultureInfo.InvariantCulture));
        m_PhotonData.m_SurvivalSecondsMulti.Add("Penghalang", Hand_Movement.m_Instance.f_GetRotation().ToString());
        PhotonNetwork.LocalPlayer.SetCustomProperties(m_PhotonData.m_SurvivalSecondsMulti);

        m_PhotonData.m_RoomJoined = true;
        m_PhotonUI.m_StartingCanvas.SetActive(true);
        m_PhotonUI.m_MainMenuCanvas.SetActive(false);

        m_PhotonUI.m_CreateRoomCanvas.SetActive(false);
    }

    public override void OnLeftRoom()
    {
        m_PhotonData.m_RoomJoined = false;
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        // Reached when the named room from f_CreateCustomRoom cannot be joined; the room is made
        // under that name but left out of random matchmaking.
        PhotonNetwork.CreateRoom(m_PhotonTexts.m_RoomName.text, new RoomOptions { MaxPlayers = m_PhotonData.m_MaxPlayer, IsVisible = false });
    }

    #region GamePlay

    [PunRPC]
    private void f_SendBoon(int p_Index)
    {
        Game_Manager.m_Instance.f_ActivatingBoons(p_Index);
    }

    [PunRPC]
    private void f_GameFinishingRPC()
    {
        Game_Manager.m_Instance.m_GameStatus.m_GameFinished = true;
    }

    [PunRPC]
    private void f_EnemyWins()
    {
        Game_Manager.m_Instance.m_GameStatus.m_IsWin = true;
        // Runs on the opponent of the player who called f_GameFinished, marking them winner and
        // sending their MMR to the leaderboard.
        Playfab_MainLogin.m_Instance.f_SetLeaderboard(Game_Manager.m_Instance.m_GameStatus.m_MMR);
    }


    #endregion GamePlay

    #region UI Button

    public void f_CreateCustomRoom()
    {
        // Tries to join first; OnJoinRoomFailed creates the room if joining fails.
        PhotonNetwork.JoinRoom(m_PhotonTexts.m_RoomName.text);
        m_PhotonTexts.m_RoomNameText.text = "Room Name : " + m_PhotonTexts.m_RoomName.text;
        m_PhotonData.m_FriendlyMatch = true;
    }

    public void f_OpeningRoom(GameObject p_Open)
    {
        // When the player owns a winning item and a rewarded video is ready, the given panel is
        // shown instead of joining straight away.
        if(Playfab_MainLogin.m_Instance.m_PlayfabData.m_SLitWinning > 0 && Ads_RewardedVideo.m_Instance.m_VideoAvailable)
        {
            p_Open.SetActive(true);
        }
        else
        {
            f_JoinRoom();
        }
    }

    public void f_DisableButton(GameObject p_Button)
    {
        p_Button.GetComponent<UnityEngine.UI.Button>().interactable = false;
    }

    public void f_JoinRoom()
    {
        m_PhotonTexts.m_RoomNameText.text = "";
        m_PhotonData.m_FriendlyMatch = false;
        // Spends one energy both locally and as virtual currency before matchmaking; with no
        // energy and no unlimited mode nothing happens.
        if (Playfab_MainLogin.m_Instance.m_PlayfabData.m_Energy > 0 && !m_PhotonData.m_UnlimitedGame)
        {
            Playfab_MainLogin.m_Instance.m_PlayfabData.m_Energy--;
            Playfab_MainLogin.m_Instance.f_RemoveVirtualCurrency(1, "NE");
            PhotonNetwork.JoinRandomRoom();
        }
        else
        {
            if(m_PhotonData.m_UnlimitedGame)
                PhotonNetwork.JoinRandomRoom();
        }
    }

    public void f_DoubleMMR()
    {
        Game_Manager.m_Instance.m_GameStatus.m_DoubleMMR = true;
        // Decrements the local count and removes one unit of currency "SW" on the server side in
        // the same call.
        Playfab_MainLogin.m_Instance.m_PlayfabData.m_SLitWinning--;
        Playfab_MainLogin.m_Instance.f_RemoveVirtualCurrency(1, "SW");
    }

    public void f_Protection()
    {
        Game_Manager.m_Instance.m_GameStatus.m_MMRProtection = true;
        Playfab_MainLogin.m_Instance.m_PlayfabData.m_SLitLosing--;
        Playfab_MainLogin.m_Instance.f_RemoveVirtualCurrency(1, "SL");
    }

    #endregion UI Button

    public void f_CreateRandomName(string p_Name)
    {
        PhotonNetwork.NickName = p_Name;
    }

    public string f_GetName()
    {
        return PhotonNetwork.NickName;
    }

    /// <summary>
    /// Refreshes score, intensity and paddle rotation in the shared table and republishes it; it
    /// must follow OnJoinedRoom, which creates the table.
    /// </summary>
    public void f_UpdatingHashtable()
    {
        m_PhotonData.m_SurvivalSecondsMulti["Score"] = Game_Manager.m_Instance.m_GameStatus.m_SurvivingSeconds.ToString("0.00");
        m_PhotonData.m_SurvivalSecondsMulti["Intensity"] = Game_Manager.m_Instance.m_GameStatus.m_Life.range.ToString(CultureInfo.InvariantCulture);
        m_PhotonData.m_SurvivalSecondsMulti["Penghalang"] = Hand_Movement.m_Instance.f_GetRotation().ToString();
        PhotonNetwork.LocalPlayer.SetCustomProperties(m_PhotonData.m_SurvivalSecondsMulti);
    }

    public void f_PlayerPhoton()
    {
        m_PhotonTexts.m_VersusNames1.text = PhotonNetwork.NickName;
        // Reads the local player's own "MMR" custom property, so it needs OnJoinedRoom to have set
        // the properties.
        m_PhotonTexts.m_MMR1.text = "S-Lit " + PhotonNetwork.LocalPlayer.CustomProperties["MMR"].ToString();
    }

    public void f_EnemyPhoton(int p_Index)
    {
        m_PhotonTexts.m_VersusNames2.text = PhotonNetwork.PlayerList[p_Index].NickName;
        m_PhotonTexts.m_MMR2.text = "S-Lit " + PhotonNetwork.PlayerList[p_Index].CustomProperties["MMR"].ToString();
        // The published intensity is divided by 10; e.g. "5" gives range 0.5, fire scale 3.5,
        // particle scale 0.05, and f_CalculateLife then lights 5 markers.
        m_PhotonEnemys.m_EnemyLight.range = float.Parse(PhotonNetwork.PlayerList[p_Index].CustomProperties["Intensity"].ToString(), CultureInfo.InvariantCulture) / 10;
        m_PhotonEnemys.m_EnemyFireSize.transform.localScale = f_AssignToVector3(m_PhotonEnemys.m_EnemyLight.range * 7);
        m_PhotonEnemys.m_EnemyParticleSize.transform.localScale = f_AssignToVector3(m_PhotonEnemys.m_EnemyLight.range / 10);

        f_CalculateLife();

        // The paddle rotation arrives as the string written in f_UpdatingHashtable and is
        // converted back by Hand_Movement.
        m_PhotonEnemys.m_EnemyPaddle.transform.rotation = Hand_Movement.m_Instance.StringToQuaternion(PhotonNetwork.PlayerList[p_Index].CustomProperties["Penghalang"].ToString());
    }

    /// <summary>
    /// Shows ceil(range × 10) of the ten children under m_EnemyFireLit and hides the rest; e.g.
    /// range 0.45 lights 5. The object needs at least ten children.
    /// </summary>
    public void f_CalculateLife()
    {
        for (int i = 0; i < 10; i++)
        {
            if (i < Mathf.CeilToInt(m_PhotonEnemys.m_EnemyLight.range * 10))
            {
                m_PhotonEnemys.m_EnemyFireLit.transform.GetChild(i).gameObject.SetActive(true);
            }
            else
            {
                m_PhotonEnemys.m_EnemyFireLit.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Writes into one reused field and returns it; Vector3 is a struct, so each caller receives
    /// its own copy.
    /// </summary>
    public Vector3 f_AssignToVector3(float p_NewValue)
    {
        m_TempVector3.x = p_NewValue;
        m_TempVector3.y = p_NewValue;
        m_TempVector3.z = p_NewValue;
        return m_TempVector3;
    }

    public void f_BoonsTrigger(int p_BoonIndex)
    {
        // Boons are only sent over the network in real matches; against a bot there is no remote
        // client to receive them.
        if(!m_BotData.m_BotEnemy)
            photonView.RPC("f_SendBoon", RpcTarget.Others, p_BoonIndex);
    }

    /// <summary>
    /// Called when the local player loses: in a real match every client is marked finished and the
    /// opponent is told it won; against a bot only the local status changes.
    /// </summary>
    public void f_GameFinished()
    {
        if (!m_BotData.m_BotEnemy)
        {
            photonView.RPC("f_GameFinishingRPC", RpcTarget.All);
            photonView.RPC("f_EnemyWins", RpcTarget.Others);
        }
        else Game_Manager.m_Instance.m_GameStatus.m_GameFinished = true;
        Game_Manager.m_Instance.m_GameStatus.m_IsWin = false;
    }

    /// <summary>
    /// Flips the object's active state based on whether it is currently active in the hierarchy.
    /// </summary>
    public void f_ObjectController(GameObject p_Object)
    {
        if (p_Object.activeInHierarchy)
            p_Object.SetActive(false);
        else p_Object.SetActive(true);
    }

    public void OnApplicationQuit()
    {
        // Quitting while the countdown is below 6 and the game is still running costs 15 MMR,
        // which is saved to PlayerPrefs under "PlayerMMR" before the room is left.
        if (m_PhotonData.m_CountDownTime < 6 && !Game_Manager.m_Instance.m_GameStatus.m_GameFinished)
        {
            Debug.Log("TEST QUIT");
            Game_Manager.m_Instance.m_GameStatus.m_MMR -= 15;
            PlayerPrefs.SetInt("PlayerMMR", Game_Manager.m_Instance.m_GameStatus.m_MMR);
            PhotonNetwork.LeaveRoom();
        }
    }
}
