// The menu jobs: idle menu and garage, settings, lucky spin, coin houses, the extras.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the main menu through a test host: it taps objects by name, advances game time with Run,
/// and checks panels, audio, Spine animations, saved values and labels. The Guid in the path gives
/// each test instance its own save file. Restart writes "key=value" lines into that file and starts
/// the host on it. Dispose clears the PlayerPrefs file path and deletes the file. OpenSpin brings
/// up the lucky-spin panel and waits until it is ready. AssertSettings checks that the stored sound
/// and music values, the static off flags, the muting and the on/off icons all agree.
/// </summary>
public class MenuTests : GameTest, IDisposable
{
    readonly string save = Path.Combine(Path.GetTempPath(), "menutest-" + Guid.NewGuid() + ".txt");

    public void Dispose()
    {
        PlayerPrefs.FilePath = null;
        File.Delete(save);
    }

    /// <summary>A start on a saved game holding these "key=value" lines.</summary>
    void Restart(params string[] saved)
    {
        File.WriteAllLines(save, saved);
        Host.Start(save);
    }

    /// <summary>
    /// Reads the name of the animation playing on track 0 of the named skeleton.
    /// </summary>
    static string Anim(string name) { return Get<SkeletonAnimation>(name).state.GetCurrent(0).AnimationName; }

    [Fact]
    public void GarageOpensAfterASecondWithEngineSoundsAndGoesBack()
    {
        Restart("Weapon11=1");
        Boot();
        AudioSource engine = Get<Car>("Car1").Audio, saw = Get<AudioSource>("Weapon1_1_0");
        // The zoom, the music drop to 0.3 and the looping truck and chainsaw sounds start at the
        // tap itself, before any time passes.
        Tap("BtnGarage");
        Assert.Equal(5.4f, Camera.main.orthographicSize);
        Assert.Equal(0.3f, Music.music.Audio.volume);
        Assert.True(engine.isPlaying && engine.loop);
        Assert.Equal("truck", engine.clip.name);
        Assert.True(saw.isPlaying);
        Assert.Equal("ChainsawSound", saw.clip.name);
        // The panel switch waits about one second: the menu is still hidden at 0.95 s and shown by
        // 1.05 s.
        Run(0.95f);
        Assert.False(Obj("PanelMenu").activeSelf);
        Run(0.1f);
        Assert.True(Obj("PanelMenu").activeSelf);
        Assert.False(Obj("PanelIdleMenu").activeSelf);
        Assert.True(Get<TweenPosition>("KhungInfo").isPlaying && Get<TweenAlpha>("GarageFade").isPlaying);

        // Going back restores music volume 0.5, stops the engine loop and clears the saw clip at
        // once, while the idle menu returns after a similar one-second delay.
        Tap("BtnBackToIdleMenu");
        Assert.Equal(0.5f, Music.music.Audio.volume);
        Assert.False(engine.isPlaying || engine.loop);
        Assert.Null(saw.clip);
        Run(1.05f);
        Assert.True(Obj("PanelIdleMenu").activeSelf);
        Assert.False(Obj("PanelMenu").activeSelf);
        Assert.True(Get<TweenPosition>("IdleMenuTween1").isPlaying);
    }

    [Fact]
    public void SettingsMuteEffectsAndMusicAndPickALanguage()
    {
        Restart("Weapon11=1");
        Boot();
        Tap("BtnSetting");
        Assert.True(Obj("PanelSetting").activeSelf);
        // Muting effects mutes the shared sound source, the car engine and the weapon source but
        // leaves music playing; the checks come after a 0.05 s run.
        Tap("BtnSound");
        Run(0.05f);
        Assert.True(Sound.sound.Audio.mute && Get<Car>("Car1").Audio.mute && Get<AudioSource>("Weapon1_1_0").mute);
        Assert.False(Music.music.Audio.mute);
        Tap("BtnMusic");
        Run(0.05f);
        Assert.True(Music.music.Audio.mute);

        Tap("BtnLanguage");
        Assert.True(Obj("KhungLanguage").activeSelf);
        Tap("Language2");
        Assert.False(Obj("KhungLanguage").activeSelf);
        Assert.Equal("Tieng Viet", Text("LabelCurrentLanguage"));
        // With the language frame open, the first back tap closes only the frame and the second
        // closes the settings panel.
        Tap("BtnLanguage");
        Tap("BtnBackSetting");
        Assert.False(Obj("KhungLanguage").activeSelf);
        Assert.True(Obj("PanelSetting").activeSelf);
        Tap("BtnBackSetting");
        Assert.False(Obj("PanelSetting").activeSelf);
    }

    /// <summary>
    /// A stored value of 1 means off: the static off flag is set, the source is muted and the "off"
    /// image shows, while 0 shows the "on" image.
    /// </summary>
    static void AssertSettings(int sound, int music)
    {
        Assert.Equal(sound, PlayerPrefs.GetInt("sound"));
        Assert.Equal(sound == 1, Sound.soundOff);
        Assert.Equal(sound == 1, Sound.sound.Audio.mute);
        Assert.Equal(sound == 1, Obj("ImgSoundOff").activeSelf);
        Assert.Equal(sound == 0, Obj("ImgSoundOn").activeSelf);
        Assert.Equal(music, PlayerPrefs.GetInt("music"));
        Assert.Equal(music == 1, Music.musicOff);
        Assert.Equal(music == 1, Music.music.Audio.mute);
        Assert.Equal(music == 1, Obj("ImgMusicOff").activeSelf);
        Assert.Equal(music == 0, Obj("ImgMusicOn").activeSelf);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 1)]
    [InlineData(0, 1)]
    public void SettingsToggleEachWayAndAreRestoredAtTheNextStart(int sound, int music)
    {
        // The flags left from before are the opposite of the save: the start must set them.
        Sound.soundOff = sound == 0;
        Music.musicOff = music == 0;
        Restart("sound=" + sound, "music=" + music);
        Run(0.05f);
        AssertSettings(sound, music);
        Tap("BtnSetting");
        Tap("BtnSound");
        Tap("BtnMusic");
        Run(0.05f);
        AssertSettings(1 - sound, 1 - music);
        // Host.Start on the same file, without rewriting it, shows that the toggled values were
        // written back to the save and reloaded, e.g. sound=0 comes back as 1.
        Host.Start(save);
        Run(0.05f);
        AssertSettings(1 - sound, 1 - music);
    }

    /// <summary>
    /// Expects a non-empty reply from Host.Tap on the free-spin button right after opening, then
    /// waits 0.5 s before returning the spin component.
    /// </summary>
    static LuckySpinUI OpenSpin()
    {
        Tap("BtnLuckySpin");
        Assert.True(Obj("PanelLuckySpin").activeSelf);
        Assert.NotEqual("", Host.Tap("BtnFreeSpin"));
        Run(0.5f);
        return Get<LuckySpinUI>("LuckySpin");
    }

    [Fact]
    public void LuckySpinTurnsOntoTheDrawnPrizeAndPaysIt()
    {
        Boot();
        LuckySpinUI spin = OpenSpin();
        Tap("BtnFreeSpin");
        Assert.NotEqual("", Host.Tap("BtnFreeSpin"));
        float turned = 0, z = spin.wheel.eulerAngles.z, first = 0, step = 0;
        while (!Obj("PanelTrathuong").activeSelf)
        {
            Run(1f / 60f);
            // Adding 360 before the modulo keeps the step positive across the wrap: z going from
            // 350 to 10 gives (10 - 350 + 360) % 360 = 20 degrees.
            step = (spin.wheel.eulerAngles.z - z + 360f) % 360f;
            z = spin.wheel.eulerAngles.z;
            if (first == 0) first = step;
            turned += step;
            // Bounds the loop so that a wheel that never stops fails the test instead of hanging.
            Assert.True(turned < 2000f, "the wheel does not stop");
        }
        // The wheel turns between 895 and 1985 degrees in total, and its last frame moves less
        // than a tenth of its first, so it eases to a stop.
        Assert.InRange(turned, 720f + 175f, 1440f + 545f);
        Assert.True(step < first / 10f);
        // Exactly one slot is lit, and it sits within 8 degrees of straight above the wheel
        // centre.
        SpinSlot prize = Assert.Single(spin.slots, s => s.lightUp.activeSelf);
        Assert.InRange(Vector3.Angle(prize.transfrom.position - spin.wheel.position, Vector3.up), 0f, 8f);
        Assert.Equal(prize.num + " COINS", Text("LabelPrize"));

        Tap("BtnReward");
        Assert.False(Obj("PanelTrathuong").activeSelf);
        // The coins count up rather than jump: at 0.1 s the label is strictly between zero and the
        // prize, and by 0.25 s both the label and the stored total equal the prize.
        Run(0.1f);
        Assert.InRange(int.Parse(Text("LblCoinIdle")), 1, prize.num - 1);
        Run(0.15f);
        Assert.Equal(prize.num, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(prize.num.ToString(), Text("LblCoinIdle"));
        Tap("BtnFreeSpin");
    }

    // Scene weights 20 15 10 5 20 15 5 10 (cumulative 20 35 45 50 70 85 90 100); the roll is 0-99.
    [Theory]
    [InlineData(1f, 0, 0)]
    [InlineData(1f, 19, 0)]
    [InlineData(1f, 20, 1)]
    [InlineData(1f, 49, 3)]
    [InlineData(1f, 99, 7)]
    [InlineData(0.5f, 10, 1)]
    [InlineData(0.5f, 60, 0)]
    public void PrizeIsDrawnByWeightsAndIsSlotZeroWhenTheyFallShort(float scale, int roll, int slot)
    {
        LuckySpinUI spin = OpenSpin();
        // Setting each slot's amount to its index makes the label name the drawn slot. With scale
        // 1, a roll equal to a cumulative bound goes to the next slot: 19 gives slot 0 but 20
        // gives slot 1.
        for (int i = 0; i < spin.slots.Length; i++)
        {
            spin.slots[i].num = i;
            spin.slots[i].winrate *= scale;
        }
        // Picks the first seed whose first System.Random draw in 0-99 equals the wanted roll, so
        // the test relies on UnityEngine.Random giving that same first draw. At scale 0.5 the
        // cumulative weights are 10 17.5 22.5 25 35 42.5 45 50: roll 10 lands in slot 1, and roll
        // 60 passes the total of 50, giving slot 0.
        UnityEngine.Random.InitState(Enumerable.Range(0, 10000).First(s => new System.Random(s).Next(0, 100) == roll));
        Tap("BtnFreeSpin");
        Run(1f);
        // Hiding mid-spin freezes the wheel, whose angle is unchanged 0.5 s later, and the prize
        // label is already set.
        Tap("BtnHideLuckySpin");
        Assert.Equal(slot + " COINS", Text("LabelPrize"));
        float z = spin.wheel.eulerAngles.z;
        Run(0.5f);
        Assert.Equal(z, spin.wheel.eulerAngles.z);
        Assert.False(Obj("PanelLuckySpin").activeSelf);
    }

    [Theory]
    [InlineData(2000, "1500")]
    [InlineData(1500, "1500")]
    [InlineData(1499, "1000")]
    [InlineData(1000, "1000")]
    [InlineData(999, "500")]
    [InlineData(500, "500")]
    [InlineData(499, "250")]
    [InlineData(0, "250")]
    public void PrizeIconIsTheHighestTierNotAboveTheAmount(int num, string icon)
    {
        // Every slot gets the same amount, so the drawn slot does not matter. The icon is the
        // highest of 1500, 1000, 500 and 250 not above that amount, and 250 is also used below
        // 250: 1499 shows 1000, and 0 shows 250.
        LuckySpinUI spin = OpenSpin();
        foreach (SpinSlot s in spin.slots) s.num = num;
        Tap("BtnFreeSpin");
        // No time passes between spin and hide, so the icon and label are set when the spin
        // starts.
        Tap("BtnHideLuckySpin");
        Assert.Equal(icon, Get<UISprite>("IconPrize").spriteName);
        Assert.Equal(num + " COINS", Text("LabelPrize"));
    }

    [Fact]
    public void HouseTouchShowsComingSoonAndCancelSetsAllBackToIdle()
    {
        Boot();
        // A tapped house plays touch and shows its coming-soon sign; touch lasts between 1.05 and
        // 1.15 s before touch_idle.
        Tap("House2");
        Assert.Equal("touch", Anim("HouseAnim2"));
        Assert.True(Obj("CommingSoon2").activeSelf);
        Run(1.05f);
        Assert.Equal("touch", Anim("HouseAnim2"));
        Run(0.1f);
        Assert.Equal("touch_idle", Anim("HouseAnim2"));
        // Touching another house first returns the previous one to idle and hides its sign; cancel
        // resets all three.
        Tap("House1");
        Assert.Equal("idle", Anim("HouseAnim2"));
        Assert.False(Obj("CommingSoon2").activeSelf);
        Assert.Equal("touch", Anim("HouseAnim1"));
        Assert.True(Obj("CommingSoon1").activeSelf);
        Tap("BtnCancelChooseHouse");
        for (int i = 1; i <= 3; i++)
        {
            Assert.Equal("idle", Anim("HouseAnim" + i));
            Assert.False(Obj("CommingSoon" + i).activeSelf);
        }
    }

    [Fact]
    public void ExtrasShowFrameTimeTurnPushAndTheCatPlays()
    {
        // Runs without Boot, from the first frame: 660 frames of 1/60 s cover 11 s.
        Transform windmill = Obj("Windmill").transform, sign = Obj("WindmillSign").transform;
        Spine.AnimationState cat = Get<SkeletonAnimation>("Cat1").state;
        var changes = new List<(string name, float at)>();
        for (int f = 1; f <= 660; f++)
        {
            Run(1f / 60f);
            string now = cat.GetCurrent(0).AnimationName;
            // Records an entry only when the track-0 name differs from the last recorded one,
            // stamped with the time after that frame.
            if (changes.Count == 0 || changes[^1].name != now) changes.Add((now, Time.time));
        }
        // 1/60 s is about 16.67 ms, shown to one decimal.
        Assert.Contains("16.7 ms (60 fps)", GUI.drawn);
        Assert.InRange(windmill.eulerAngles.z, 299.9f, 300.1f);
        // An |z - 180| between 179 and 180 means z lies within a degree of zero rotation. The
        // balloon's speed is checked against 660/3600, about 0.183.
        Assert.InRange(Math.Abs(sign.eulerAngles.z - 180f), 179f, 180f);
        Assert.InRange(Get<Rigidbody2D>("Balloon").velocity.y, 660f / 3600 - 0.001f, 660f / 3600 + 0.001f);

        // idle2 first starts between 4 and 5 s, lasts about 1.5 s, and starts again 4 or 5 s after
        // its first start, allowing 0.02 s for frame steps.
        Assert.Equal(new[] { "idle", "idle2", "idle", "idle2" }, changes.Take(4).Select(c => c.name));
        Assert.InRange(changes[1].at, 3.99f, 5.01f);
        Assert.InRange(changes[2].at - changes[1].at, 1.48f, 1.52f);
        float gap = changes[3].at - changes[1].at;
        Assert.True(Math.Abs(gap - 4f) < 0.02f || Math.Abs(gap - 5f) < 0.02f, "idle2 again after " + gap);
    }

    [Fact]
    public void KeyAWipesTheSaveKeyQRebuildsAndClearDataDoesBoth()
    {
        Boot();
        PlayerPrefs.SetInt("Coin", 900);
        PlayerPrefs.SetInt("Level", 4);
        PlayerPrefs.SetInt("Weapon11", 1);
        MenuControl menu = MenuControl.Menu;
        // Key A clears the saved coins, level and weapon but keeps the same menu instance.
        Do("key A");
        Assert.Same(menu, MenuControl.Menu);
        Assert.Equal(0, PlayerPrefs.GetInt("Coin") + PlayerPrefs.GetInt("Level") + PlayerPrefs.GetInt("Weapon11"));

        PlayerPrefs.SetInt("Coin", 900);
        PlayerPrefs.SetInt("Car", 2);
        // Key Q rebuilds the menu from the save: a new instance shows the 900 coins and the car at
        // index 2.
        Do("key Q");
        Assert.NotSame(menu, MenuControl.Menu);
        Assert.Equal("900", Text("LblCoinIdle"));
        Assert.True(MenuControl.Menu.Car[2].activeSelf);

        menu = MenuControl.Menu;
        // Clear data both wipes and rebuilds: a new menu shows no coins, car 0 and the idle panel.
        Tap("BtnClearData");
        Run(0.05f);
        Assert.NotSame(menu, MenuControl.Menu);
        Assert.Equal(0, PlayerPrefs.GetInt("Coin") + PlayerPrefs.GetInt("Car"));
        Assert.Equal("0", Text("LblCoinIdle"));
        Assert.True(MenuControl.Menu.Car[0].activeSelf);
        Assert.True(Obj("PanelIdleMenu").activeSelf);
    }
}
