/*
 * Tests that drive the game through the Play helper and Engine.Step and then assert on UI text,
 * PlayerPrefs, pool children, boon timers and Photon state. Each test first calls Play.BotMatch,
 * Boot, SignIn or the title setup, because singletons such as Obstacle_Manager.m_Instance,
 * Hand_Movement.m_Instance and Play.Game carry over between calls. Most tests set fields directly
 * and then call one game method, so each rule is checked without playing a full match.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

// The rules the jobs rest on.
public class RuleTests
{
    [Fact]
    public void SLitWinAddsTwentyFiveDoubleFiftyCountingEndsAndNoOfferWithoutTickets()
    {
        // Each pass starts its own bot match, so the double and plain results come from separate
        // wins: 150 against 125, a gap of 25.
        foreach (bool l_Double in new[] { false, true })
        {
            Play.BotMatch();
            Play.Game.m_GameStatus.m_DoubleMMR = l_Double;
            // A zero enemy light range followed by three seconds is the route this test takes to a
            // win; every assertion after it reads the result of that win.
            Play.Photon.m_PhotonEnemys.m_EnemyLight.range = 0;
            Play.Seconds(3);
            Assert.Equal(l_Double ? "S-Lit : 150" : "S-Lit : 125", Play.Text("SLitFormula"));
            Assert.Equal(l_Double ? 150 : 125, PlayerPrefs.GetInt("PlayerMMR"));
            Assert.Equal(l_Double ? "Double Lit Up" : "Lit Up", Play.Game.m_GameUI.m_MMRAnimation.lastPlayed);
            // Clearing lastPlayed and stepping one frame checks that the MMR animation plays once
            // and not again on every frame.
            Play.Game.m_GameUI.m_MMRAnimation.lastPlayed = null;
            Engine.Step(Program.c_Frame);
            Assert.Null(Play.Game.m_GameUI.m_MMRAnimation.lastPlayed);
        }
        Play.BotMatch();
        // With m_SLitLosing at zero, a loss is expected to show 85 and to leave the Protection
        // object inactive.
        Play.PlayFab.m_PlayfabData.m_SLitLosing = 0;
        Play.Lose();
        Assert.Equal("S-Lit : 85", Play.Text("SLitFormula"));
        Assert.False(Play.Active("Protection"));
    }

    [Fact]
    public void LevelCurveAddsAWindEveryTenSecondsAndAPowerUpEveryTwentyUpToFive()
    {
        Play.Boot();
        var l_Status = Play.Game.m_GameStatus;
        // The list crosses 10 and 20 seconds and repeats calls after each mark, and the asserts
        // still expect only two more objects and one more power-up than the values read through
        // l_Status. Repeated calls past a mark therefore must not add again.
        foreach (float l_Second in new[] { 9.9f, 10f, 10.5f, 11f, 19.9f, 20f, 20.5f })
        {
            Play.Game.m_GameStatus.m_SurvivingSeconds = l_Second;
            Play.Game.f_LevelCurving();
        }
        Assert.Equal(l_Status.m_MaxObjects + 2, Play.Game.m_GameStatus.m_MaxObjects);
        Assert.Equal(l_Status.m_MaxPowerup + 1, Play.Game.m_GameStatus.m_MaxPowerup);
        // At 5, calls at 21 and 40 seconds leave m_MaxPowerup unchanged, so 5 acts as the cap.
        Play.Game.m_GameStatus.m_MaxPowerup = 5;
        foreach (float l_Second in new[] { 21f, 40f })
        {
            Play.Game.m_GameStatus.m_SurvivingSeconds = l_Second;
            Play.Game.f_LevelCurving();
        }
        Assert.Equal(5, Play.Game.m_GameStatus.m_MaxPowerup);
    }

    [Fact]
    public void BoonsRunOutTheHighestIndexShowsItsVignetteAndSpeedUpBeatsSlowDown()
    {
        Play.Boot();
        Game_Manager l_Game = Play.Game;
        // Each activation plays audio source 3 once, so two activations give timesPlayed 2.
        l_Game.f_ActivatingBoons(1);
        l_Game.f_ActivatingBoons(5);
        Assert.Equal(2, l_Game.m_GameUI.m_AudioSources[3].timesPlayed);
        // With boons 1 and 5 active, one tick of every index shows the Blinder vignette of the
        // highest index, 5, and lowers its duration below 5.
        for (int i = 0; i < 6; i++) l_Game.f_BoonDurations(i);
        Assert.Equal("Blinder", l_Game.m_GameUI.m_Vignette.sprite.name);
        Assert.True(l_Game.m_GameUI.m_BlinderGameObject.activeSelf);
        Assert.True(l_Game.m_GameBoons[5].m_CurrentDuration < 5);

        // A wind at y 5 moving toward the fire with speed 0.1 is expected at 4.95 after one step.
        var l_Wind = Obstacle_Manager.m_Instance.m_GameObjects.m_Objects[0].GetComponent<Object_Movement>();
        l_Wind.m_Target = l_Game.m_GameUI.m_Fire;
        l_Wind.m_Speed = 0.1f;
        l_Wind.transform.position = new Vector3(0, 5, 0);
        l_Wind.f_ObjectMovementFormula();
        Assert.Equal(4.95f, l_Wind.transform.position.y, 4);
        // Boon 0 is activated while boon 1 is still running, and the next step reaches 4.75, a
        // drop of 0.25 against 0.05, so boon 0's effect wins.
        l_Game.f_ActivatingBoons(0);
        l_Game.f_BoonDurations(0);
        l_Wind.f_ObjectMovementFormula();
        Assert.Equal(4.75f, l_Wind.transform.position.y, 4);

        // Setting the duration to zero before a tick ends boon 5, which brings back the UIMask
        // sprite and hides the blinder.
        l_Game.m_GameBoons[5].m_CurrentDuration = 0;
        l_Game.f_BoonDurations(5);
        Assert.Equal("UIMask", l_Game.m_GameUI.m_Vignette.sprite.name);
        Assert.False(l_Game.m_GameUI.m_BlinderGameObject.activeSelf);
        Assert.False(l_Game.m_GameBoons[5].m_IsBoonsActive);
    }

    [Fact]
    public void PowerUpsActOnTheFire()
    {
        Play.BotMatch();
        Game_Manager l_Game = Play.Game;
        // Pool prefabs are indexed by the e_Type value, so the enum order must match m_Objects.
        Object_Movement f_PowerUp(Object_Movement.e_Type p_Type) => Obstacle_Manager.m_Instance.m_GameObjects.m_Objects[(int)p_Type].GetComponent<Object_Movement>();
        // Range 8 plus one LifeExtender hit is expected to give 10.
        l_Game.m_GameStatus.m_Life.range = 8;
        f_PowerUp(Object_Movement.e_Type.LifeExtender).f_CentreHit();
        Assert.Equal(10, l_Game.m_GameStatus.m_Life.range);
        f_PowerUp(Object_Movement.e_Type.SpeedDown).f_CentreHit();
        f_PowerUp(Object_Movement.e_Type.LessWind).f_CentreHit();
        Assert.True(l_Game.m_GameBoons[1].m_CurrentDuration > 0 && l_Game.m_GameBoons[4].m_CurrentDuration > 0);
        // With the power-up limit at zero, the counter at zero and the first eight children off,
        // half a second must spawn exactly one object.
        l_Game.m_GameStatus.m_MaxPowerup = 0;
        Obstacle_Manager.m_Instance.m_CurrentObjects = 0;
        foreach (Transform t in Enumerable.Range(0, 8).Select(Obstacle_Manager.m_Instance.transform.GetChild)) t.gameObject.SetActive(false);
        Play.Seconds(0.5f);
        Assert.Equal(1, Obstacle_Manager.m_Instance.m_CurrentObjects);
        f_PowerUp(Object_Movement.e_Type.Detonate).f_CentreHit();
        Assert.True(Play.Active("Explosion") && l_Game.m_GameBoons[2].m_CurrentDuration > 0);
        // In a bot match a SpeedUp hit sends nothing to other players and leaves boon 0 without a
        // positive duration.
        PhotonServer.SentToOthers.Clear();
        f_PowerUp(Object_Movement.e_Type.SpeedUp).f_CentreHit();
        Assert.Empty(PhotonServer.SentToOthers);
        Assert.False(l_Game.m_GameBoons[0].m_CurrentDuration > 0);
    }

    [Fact]
    public void PoolReusesByNameAndTheBombClearsOnlyWinds()
    {
        Play.Boot();
        Obstacle_Manager l_Pool = Obstacle_Manager.m_Instance;
        GameObject l_Prefab = l_Pool.m_GameObjects.m_Objects[0];
        // The first call activates the pool child itself; the second finds it busy and adds a
        // clone at child index 8.
        l_Pool.f_ObjectPooling(l_Prefab);
        Assert.True(l_Prefab.activeSelf);
        l_Pool.f_ObjectPooling(l_Prefab);
        Transform l_Clone = l_Pool.transform.GetChild(8);
        Assert.Equal("NormalWind(Clone)", l_Clone.name);
        Assert.Same(l_Clone.GetComponent<TrailRenderer>(), l_Clone.GetComponent<Object_Movement>().m_Particle);
        l_Clone.gameObject.SetActive(false);
        // A deactivated clone with the same name is reused, so the child count stays at 9.
        l_Pool.f_ObjectPooling(l_Prefab);
        Assert.Equal(9, l_Pool.transform.childCount);
        Assert.True(l_Clone.gameObject.activeSelf);

        // After one frame the explosion resets m_CurrentObjects from 2 to 0, while
        // m_CurrentPowerups stays 1 and power-up object 7 stays active.
        l_Pool.f_ObjectPooling(l_Pool.m_GameObjects.m_Objects[7]);
        l_Pool.m_CurrentObjects = 2;
        l_Pool.m_CurrentPowerups = 1;
        Play.Game.f_EnableExplosion();
        Engine.Step(Program.c_Frame);
        Assert.Equal(0, l_Pool.m_CurrentObjects);
        Assert.Equal(1, l_Pool.m_CurrentPowerups);
        Assert.True(l_Pool.m_GameObjects.m_Objects[7].activeSelf);
    }

    [Fact]
    public void StringToQuaternionReadsWithAndWithoutParentheses()
    {
        Play.Boot();
        Quaternion l_Turn = Quaternion.AngleAxis(30, new Vector3(0, 0, 1));
        // Quaternion.ToString writes the parenthesised "(x, y, z, w)" form, and the second call
        // passes the bare form.
        Assert.Equal(l_Turn.z, Hand_Movement.m_Instance.StringToQuaternion(l_Turn.ToString()).z, 4);
        Assert.Equal(0.5f, Hand_Movement.m_Instance.StringToQuaternion("0, 0.5, 0, 1").y);
    }

    [Fact]
    public void JoinRoomNeedsEnergyUnlessUnlimited()
    {
        Play.SignIn();
        // At zero energy the join fails; with m_UnlimitedGame set it succeeds and takes no energy.
        Play.PlayFab.m_PlayfabData.m_Energy = 0;
        Play.Photon.f_JoinRoom();
        Play.Seconds(0.5f);
        Assert.Null(PhotonNetwork.CurrentRoom);
        Play.Photon.m_PhotonData.m_UnlimitedGame = true;
        Play.Photon.f_JoinRoom();
        Play.Seconds(0.5f);
        Assert.NotNull(PhotonNetwork.CurrentRoom);
        Assert.Equal(0, Play.PlayFab.m_PlayfabData.m_Energy);
    }

    [Fact]
    public void FailedAdsLoadGoStraightToTheMatchRetryReloadsAndIOSTakesItsOwnIds()
    {
        Program.f_SetUpTitle();
        Engine.LoadScene(0);
        // With test IDs off, an invalid Android unit makes the load fail, and the status text
        // shows the failure.
        Ads_RewardedVideo.m_Instance.m_UseTestingID = false;
        Ads_RewardedVideo.m_Instance.m_AndroidRewardedID = "not-an-ad-unit";
        Play.Seconds(0.5f);
        Assert.Contains("Video Not Loaded : ", Play.Text("RewardedStatus"));
        Play.Type("NameInput", "Tester");
        Play.Click("OK");
        Play.Seconds(1);
        // Because no rewarded video loaded, Play starts the match without the DoubleOffer panel
        // and leaves energy at 14.
        Play.Click("Play");
        Assert.False(Play.Active("DoubleOffer"));
        Assert.Equal(14, Play.PlayFab.m_PlayfabData.m_Energy);

        Game_Manager l_Old = Play.Game;
        // A failed interstitial load sets m_IsAdLoaded to 2 and keeps the same Game_Manager.
        Ads_Interstitial.m_Instance.m_UseTestingID = false;
        Ads_Interstitial.m_Instance.f_RegisterInterstitial();
        Play.Seconds(0.1f);
        Assert.Equal(2, l_Old.m_GameStatus.m_IsAdLoaded);
        Assert.Same(l_Old, Play.Game);

        // On IPhonePlayer the iOS ID is used and the load sets m_IsAdLoaded to 1.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Ads_Interstitial.m_Instance.m_iOSInterstitialID = "ca-app-pub-1/2";
        Ads_Interstitial.m_Instance.f_RegisterInterstitial();
        Play.Seconds(0.1f);
        Assert.Equal(1, l_Old.m_GameStatus.m_IsAdLoaded);
        // With m_IsAdLoaded forced to 2, f_Retry is expected to reload and produce a new
        // Game_Manager.
        l_Old.m_GameStatus.m_IsAdLoaded = 2;
        l_Old.f_Retry();
        Play.Seconds(0.1f);
        Assert.NotSame(l_Old, Play.Game);
    }
}
