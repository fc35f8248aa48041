// Shared start for the tests: each test boots the host's GameLobby scene afresh, in memory.
using System;
using System.Linq;
using GameHost;
using LormeTix.Bridge;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    protected GameTest()
    {
        UnityEngine.Random.InitState(7);
        BridgeController.instance.RewardedAdFails = false;
        Host.Start(null);
    }

    protected static string Do(string line) { return Host.Execute(line); }
    protected static void Run(float seconds) { Engine.Run(seconds); }
    protected static GameObject Obj(string name) { return Engine.Find(name); }
    protected static T Get<T>(string name) { return Engine.Find(name).GetComponent<T>(); }
    protected static string Text(string label) { return Get<UILabel>(label).text; }
    protected static void Tap(string button) { Assert.Equal("", Host.Tap(button)); }

    /// <summary>Through the loading screen to the idle menu.</summary>
    protected static void Boot()
    {
        Run(8f);
        Tap("Taptoplay");
    }

    /// <summary>Boot, then the garage open on its first tab.</summary>
    protected static void Garage()
    {
        Boot();
        Tap("BtnGarage");
        Run(1.1f);
    }
}
