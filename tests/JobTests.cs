using System.Globalization;
using System.Linq;
using Photon.Chat;
using Photon.Pun;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job, each played through scene 0.
public class JobTests
{
    [Fact]
    public void BootSignsInConnectsAndLoadsBothAds()
    {
        Play.Boot();
        Assert.Equal(100, Play.Game.m_GameStatus.m_MMR);
        Assert.Contains("Logged In", Play.Log.ToString());
        Assert.True(PhotonNetwork.IsConnectedAndReady);
        Assert.Contains("Video Loaded", Play.Text("RewardedStatus"));
        Assert.Equal(1, Play.Game.m_GameStatus.m_IsAdLoaded);
        // The second boot first stores a PlayerMMR of 130 through the given action, and the status
        // must then take that value, not 100.
        Play.Boot(() => PlayerPrefs.SetInt("PlayerMMR", 130));
        Assert.Equal(130, Play.Game.m_GameStatus.m_MMR);
    }

    [Fact]
    public void AuthenticatorClosesOnlyForTheTitlesVersion()
    {
        Play.SignIn();
        Assert.False(Play.Active("Authenticator"));
        // GetTitleData hands out a copy of PlayFabTitle.Data per request, so the new Game Version
        // is seen only when the reloaded scene asks again.
        PlayFabTitle.Data["Game Version"] = "2.0";
        Engine.LoadScene(0);
        Play.Seconds(1);
        Assert.True(Play.Active("Authenticator"));
        Assert.Contains("OpenURL: market://", Play.Log.ToString());
    }

    [Fact]
    public void NamingSetsTheNicknameAndRefusesAnEmptyName()
    {
        Play.Boot();
        // With no name typed the press is expected to fail; the stub title takes display names of
        // 3 to 25 characters, and 'Tester' has 6.
        Play.Click("OK");
        Play.Seconds(1);
        Assert.Contains("Log In Error", Play.Log.ToString());
        Assert.True(Play.Active("NewPlayer"));
        Play.Type("NameInput", "Tester");
        Play.Click("OK");
        Play.Seconds(1);
        Assert.Equal("Tester", PhotonNetwork.NickName);
        Assert.True(PlayerPrefs.HasKey("PlayerExist"));
        Assert.False(Play.Active("NewPlayer"));
    }

    [Fact]
    public void ReturningPlayerTakesTheProfileName()
    {
        Play.SignIn();
        // Only Photon is reset, blanking the nickname; the PlayFab account named Tester stays, so
        // the reload must take the name from the profile.
        PhotonServer.Reset();
        Engine.LoadScene(0);
        Play.Seconds(1);
        Assert.Equal("Tester", PhotonNetwork.NickName);
        Assert.False(Play.Active("NewPlayer"));
        Assert.False(Play.Active("Authenticator"));
    }

    [Fact]
    public void EnergyTextsCountDownAndRefreshFromTheInventory()
    {
        Play.SignIn();
        Assert.Equal("Energy : 15/ 15", Play.Text("Energy"));
        Assert.Equal("(5/5)", Play.Text("SLitLosing"));
        Assert.Equal("", Play.Text("EnergyRecharge"));
        // The join is expected to spend one energy, 15 to 14; with RechargeSeconds at 60 on a
        // seconds-old account, Recharge returns ceil(Created + 60 - time), a value in the fifties.
        Play.Photon.f_JoinRoom();
        Play.Seconds(1);
        Assert.Equal("Energy : 14/ 15", Play.PlayFab.m_GameUI.m_Energies[0].text);
        Assert.Matches(@"^Recharged in 5\d S$", Play.PlayFab.m_GameUI.m_RechargeEnergy[0].text);
        // Sixty seconds on, at least one tick has passed, and each tick adds one to every currency
        // below its Max, so energy is 15 again.
        Play.Seconds(60);
        Assert.Equal("Energy : 15/ 15", Play.PlayFab.m_GameUI.m_Energies[0].text);
        Play.PlayFab.f_AddVirtualCurrency();
        Play.Seconds(0.1f);
        Assert.Contains("25", Play.Log.ToString().Split('\n').Select(l => l.Trim()));
    }

    [Fact]
    public void RankedMatchSpendsEnergyAndHandsOverToABot()
    {
        Play.SignIn();
        Play.Click("Play");
        Play.Click("JustPlay");
        // No opponent joins, so within five more seconds the game is expected to leave the room
        // for a bot, named by one of three stems and two digits.
        Play.Seconds(1);
        Assert.Equal(14, Play.PlayFab.m_PlayfabData.m_Energy);
        Assert.NotNull(PhotonNetwork.CurrentRoom);
        Play.Seconds(5);
        Assert.True(Play.Photon.m_BotData.m_BotEnemy);
        Assert.Null(PhotonNetwork.CurrentRoom);
        Assert.Matches(@"^(Blaze|Ember|Cinder)\d\d$", Play.Text("VersusName2"));
        Assert.StartsWith("S-Lit ", Play.Text("VersusSLit2"));
        Assert.False(Play.Game.m_GameStatus.m_GameStarting);
        Play.Seconds(10);
        Assert.True(Play.Game.m_GameStatus.m_GameStarting);
        Assert.False(Play.Active("Starting"));
    }

    [Fact]
    public void WindsFlyInThePaddleStopsThemAndAHitCostsALife()
    {
        Play.BotMatch();
        Obstacle_Manager l_Obstacles = Obstacle_Manager.m_Instance;
        Assert.Equal(3, l_Obstacles.m_CurrentObjects);
        Transform l_Wind = GameObject.Find("NormalWind").transform;
        float l_Gap = l_Wind.position.magnitude;
        Engine.Step(Program.c_Frame);
        Assert.True(l_Wind.position.magnitude < l_Gap);

        Engine.Point(540, 1900);
        Engine.Step(Program.c_Frame);
        Assert.Equal(1.5f, GameObject.Find("Paddle").transform.position.y, 3);

        // With spawning off and all obstacles hidden, only the wind placed by hand can reach the
        // player.
        Play.Game.m_GameStatus.m_MaxObjects = Play.Game.m_GameStatus.m_MaxPowerup = 0;
        foreach (Transform t in Enumerable.Range(0, l_Obstacles.transform.childCount).Select(l_Obstacles.transform.GetChild)) t.gameObject.SetActive(false);
        l_Wind.gameObject.SetActive(true);
        l_Wind.position = new Vector3(0, 4, 0);
        // From (0, 4, 0) the wind is expected to be stopped, life staying at the stub Light's
        // default range of 10; from (3, 0, 0) it hits and life drops to 9.
        Play.Seconds(4);
        Assert.False(l_Wind.gameObject.activeSelf);
        Assert.Equal(10, Play.Game.m_GameStatus.m_Life.range);
        l_Wind.gameObject.SetActive(true);
        l_Wind.position = new Vector3(3, 0, 0);
        Play.Seconds(4);
        Assert.Equal(9, Play.Game.m_GameStatus.m_Life.range);
        Assert.Equal(9, Enumerable.Range(0, 10).Count(i => Play.Game.m_GameUI.m_PlayerLife.transform.GetChild(i).gameObject.activeSelf));
        Assert.Equal(1, Play.Game.m_GameUI.m_AudioSources[2].timesPlayed);
    }

    [Fact]
    public void TheBotSendsBoonsMovesAndLosesItsFire()
    {
        Play.BotMatch();
        var l_Enemy = Play.Photon.m_PhotonEnemys;
        float l_Paddle = l_Enemy.m_EnemyPaddle.transform.rotation.z;
        // Life is reset to 10 each frame so the player cannot lose while waiting, at most 3600
        // frames, for boon 0, 3 or 5.
        for (int i = 0; i < 3600 && !new[] { 0, 3, 5 }.Any(b => Play.Game.m_GameBoons[b].m_IsBoonsActive); i++)
        {
            Play.Game.m_GameStatus.m_Life.range = 10;
            Engine.Step(Program.c_Frame);
        }
        Assert.Contains(new[] { 0, 3, 5 }, b => Play.Game.m_GameBoons[b].m_IsBoonsActive);
        Assert.True(l_Enemy.m_EnemyLight.range < 1);
        Assert.NotEqual(l_Paddle, l_Enemy.m_EnemyPaddle.transform.rotation.z);
        l_Enemy.m_EnemyLight.range = 0.05f;
        for (int i = 0; i < 3600 && !Play.Game.m_GameStatus.m_GameFinished; i++)
        {
            Play.Game.m_GameStatus.m_Life.range = 10;
            Engine.Step(Program.c_Frame);
        }
        Play.Seconds(0.1f);
        Assert.Equal("You Win !", Play.Text("WinLose"));
    }

    [Fact]
    public void LossCountsSLitDownSavesItAndOffersProtection()
    {
        Play.BotMatch();
        // One loss takes 15 S-Lit, 100 to 85, saves it under PlayerMMR and offers Protection.
        Play.Lose();
        Assert.Equal("You Lose !", Play.Text("WinLose"));
        Assert.Equal("S-Lit : 85", Play.Text("SLitFormula"));
        Assert.Equal(85, PlayerPrefs.GetInt("PlayerMMR"));
        Assert.True(Play.Active("Protection"));
    }

    [Fact]
    public void ProtectionVideoRefundsTheLoss()
    {
        Play.BotMatch();
        Play.Lose();
        // The reward comes through OnAdRewarded on the frame after Show; it is expected to refund
        // the 15 S-Lit and use one of 5 protections.
        Play.Click("Protection");
        Play.Seconds(1);
        Assert.Equal(4, Play.PlayFab.m_PlayfabData.m_SLitLosing);
        Assert.Equal("S-Lit : 100", Play.Text("SLitFormula"));
        Assert.Equal(100, PlayerPrefs.GetInt("PlayerMMR"));
        Assert.False(Play.Active("Protection"));
    }

    [Fact]
    public void DoubleVideoSpendsATicketAndJoinsTheMatch()
    {
        Play.BotMatch();
        Play.Lose();
        Play.Click("Retry");
        Play.Seconds(2);
        float l_Energy = Play.PlayFab.m_PlayfabData.m_Energy, l_SLitWinning = Play.PlayFab.m_PlayfabData.m_SLitWinning;
        Play.Click("Play");
        Play.Click("WatchDouble");
        Play.Seconds(1);
        Assert.True(Play.Game.m_GameStatus.m_DoubleMMR);
        Assert.Equal(l_SLitWinning - 1, Play.PlayFab.m_PlayfabData.m_SLitWinning);
        Assert.Equal(l_Energy - 1, Play.PlayFab.m_PlayfabData.m_Energy);
        Assert.NotNull(PhotonNetwork.CurrentRoom);
    }

    [Fact]
    public void RetryShowsTheInterstitialAndReloadsSceneZero()
    {
        Play.BotMatch();
        Play.Lose();
        Game_Manager l_Old = Play.Game;
        Play.Click("Retry");
        Play.Seconds(2);
        Assert.Contains("Updated", Play.Log.ToString());
        Assert.NotSame(l_Old, Play.Game);
        Assert.Equal(85, Play.Game.m_GameStatus.m_MMR);
        Assert.True(PhotonNetwork.IsConnectedAndReady);
        Assert.False(Play.Active("Authenticator"));
    }

    [Fact]
    public void FriendlyRoomIsHiddenHasNoBotAndLeavesSLitAlone()
    {
        Play.SignIn();
        Play.Click("Friendly");
        // With the room field empty, PhotonNetwork.JoinRoom is expected to log 'JoinRoom failed'
        // and send nothing.
        Play.Click("JoinFriend");
        Assert.Contains("JoinRoom failed", Play.Log.ToString());
        Play.Type("RoomInput", "den");
        // No room named den exists on the stub server, so a bare join would fail with 'Game does
        // not exist'; the client is still expected inside a hidden den with no bot.
        Play.Click("JoinFriend");
        Play.Seconds(7);
        Assert.Equal("den", PhotonNetwork.CurrentRoom.Name);
        Assert.False(PhotonNetwork.CurrentRoom.IsVisible);
        Assert.False(Play.Photon.m_BotData.m_BotEnemy);
        PhotonServer.OpponentJoins("Rival", Play.Rival("10"));
        Play.Seconds(11);
        Assert.True(Play.Game.m_GameStatus.m_GameStarting);
        Play.Lose();
        Assert.Equal("You Lose !", Play.Text("WinLose"));
        Assert.Equal("", Play.Text("SLitFormula"));
        Assert.Equal(100, Play.Game.m_GameStatus.m_MMR);
    }

    [Fact]
    public void SecondDeviceDrawsTheOpponentAndItsLeavingWins()
    {
        CultureInfo l_Culture = CultureInfo.CurrentCulture;
        // German culture writes decimals with a comma, so the '7.5' expected below checks that the
        // intensity is stored culture-invariantly; the saved culture is put back at the end.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Play.SignIn();
        Play.Click("Play");
        Play.Click("JustPlay");
        Play.Seconds(1);
        PhotonServer.OpponentJoins("Rival", Play.Rival("4.5"));
        Play.Seconds(1);
        // The full room is expected closed, and the rival's 4.5 is expected as an enemy light
        // range of 0.45 with five lit fire icons.
        Assert.False(PhotonNetwork.CurrentRoom.IsOpen);
        Assert.Equal(new[] { "Tester", "S-Lit 100", "Rival", "S-Lit 120" }, new[] { "VersusName1", "VersusSLit1", "VersusName2", "VersusSLit2" }.Select(Play.Text));
        var l_Enemy = Play.Photon.m_PhotonEnemys;
        Assert.Equal(0.45f, l_Enemy.m_EnemyLight.range);
        Assert.Equal(5, Enumerable.Range(0, 10).Count(i => l_Enemy.m_EnemyFireLit.transform.GetChild(i).gameObject.activeSelf));
        Assert.Equal(0.5f, l_Enemy.m_EnemyPaddle.transform.rotation.z);
        Play.Seconds(10);
        Assert.True(Play.Game.m_GameStatus.m_GameStarting);
        Play.Game.m_GameStatus.m_Life.range = 7.5f;
        Engine.Step(Program.c_Frame);
        Assert.Equal("7.5", PhotonNetwork.LocalPlayer.CustomProperties["Intensity"]);
        // PhotonView.RPC records the call in SentToOthers as its name with the arguments in
        // brackets.
        Obstacle_Manager.m_Instance.m_GameObjects.m_Objects[3].GetComponent<Object_Movement>().f_CentreHit();
        Assert.Contains("f_SendBoon(5)", PhotonServer.SentToOthers);
        // OpponentLeaves removes the last device and, when its room is the local one, fires
        // OnPlayerLeftRoom a frame later, which should win the match.
        PhotonServer.OpponentLeaves();
        Play.Seconds(0.1f);
        Assert.Equal("You Win !", Play.Text("WinLose"));
        CultureInfo.CurrentCulture = l_Culture;
    }

    [Fact]
    public void LeaderboardListsBestFirstWithTheOwnRow()
    {
        Play.SignIn();
        // Each AddPlayer makes an account holding only this statistic; GetLeaderboard sorts it
        // descending, so 180, 100 and 60 come back in that order, shown as ranks 1. to 3.
        PlayFabTitle.AddPlayer("Blaze", Scene0.c_Leaderboard, 180);
        PlayFabTitle.AddPlayer("Cinder", Scene0.c_Leaderboard, 60);
        Play.PlayFab.f_SetLeaderboard(100);
        Play.Click("LeaderboardButton");
        Play.Seconds(0.1f);
        Assert.Equal("Name\n\nBlaze\nTester\nCinder\n", Play.Text("Names"));
        Assert.Equal("S-Lit\n\n180\n100\n60\n", Play.Text("SLits"));
        Assert.Equal("Rank\n\n1.\n2.\n3.\n", Play.Text("Ranks"));
        Assert.Equal(new[] { "2.", "Tester", "100" }, new[] { "YourRank", "YourName", "YourSLit" }.Select(Play.Text));
        Play.Click("CloseLeaderboard");
        Assert.False(Play.Active("Leaderboard"));
    }

    [Fact]
    public void SoundToggleMutesEverySource()
    {
        Play.Boot();
        Play.Click("Sound");
        Assert.All(Play.Game.m_GameUI.m_AudioSources, s => Assert.True(s.mute));
        Assert.Equal("XD", Play.Text("SoundIcon"));
        Play.Click("Sound");
        Assert.All(Play.Game.m_GameUI.m_AudioSources, s => Assert.False(s.mute));
        Assert.Equal("IIID", Play.Text("SoundIcon"));
    }

    [Fact]
    public void SmallUiHelpers()
    {
        Play.Boot();
        Play.Click("Website");
        Assert.Contains("OpenURL: https://example.com/", Play.Log.ToString());
        Play.Click("Friendly");
        Assert.True(Play.Active("CreateRoom"));
        Play.Click("CloseCreateRoom");
        Assert.False(Play.Active("CreateRoom"));
        // Button.OnPointerClick invokes onClick only while interactable, so a disabled Sound
        // button is expected to leave the icon at IIID.
        Play.Photon.f_DisableButton(GameObject.Find("Sound"));
        Play.Click("Sound");
        Assert.Equal("IIID", Play.Text("SoundIcon"));
        Play.Game.f_EnableExplosion();
        Assert.True(Play.Active("Explosion"));
        Play.Seconds(1);
        Assert.False(Play.Active("Explosion"));
    }

    [Fact]
    public void QuittingLateInTheCountdownCostsSLitAndLeaves()
    {
        Play.SignIn();
        // Engine.Quit sends OnApplicationQuit to every live script: right after sign-in nothing is
        // saved, while five seconds into a match with an opponent 85 is saved and the next frame
        // leaves the room.
        Engine.Quit();
        Assert.False(PlayerPrefs.HasKey("PlayerMMR"));
        Play.Click("Play");
        Play.Click("JustPlay");
        Play.Seconds(1);
        PhotonServer.OpponentJoins("Rival", Play.Rival("10"));
        Play.Seconds(5);
        Engine.Quit();
        Assert.Equal(85, PlayerPrefs.GetInt("PlayerMMR"));
        Engine.Step(Program.c_Frame);
        Assert.Null(PhotonNetwork.CurrentRoom);
        Play.BotMatch();
        Play.Lose();
        Engine.Quit();
        Assert.Equal(85, PlayerPrefs.GetInt("PlayerMMR"));
    }

    [Fact]
    public void ChannelSelectorShowsItsChannel()
    {
        Play.Boot();
        Assert.Equal("Global", GameObject.Find("ChannelLabel").GetComponent<Text>().text);
        // Ann's message is delivered straight to the chat client, and choosing the channel is
        // expected to show it as 'Ann: hi'.
        Object.FindObjectOfType<ChatGui>().chatClient.Deliver("Global", "Ann", "hi");
        Play.Click("ChannelSelector");
        Assert.Equal("Ann: hi", GameObject.Find("ChatText").GetComponent<Text>().text);
    }

    [Fact]
    public void ChatAppIdWarningUntilSet()
    {
        Play.Boot();
        Assert.StartsWith("<Color=Red>WARNING:", GameObject.Find("ChatAppIdText").GetComponent<Text>().text);
        // Once the chat app id is set, one frame must clear the warning.
        PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat = "chat-app";
        Engine.Step(Program.c_Frame);
        Assert.Equal("", GameObject.Find("ChatAppIdText").GetComponent<Text>().text);
    }
}
