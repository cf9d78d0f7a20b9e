using System;
using System.Linq;
using UnityEngine;
using Photon.Pun;
using PlayFab;
using TMPro;
using ExitGames.Client.Photon;

// The console host: loads scene 0, plays it at 60 frames a second of game time and reads a player's commands.
public static class Program
{
    public const float c_Frame = 1 / 60f;

    public static void Main()
    {
        f_SetUpTitle();
        // All three use Scene0.c_Leaderboard, the statistic name Scene0 gives the login script, so
        // the board already has rows scored 180, 140 and 60 before the player signs in.
        PlayFabTitle.AddPlayer("Blaze", Scene0.c_Leaderboard, 180);
        PlayFabTitle.AddPlayer("Ember", Scene0.c_Leaderboard, 140);
        PlayFabTitle.AddPlayer("Cinder", Scene0.c_Leaderboard, 60);
        Engine.LoadScene(0);
        Engine.Step(c_Frame);
        string l_Line;
        while ((l_Line = Console.ReadLine()) != null && l_Line.Trim() != "quit")
        {
            // The line is split into at most two parts, so text after the command keeps its
            // spaces; an empty line gives the single word "" and falls to the help text.
            string[] l_Words = l_Line.Trim().Split(' ', 2);
            string l_Rest = l_Words.Length > 1 ? l_Words[1] : "";
            switch (l_Words[0])
            {
                case "click":
                    if (!Engine.Click(l_Rest)) Console.WriteLine("no active object " + l_Rest);
                    break;
                case "type":
                    string[] l_Field = l_Rest.Split(' ', 2);
                    TMP_InputField l_Input = GameObject.Find(l_Field[0])?.GetComponent<TMP_InputField>();
                    if (l_Input == null) Console.WriteLine("no active input " + l_Field[0]);
                    else l_Input.text = l_Field.Length > 1 ? l_Field[1] : "";
                    break;
                case "point":
                    string[] l_Xy = l_Rest.Split(' ');
                    Engine.Point(float.Parse(l_Xy[0]), float.Parse(l_Xy[1]));
                    break;
                case "wait":
                    // The loop runs one step fewer than seconds times 60 because the step after
                    // the switch adds the last one. "wait 1" gives 60 frames (59 here plus 1),
                    // "wait 0.5" gives 30, and anything under 2/60 s gives only that one step.
                    for (int i = (int)(float.Parse(l_Rest) * 60); i > 1; i--) Engine.Step(c_Frame);
                    break;
                case "opponent":
                    PhotonServer.OpponentJoins(l_Rest, new Hashtable { ["MMR"] = 100, ["Intensity"] = "10", ["Penghalang"] = "(0, 0, 0, 1)", ["Score"] = "0.00" });
                    break;
                case "chat":
                    string[] l_Message = l_Rest.Split(' ', 3);
                    // Fewer than three words leaves no text to send, so the help line prints;
                    // "chat Global Ann hi there" sends "hi there" from Ann on Global.
                    if (l_Message.Length < 3) goto default;
                    // Deliver only stores the message in the client; the window's text changes
                    // when ChatGui.ShowChannel next runs for that channel.
                    UnityEngine.Object.FindObjectOfType<ChatGui>().chatClient.Deliver(l_Message[0], l_Message[1], l_Message[2]);
                    break;
                case "opponent-leaves":
                    PhotonServer.OpponentLeaves();
                    break;
                case "show":
                    foreach (var l_Text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => (t.name, t.text))
                        .Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(t => (t.name, t.text))).Where(t => t.text != ""))
                        Console.WriteLine(l_Text.name + ": " + l_Text.text.Replace("\n", " | "));
                    f_ShowScreen();
                    break;
                default:
                    Console.WriteLine("commands: click NAME, type NAME TEXT, point X Y, wait SECONDS, opponent NAME, opponent-leaves, chat CHANNEL SENDER TEXT, show, quit");
                    break;
            }
            Engine.Step(c_Frame);
        }
        Engine.Quit();
    }

    // The stand-in renderer's screen beside its texts: buttons, lives, what flies at the fire, the paddle, images and the blinder.
    private static void f_ShowScreen()
    {
        Console.WriteLine("buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Select(b => b.name + (b.interactable ? "" : " (not interactable)"))));
        // Life and EnemyLife each hold ten dot children from Scene0.f_Dots, and the number printed
        // is how many are active, so 7 means seven of ten lit. A name Find cannot reach is left
        // out.
        foreach (GameObject l_Dots in new[] { GameObject.Find("Life"), GameObject.Find("EnemyLife") }.Where(g => g != null))
            Console.WriteLine(l_Dots.name + ": " + Enumerable.Range(0, l_Dots.transform.childCount).Count(i => l_Dots.transform.GetChild(i).gameObject.activeSelf));
        Transform l_Spawner = UnityEngine.Object.FindObjectOfType<Obstacle_Manager>()?.transform;
        for (int i = 0; i < (l_Spawner?.childCount ?? 0); i++) f_ShowPosition(l_Spawner.GetChild(i).gameObject);
        f_ShowPosition(GameObject.Find("Paddle"));
        foreach (UnityEngine.UI.Image l_Image in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Image>())
            Console.WriteLine(l_Image.name + ": " + l_Image.sprite?.name);
        // Blinder is built inactive and GameObject.Find skips inactive objects, so this line
        // appears only while the blinder is shown.
        if (GameObject.Find("Blinder") != null) Console.WriteLine("Blinder: up");
    }

    private static void f_ShowPosition(GameObject p_Object)
    {
        if (p_Object == null || !p_Object.activeInHierarchy) return;
        Vector3 l_Screen = Camera.main.WorldToScreenPoint(p_Object.transform.position);
        Console.WriteLine(p_Object.name + " at " + Mathf.Round(l_Screen.x) + " " + Mathf.Round(l_Screen.y));
    }

    // A fresh game on this machine: the stand-in services' state, and the title's settings as its admin keeps them.
    public static void f_SetUpTitle()
    {
        Engine.Reset();
        PhotonServer.Reset();
        PlayFabTitle.Reset();
        GoogleMobileAds.Api.MobileAds.Reset();
        PlayFabTitle.Data["Game Version"] = Scene0.c_Version;
        // LoadScene(0) in Main builds through this registration, so this must run before that
        // call.
        Engine.Register(0, Scene0.f_Build);
    }
}
