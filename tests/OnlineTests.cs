/*
 * Tests of the online tab, each starting from a fresh boot given by GameTest. Host commands such
 * as "remote-room", "remote-props" and "remote-join", or direct PhotonServer calls, act as other
 * players. Taps then drive the local player, and a short Run lets replies arrive before the
 * checks. The checks cover Photon client state, the room and player grids, which panels are
 * active, and how the match starts. The helpers below share the common setup and checks across
 * tests.
 */
using System;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest
{
    /// <summary>Boot, then the online tab open.</summary>
    static void Online()
    {
        Boot();
        Tap("BtnOnline");
        // The 0.1 s run lets the client reach the master server, so the panel and status are set
        // before the next tap.
        Run(0.1f);
    }

    /// <summary>The room list as shown: "name count/max" per entry.</summary>
    static string[] Rooms()
    {
        // Entries are read in the grid's child order; a room Beta of max 3 with one player reads
        // "Beta 1/3".
        return Obj("GridRoom").transform.Cast<Transform>().Select(t => t.GetComponent<RoomListEntry>())
            .Select(e => e.RoomNameText.text + " " + e.RoomPlayersText.text).ToArray();
    }

    /// <summary>The local player is in a new "Room N" and the quick-room panel is gone.</summary>
    static void AssertCreatedRoom()
    {
        Assert.Equal(ClientState.Joined, PhotonNetwork.NetworkClientState);
        // Rooms the local player creates are named "Room " plus digits.
        Assert.Matches(@"^Room \d+$", PhotonServer.LocalRoomName);
        Assert.False(Obj("PanelQRoom").activeSelf);
    }

    [Fact]
    public void ConnectsAndShowsStatusOnTheOnlineTab()
    {
        Boot();
        // The nickname is set at boot, before the online tab is ever opened.
        Assert.Matches(@"^xxx\d+$", PhotonNetwork.LocalPlayer.NickName);
        Assert.False(Obj("TabOnline").activeSelf);

        Tap("BtnOnline");
        Run(0.1f);
        Assert.Equal("Connection Status : ConnectedToMasterServer", Text("ConnectionStatus"));
        Assert.True(Obj("PanelQRoom").activeSelf);

        Tap("BtnHideTabOnline");
        Assert.False(Obj("TabOnline").activeSelf);
    }

    // The player's own properties start nothing; the room's other player's car is the opponent.
    [Fact]
    public void QuickMatchJoinsTheOpenRoomWithSpaceAndStartsWithTheTabHidden()
    {
        // The number is the room's maximum, so "Full 1" is already full with its one player and
        // quick match has to pick Alpha.
        Do("remote-room Full 1");
        Do("remote-room Alpha");
        Online();
        Tap("BtnQuickMatch");
        Run(0.1f);

        Assert.Equal("Alpha", PhotonServer.LocalRoomName);
        Assert.Equal(ClientState.Joined, PhotonNetwork.NetworkClientState);
        PlayerListEntry entry = Obj("GridPlayer").transform.GetChild(0).GetComponent<PlayerListEntry>();
        Assert.Equal(PhotonNetwork.LocalPlayer.NickName, entry.PlayerNameText.text);
        // Joining alone sets the local body property but starts nothing; the match waits for the
        // other player's properties.
        Assert.Equal(0, PhotonNetwork.LocalPlayer.CustomProperties["body"]);
        Assert.False(MenuControl.isStart);
        Assert.False(Obj("AICar1").activeSelf);

        // Do returns "" when the command succeeds. Here body=2 brings in AICar3, just as body=1
        // brings in AICar2 in the test below.
        Assert.Equal("", Do("remote-props body=2"));
        Run(0.1f);
        Assert.True(MenuControl.isStart);
        Assert.False(Obj("TabOnline").activeSelf);
        Assert.Equal(new[] { "Car1", "AICar3" }, Get<ProCamera2D>("Main Camera").CameraTargets.Select(t => t.name));
    }

    [Fact]
    public void FindRoomListsEachOpenRoomOnce()
    {
        Do("remote-room Alpha");
        Do("remote-room Beta 3");
        Online();
        Tap("BtnFindRoom");
        Run(0.1f);

        Assert.True(Obj("PanelListroom").activeSelf);
        Assert.Equal(ClientState.JoinedLobby, PhotonNetwork.NetworkClientState);
        Assert.Equal(new[] { "Alpha 1/2", "Beta 1/3" }, Rooms());

        Do("remote-room Gamma");
        Run(0.1f);
        Assert.Equal(new[] { "Alpha 1/2", "Beta 1/3", "Gamma 1/2" }, Rooms());
    }

    // The lobby shows Alpha (of 3) and Beta; then Alpha's players change it.
    [Theory]
    [InlineData(1, false, true, new[] { "Beta 1/2" })]              // closed
    [InlineData(1, true, false, new[] { "Beta 1/2" })]              // hidden
    [InlineData(0, true, true, new[] { "Beta 1/2" })]               // removed: everyone left
    [InlineData(2, true, true, new[] { "Alpha 2/3", "Beta 1/2" })]  // changed: replaced
    public void RoomListDropsRoomsThatLeaveAndReplacesChangedOnes(int players, bool open, bool visible, string[] shown)
    {
        // Alpha has a maximum of 3. Each data row then closes it, hides it, empties it or gives it
        // a second player.
        Do("remote-room Alpha 3");
        Do("remote-room Beta");
        Online();
        Tap("BtnFindRoom");
        Run(0.1f);

        // A closed, hidden or empty room leaves the list; any other change redraws the entry with
        // its new count, e.g. "Alpha 2/3".
        PhotonServer.RemoteChangesRoom("Alpha", players, open, visible);
        Run(0.1f);
        Assert.Equal(shown, Rooms());
    }

    // With no room it can join (none, or only a full one), the player creates "Room N" for 2.
    [Theory]
    [InlineData("BtnQuickMatch", null)]
    [InlineData("BtnQuickMatch", "remote-room Full 1")]
    [InlineData("BtnFindRoom", null)]
    public void NoRoomToJoinMakesThePlayerCreateOne(string button, string remote)
    {
        if (remote != null)
        {
            Do(remote);
        }
        Online();
        Tap(button);
        Run(0.1f);
        AssertCreatedRoom();
        Assert.True(Obj("PanelShowRoom").activeSelf);
        // A created room holds 2, so after "Second" joins, a third join throws.
        PhotonServer.RemoteJoinsLocalRoom("Second", null);
        Assert.Throws<InvalidOperationException>(() => PhotonServer.RemoteJoinsLocalRoom("Third", null));
    }

    [Fact]
    public void CreateRoomThenSecondPlayerStartsTheMatch()
    {
        Online();
        Tap("BtnCreateRoom");
        Run(0.1f);
        AssertCreatedRoom();
        Assert.True(Obj("PanelShowRoom").activeSelf);

        // One frame: the answer arrives. (In the next, the opponent's Car.Start draws its parts again.)
        Assert.Equal("", Do("remote-join body=1 weapon1=0 frontwheel=1"));
        // Exactly one frame, so these checks see the state before the opponent's car redraws its
        // parts.
        Engine.Frame();
        Assert.False(Obj("TabOnline").activeSelf);
        Assert.True(Obj("PanelGameplay").activeSelf);
        Assert.True(Obj("UIIngame").activeSelf);
        Assert.False(Obj("BGMenu").activeSelf);
        Assert.True(MenuControl.isStart);
        Assert.True(Obj("AICar2").activeSelf);
        // Only the sent parts appear on AICar2: weapon1 shows, weapon2 was not sent and stays
        // hidden, and frontwheel=1 is attached by the car's first wheel joint.
        Assert.True(Obj("AIWeapon1_2_0").activeSelf);
        Assert.False(Obj("AIWeapon2_2_0").activeSelf);
        Assert.True(Obj("AIFrontWheel2_1").activeSelf);
        Assert.Same(Get<Rigidbody2D>("AIFrontWheel2_1"), Get<Car>("AICar2").GetComponents<WheelJoint2D>()[0].connectedBody);

        Assert.Equal(new[] { Obj("Car1"), Obj("AICar2") }, GameControl.gamecontrol.listCar);
        Assert.Equal(new[] { "Car1", "AICar2" }, Get<ProCamera2D>("Main Camera").CameraTargets.Select(t => t.name));
        Assert.True(Get<ProCamera2D>("Main Camera").enabled);
        // The two cars' wheel motors turn in opposite directions, 400 for the player and −400 for
        // the opponent.
        Assert.All(Obj("Car1").GetComponentsInChildren<WheelJoint2D>(), j => Assert.Equal(400f, j.motor.motorSpeed));
        Assert.All(Obj("AICar2").GetComponentsInChildren<WheelJoint2D>(), j => Assert.Equal(-400f, j.motor.motorSpeed));

        // The crushers move 15 s after the start; the shadows follow both cars meanwhile.
        float x = Obj("MayNghien1").transform.position.x;
        // Running past the 15 s mark lets the crusher start moving.
        Run(15.5f);
        Assert.True(Obj("MayNghien1").transform.position.x > x);
        Assert.Equal(Obj("AICar2").transform.position.x, Obj("ShadowEnemy").transform.position.x);
    }

    // The garage saves a part on car 2 under its slot name + "2" as index + 1 (0 and 10: empty);
    // joining a room sends the index, and nothing for an empty slot.
    [Theory]
    [InlineData("Weapon1", 1, 0)]
    [InlineData("Weapon2", 9, 8)]
    [InlineData("FrontWheel", 3, 2)]
    [InlineData("BackWheel", 2, 1)]
    [InlineData("Weapon1", 10, null)]
    [InlineData("FrontWheel", 0, null)]
    public void JoiningSendsTheSavedLoadout(string slot, int saved, int? sent)
    {
        Garage();
        Tap("BtnNext");
        // The car-2 slot gets the value under test, while the car-1 slot gets 2 so that only car
        // 2's value can explain what is sent. For example, Weapon2 saved as 9 sends 8, and 10
        // sends nothing.
        PlayerPrefs.SetInt(slot + "2", saved);
        PlayerPrefs.SetInt(slot + "1", 2);
        Tap("BtnBackToIdleMenu");
        Run(1f);
        Tap("BtnOnline");
        Tap("BtnCreateRoom");
        Run(0.1f);

        var props = PhotonNetwork.LocalPlayer.CustomProperties;
        Assert.Equal(1, props["body"]);
        Assert.Equal(sent, props.ContainsKey(slot.ToLower()) ? (int?)props[slot.ToLower()] : null);
        // Apart from body and damage1, only the tested slot's key may be present: one key when a
        // part was sent, none otherwise.
        Assert.Equal(sent == null ? 0 : 1, props.Keys.Count(k => !k.Equals("body") && !k.Equals("damage1")));
    }
}
