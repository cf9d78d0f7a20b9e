/*
 * Builds scene 0 in code each time Engine loads it. It creates GameObjects by name under their
 * parents, adds the components the scripts read and sets their fields. It also wires button clicks
 * to Game_Manager, Playfab_MainLogin, Photon_GameManager and Ads_RewardedVideo, which all sit on
 * one Managers object. f_Make underlies every other helper: f_Text adds a label, f_Dots a row of
 * ten children, and f_Button a Button whose click runs its actions in order through f_Event. Names
 * matter, because Program finds, clicks and types into objects by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Photon.Pun;
using TMPro;

// Scene 0 as the game's scene holds it: only the objects, components and field values that the scripts read.
public static class Scene0
{
    public const string c_Version = "1.0";
    public const string c_Leaderboard = "S-Lit";

    public static void f_Build()
    {
        var l_Camera = f_Make("MainCamera", null);
        l_Camera.tag = "MainCamera";
        // The camera is tagged MainCamera so Camera.main finds it; Program projects object
        // positions to the screen through it, from ten units back on z.
        l_Camera.transform.position = new Vector3(0, 0, -10);
        l_Camera.AddComponent<Camera>();

        var l_Managers = f_Make("Managers", null);
        var l_Game = l_Managers.AddComponent<Game_Manager>();
        var l_Login = l_Managers.AddComponent<Playfab_MainLogin>();
        l_Managers.AddComponent<PhotonView>();
        var l_Photon = l_Managers.AddComponent<Photon_GameManager>();
        l_Managers.AddComponent<Ads_Initialization>().m_UseTestingID = true;
        l_Managers.AddComponent<Ads_Interstitial>().m_UseTestingID = true;
        var l_Rewarded = l_Managers.AddComponent<Ads_RewardedVideo>();
        l_Rewarded.m_UseTestingID = true;

        var l_Audio = f_Make("Audio", null);
        l_Game.m_GameUI.m_AudioSources = new[] { l_Audio.AddComponent<AudioSource>(), l_Audio.AddComponent<AudioSource>(), l_Audio.AddComponent<AudioSource>(), l_Audio.AddComponent<AudioSource>() };

        // Sign-in canvases
        l_Login.m_GameObjectCanvas.m_AuthenticatorCanvas = f_Make("Authenticator", null);
        // NewPlayer starts inactive. NameInput is stored as m_NewName, which Program's type
        // command can fill before OK is clicked, and OK calls f_PlayerNewAccount.
        var l_NewPlayer = l_Login.m_GameObjectCanvas.m_NewPlayerCanvas = f_Make("NewPlayer", null, false);
        l_Login.m_GameUI.m_NewName = f_Make("NameInput", l_NewPlayer).AddComponent<TMP_InputField>();
        f_Button("OK", l_NewPlayer, l_Login.f_PlayerNewAccount);
        l_Login.m_PlayfabData.m_TitleID = "5E1F7";
        // This is the same statistic name Program seeds its three players under, so they appear on
        // this leaderboard.
        l_Login.m_PlayfabData.m_LeaderboardName = c_Leaderboard;
        l_Login.m_PlayfabData.m_EndPosition = 10;

        // Main menu
        var l_Menu = l_Photon.m_PhotonUI.m_MainMenuCanvas = f_Make("MainMenu", null);
        var l_CreateRoom = l_Photon.m_PhotonUI.m_CreateRoomCanvas = f_Make("CreateRoom", null, false);
        var l_DoubleOffer = f_Make("DoubleOffer", l_Menu, false);
        // DoubleOffer starts hidden inside the menu and is handed to f_OpeningRoom. Its two
        // buttons close it either after starting a rewarded video or before calling f_JoinRoom.
        f_Button("Play", l_Menu, () => l_Photon.f_OpeningRoom(l_DoubleOffer));
        // Listeners run in the order given: set index 1, load the video, then close the offer.
        // Index 1 is the position of the f_DoubleMMR event in m_GetRewardMethod.
        f_Button("WatchDouble", l_DoubleOffer, () => l_Rewarded.f_OpeningIndex(1), l_Rewarded.f_LoadRewardedVideo, () => l_Game.f_CloseGameObject(l_DoubleOffer));
        f_Button("JustPlay", l_DoubleOffer, () => l_Game.f_CloseGameObject(l_DoubleOffer), l_Photon.f_JoinRoom);
        f_Button("Friendly", l_Menu, () => l_Photon.f_ObjectController(l_CreateRoom));
        f_Button("LeaderboardButton", l_Menu, l_Login.f_GetLeaderboard);
        f_Button("Sound", l_Menu, l_Game.f_AudioListen);
        // Index 2 is the position of the f_AddVirtualCurrency event in m_GetRewardMethod.
        f_Button("EnergyVideo", l_Menu, () => l_Rewarded.f_OpeningIndex(2), l_Rewarded.f_LoadRewardedVideo);
        f_Button("Website", l_Menu, () => l_Game.f_URL("https://example.com/"));
        l_Game.m_GameUI.m_SoundIcon = f_Text("SoundIcon", l_Menu, "IIID");
        l_Game.m_GameUI.m_MainMenuSlit = f_Text("MainMenuSlit", l_Menu);
        // This array is parallel with m_RechargeEnergy below: position i there is the recharge
        // text for the counter at position i here.
        l_Login.m_GameUI.m_Energies = new[] { f_Text("Energy", l_Menu), f_Text("SLitWinning", l_Menu), f_Text("SLitLosing", l_Menu) };
        l_Login.m_GameUI.m_RechargeEnergy = new[] { f_Text("EnergyRecharge", l_Menu), f_Text("SLitWinningRecharge", l_Menu), f_Text("SLitLosingRecharge", l_Menu) };
        l_Login.m_GameUI.m_VersionText = f_Text("Version", l_Menu, c_Version);
        l_Photon.m_PhotonTexts.m_CurrentOnlinePlayer = f_Text("CurrentOnline", l_Menu);
        l_Rewarded.m_RewardedVideo = f_Text("RewardedStatus", l_Menu);

        // Friendly room
        l_Photon.m_PhotonTexts.m_RoomName = f_Make("RoomInput", l_CreateRoom).AddComponent<TMP_InputField>();
        // RoomInput is stored as m_RoomName; Program fills it with, for example, "type RoomInput
        // abc" before JoinFriend is clicked.
        f_Button("JoinFriend", l_CreateRoom, l_Photon.f_CreateCustomRoom);
        f_Button("CloseCreateRoom", l_CreateRoom, () => l_Game.f_CloseGameObject(l_CreateRoom));

        // Leaderboard
        var l_Board = l_Login.m_GameObjectCanvas.m_LeaderboardCanvas = f_Make("Leaderboard", null, false);
        l_Login.m_GameUI.m_RankText = f_Text("Ranks", l_Board);
        l_Login.m_GameUI.m_NameText = f_Text("Names", l_Board);
        l_Login.m_GameUI.m_MMRText = f_Text("SLits", l_Board);
        l_Login.m_GameUI.m_YourRankText = f_Text("YourRank", l_Board);
        l_Login.m_GameUI.m_YourNameText = f_Text("YourName", l_Board);
        l_Login.m_GameUI.m_YourMMRText = f_Text("YourSLit", l_Board);
        f_Button("CloseLeaderboard", l_Board, l_Login.f_CloseLeaderboard);

        // Match start
        var l_Starting = l_Photon.m_PhotonUI.m_StartingCanvas = f_Make("Starting", null);
        l_Photon.m_PhotonTexts.m_StartingTime = f_Text("StartingTime", l_Starting);
        l_Photon.m_PhotonTexts.m_VersusNames1 = f_Text("VersusName1", l_Starting);
        l_Photon.m_PhotonTexts.m_VersusNames2 = f_Text("VersusName2", l_Starting);
        l_Photon.m_PhotonTexts.m_MMR1 = f_Text("VersusSLit1", l_Starting);
        l_Photon.m_PhotonTexts.m_MMR2 = f_Text("VersusSLit2", l_Starting);
        l_Photon.m_PhotonTexts.m_RoomNameText = f_Text("RoomNameText", l_Starting);
        // Rooms hold two players and the countdown value is 10. The bot names repeat the three
        // names Program puts on the leaderboard.
        l_Photon.m_PhotonData.m_MaxPlayer = 2;
        l_Photon.m_PhotonData.m_CountDownTime = 10;
        l_Photon.m_BotData.m_BotTime = 5;
        l_Photon.m_BotData.m_BotNames = new List<string> { "Blaze", "Ember", "Cinder" };

        // In-game UI: own lives, the opponent's fire, vignette and blinder
        var l_MainUI = l_Photon.m_PhotonUI.m_MainUICanvas = f_Make("MainUI", null, false);
        // Each dot row has ten children (Life0 to Life9, EnemyLife0 to EnemyLife9), and Program
        // prints how many of them are active.
        l_Game.m_GameUI.m_PlayerLife = f_Dots("Life", l_MainUI);
        l_Photon.m_PhotonEnemys.m_EnemyFireLit = f_Dots("EnemyLife", l_MainUI);
        l_Photon.m_PhotonEnemys.m_EnemyFireSize = f_Make("EnemyFire", l_MainUI);
        l_Photon.m_PhotonEnemys.m_EnemyLight = l_Photon.m_PhotonEnemys.m_EnemyFireSize.AddComponent<Light>();
        l_Photon.m_PhotonEnemys.m_EnemyLight.range = 1;
        l_Photon.m_PhotonEnemys.m_EnemyParticleSize = f_Make("EnemyParticles", l_MainUI);
        l_Photon.m_PhotonEnemys.m_EnemyPaddle = f_Make("EnemyPaddle", l_MainUI);
        l_Game.m_GameUI.m_Vignette = f_Make("Vignette", l_MainUI).AddComponent<Image>();
        // The chained assignment stores one Sprite, named UIMask, both as the vignette's starting
        // sprite and as m_UIMask.
        l_Game.m_GameUI.m_Vignette.sprite = l_Game.m_GameUI.m_UIMask = new Sprite { name = "UIMask" };
        l_Game.m_GameUI.m_BlinderGameObject = f_Make("Blinder", l_MainUI, false);

        // Match end
        var l_Finishing = l_Game.m_GameUI.m_FinishingCanvas = f_Make("Finishing", null, false);
        l_Game.m_GameUI.m_WinLoseText = f_Text("WinLose", l_Finishing);
        l_Game.m_GameUI.m_MMRFormulaText = f_Text("SLitFormula", l_Finishing);
        l_Game.m_GameUI.m_MMRAnimation = l_Finishing.AddComponent<Animator>();
        // Protection is built inactive inside the call and kept as m_MMRProtection. Its click sets
        // index 0, the position of the event that runs f_Protection and then f_RecalculateMMR.
        f_Button(l_Game.m_GameUI.m_MMRProtection = f_Make("Protection", l_Finishing, false), () => l_Rewarded.f_OpeningIndex(0), l_Rewarded.f_LoadRewardedVideo);
        var l_Retry = f_Make("Retry", l_Finishing);
        // f_Retry runs first, and then f_DisableButton receives the Retry object itself.
        f_Button(l_Retry, l_Game.f_Retry, () => l_Photon.f_DisableButton(l_Retry));
        // Each UnityEvent calls its listeners in the order passed to f_Event, so f_Protection runs
        // before f_RecalculateMMR.
        l_Rewarded.m_GetRewardMethod = new[] { f_Event(l_Photon.f_Protection, l_Game.f_RecalculateMMR), f_Event(l_Photon.f_DoubleMMR), f_Event(l_Login.f_AddVirtualCurrency) };

        // Gameplay: the fire, the hand and its paddle, the explosion and the spawner with its prefabs
        var l_Gameplay = l_Photon.m_PhotonUI.m_MasterGameplay = f_Make("Gameplay", null);
        var l_Fire = l_Game.m_GameUI.m_Fire = f_Make("Fire", l_Gameplay);
        // The fire is tagged Centre and handed to Obstacle_Manager as m_Centre; its Light is the
        // m_Life that Game_Manager keeps.
        l_Fire.tag = "Centre";
        l_Fire.AddComponent<SphereCollider>();
        l_Game.m_GameStatus.m_Life = l_Fire.AddComponent<Light>();
        l_Game.m_GameStatus.m_MaxObjects = 3;
        l_Game.m_GameStatus.m_MaxPowerup = 1;
        l_Game.m_GameUI.m_Particles = f_Make("Particles", l_Gameplay);
        var l_Hand = f_Make("Hand", l_Gameplay);
        l_Hand.AddComponent<Hand_Movement>();
        var l_Paddle = f_Make("Paddle", l_Hand);
        l_Paddle.tag = "Penghalang";
        // As a child of Hand, the paddle sits 1.5 units along Hand's local x axis and follows
        // Hand's position and rotation.
        l_Paddle.transform.localPosition = new Vector3(1.5f, 0, 0);
        l_Paddle.AddComponent<SphereCollider>().radius = 0.6f;
        // Explosion starts inactive, tagged Bomb, with a radius-8 collider. Its Animator clip
        // lasts 0.5 s and names f_DisableAnimation as its end event, and Animation_Disable sits on
        // the same object.
        var l_Explosion = l_Game.m_GameUI.m_ExplodeAnimation = f_Make("Explosion", l_Gameplay, false);
        l_Explosion.tag = "Bomb";
        l_Explosion.AddComponent<SphereCollider>().radius = 8;
        l_Explosion.AddComponent<Animation_Disable>();
        var l_Clip = l_Explosion.AddComponent<Animator>();
        l_Clip.clipLength = 0.5f;
        l_Clip.clipEndEvent = "f_DisableAnimation";

        var l_Obstacles = f_Make("Obstacles", l_Gameplay).AddComponent<Obstacle_Manager>();
        l_Obstacles.m_GameObjects.m_Centre = l_Fire;
        l_Obstacles.m_ObjectsData.m_MinBound = new Vector2(-3, -5.5f);
        l_Obstacles.m_ObjectsData.m_MaxBound = new Vector2(3, 5.5f);
        l_Obstacles.m_GameObjects.m_Objects = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            // Slot i gets enum value i, so m_Objects[i] holds the prefab of type (e_Type)i. Slot 0
            // is named and tagged NormalWind, while slots 1 to 7 take their enum name and the
            // Powerup tag.
            var l_Type = (Object_Movement.e_Type)i;
            var l_Prefab = l_Obstacles.m_GameObjects.m_Objects[i] = f_Make(i == 0 ? "NormalWind" : l_Type.ToString(), l_Obstacles.gameObject, false);
            l_Prefab.tag = i == 0 ? "NormalWind" : "Powerup";
            l_Prefab.AddComponent<SphereCollider>().radius = 0.2f;
            var l_Movement = l_Prefab.AddComponent<Object_Movement>();
            l_Movement.m_ThisType = l_Type;
            l_Movement.m_Particle = l_Prefab.AddComponent<TrailRenderer>();
        }

        // Boons: 0 speed up, 1 speed down, 2 detonate, 3 more wind, 4 less wind, 5 blinder
        string[] l_Boons = { "Speed Up", "Speed Down", "Detonate", "More Wind", "Less Wind", "Blinder" };
        l_Game.m_GameBoons = new Game_Manager.s_GameBoons[6];
        // All six boons share a maximum duration of 5 and a value of 2. Each vignette Sprite is
        // named after its boon, so index 5 uses a sprite named Blinder.
        for (int i = 0; i < 6; i++)
            l_Game.m_GameBoons[i] = new Game_Manager.s_GameBoons { m_BoonsName = l_Boons[i], m_MaxDurations = 5, m_BoonValue = 2, m_Vignette = new Sprite { name = l_Boons[i] } };

        // Chat
        var l_Chat = f_Make("Chat", null).AddComponent<ChatGui>();
        l_Chat.CurrentChannelText = f_Make("ChatText", l_Chat.gameObject).AddComponent<Text>();
        var l_Selector = f_Make("ChannelSelector", null).AddComponent<ChannelSelector>();
        f_Make("ChannelLabel", l_Selector.gameObject).AddComponent<Text>();
        l_Selector.SetChannel("Global");
        f_Make("ChatAppIdWarning", null).AddComponent<ChatAppIdCheckerUI>().Description = f_Make("ChatAppIdText", null).AddComponent<Text>();
    }

    private static GameObject f_Make(string p_Name, GameObject p_Parent, bool p_Active = true)
    {
        var l_Object = new GameObject(p_Name);
        // A null parent passes null here, which leaves the object at the root.
        l_Object.transform.SetParent(p_Parent?.transform);
        // Active state is set last and applies to this object only, so a child built active under
        // an inactive canvas stays hidden until the canvas is shown.
        l_Object.SetActive(p_Active);
        return l_Object;
    }

    private static TextMeshProUGUI f_Text(string p_Name, GameObject p_Parent, string p_Text = "")
    {
        var l_Text = f_Make(p_Name, p_Parent).AddComponent<TextMeshProUGUI>();
        l_Text.text = p_Text;
        return l_Text;
    }

    private static GameObject f_Dots(string p_Name, GameObject p_Parent)
    {
        var l_Dots = f_Make(p_Name, p_Parent);
        // Children are named after the parent plus 0 to 9, for example Life0 to Life9, and all
        // start active.
        for (int i = 0; i < 10; i++) f_Make(p_Name + i, l_Dots);
        return l_Dots;
    }

    private static UnityEvent f_Event(params UnityAction[] p_Calls)
    {
        var l_Event = new UnityEvent();
        foreach (UnityAction c in p_Calls) l_Event.AddListener(c);
        return l_Event;
    }

    private static void f_Button(string p_Name, GameObject p_Parent, params UnityAction[] p_Calls) => f_Button(f_Make(p_Name, p_Parent), p_Calls);

    private static void f_Button(GameObject p_Object, params UnityAction[] p_Calls) => p_Object.AddComponent<Button>().onClick = f_Event(p_Calls);
}
