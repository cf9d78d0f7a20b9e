/*
 * Lets tests play the game by driving the engine's frame loop. Boot loads scene 0 with console
 * output captured, Seconds and Click advance it frame by frame, and SignIn and BotMatch chain
 * these into longer runs. Screen state is read back by object name. Tests share static engine
 * state, so they run one at a time.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays scene 0 as example/ builds it, on the stand-in player loop, as a player would.
public static class Play
{
    public static StringWriter Log;
    public static Game_Manager Game => Game_Manager.m_Instance;
    public static Photon_GameManager Photon => Photon_GameManager.m_Instance;
    public static Playfab_MainLogin PlayFab => Playfab_MainLogin.m_Instance;

    // A fresh game on this machine; p_BeforeLoad runs before scene 0 loads.
    public static void Boot(Action p_BeforeLoad = null)
    {
        Program.f_SetUpTitle();
        // Each boot swaps in a new writer, so Log holds only the console output of the current
        // run.
        Console.SetOut(Log = new StringWriter());
        p_BeforeLoad?.Invoke();
        Engine.LoadScene(0);
        Seconds(1);
    }

    public static void Seconds(float p_Seconds)
    {
        // Sixty steps per second, rounded up: Seconds(1) runs 60 frames, and Seconds(0.01) still
        // runs one, since 0 < 0.6.
        for (int i = 0; i < p_Seconds * 60; i++) Engine.Step(Program.c_Frame);
    }

    public static void Click(string p_Name)
    {
        // The name doubles as the assertion message, so a failed click reports which object it
        // was.
        Assert.True(Engine.Click(p_Name), p_Name);
        Engine.Step(Program.c_Frame);
    }

    public static void Type(string p_Name, string p_Text) => GameObject.Find(p_Name).GetComponent<TMP_InputField>().text = p_Text;
    /// <summary>
    /// Gives null when no active object has that name, but throws if the object exists without a
    /// TextMeshProUGUI.
    /// </summary>
    public static string Text(string p_Name) => GameObject.Find(p_Name)?.GetComponent<TextMeshProUGUI>().text;
    public static bool Active(string p_Name) => GameObject.Find(p_Name) != null;

    public static void SignIn()
    {
        Boot();
        Type("NameInput", "Tester");
        Click("OK");
        Seconds(1);
    }

    // Ranked: the bot takes over after 5 s, then the 10 s countdown runs.
    public static void BotMatch()
    {
        SignIn();
        Click("Play");
        Click("JustPlay");
        Seconds(16);
    }

    public static void Lose()
    {
        Game.m_GameStatus.m_Life.range = 0;
        Seconds(3);
    }

    public static ExitGames.Client.Photon.Hashtable Rival(string p_Intensity) =>
        new ExitGames.Client.Photon.Hashtable { ["MMR"] = 120, ["Intensity"] = p_Intensity, ["Penghalang"] = "(0, 0, 0.5, 0.5)", ["Score"] = "0.00" };
}
