// The garage jobs: choose a car, tabs and parts, fit and unfit, upgrade with coins.
using System;
using System.IO;
using System.Linq;
using GameHost;
using LormeTix.Bridge;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the garage through the host's tap and touch commands, then checks what the menu shows and
/// what it writes to PlayerPrefs. Each test starts either from the fresh boot made by the base
/// constructor or from a temporary save file that GarageWith fills and restarts the host with.
/// Dispose deletes that file after each test. The helpers read visible state: the lit star count,
/// the STT sprite names and the names of the active parts on a car. Fit chains the three steps of
/// fitting a part: the tab, the item, then a touch on the lit slot. Tests that start the host again
/// from the same file check what survives a new start.
/// </summary>
public class GarageTests : GameTest, IDisposable
{
    /// <summary>
    /// Each test instance gets its own temporary file, and xunit calls Dispose after every test, so
    /// a save lasts for a single test.
    /// </summary>
    readonly string save = Path.GetTempFileName();
    public void Dispose() { File.Delete(save); }

    /// <summary>Starts from a saved game holding these values and opens the garage.</summary>
    void GarageWith(params string[] prefs)
    {
        // Each argument becomes one line of the file, such as "Coin=1000", and the host reads
        // these as the starting saved values.
        File.WriteAllLines(save, prefs);
        // This second start replaces the empty one made by the base constructor, so the garage
        // opens on the saved values.
        Host.Start(save);
        Garage();
    }

    static bool On(string name) { return Obj(name).activeSelf; }
    /// <summary>
    /// Counts how many of StarMenu1 to StarMenu5 are active, so the result is 0 to 5.
    /// </summary>
    static int Stars() { return Enumerable.Range(1, 5).Count(i => On("StarMenu" + i)); }
    static string[] STT() { return MenuControl.Menu.STT.Select(s => s.spriteName).ToArray(); }
    /// <summary>
    /// The names come out in the order Weapon1, Weapon2, front wheels, back wheels, and the
    /// expected arrays in the tests follow that order.
    /// </summary>
    static string[] Parts(int car)
    {
        Car c = MenuControl.Menu.Car[car].GetComponent<Car>();
        return c.Weapon1.Concat(c.Weapon2).Concat(c.FrontWheel).Concat(c.BackWheel).Where(p => p.activeSelf).Select(p => p.name).ToArray();
    }
    /// <summary>
    /// The tab and the item are tapped, which lights the matching slots; the slot is touched
    /// through Do, so its reply is not checked.
    /// </summary>
    static void Fit(string tab, string item, string slot)
    {
        Tap(tab);
        Tap(item);
        Do("touch " + slot);
    }

    [Fact]
    public void ChooseCarByItemOrStepsRoundAndKeepItAtNextStart()
    {
        // The Car2 button selects index 1. The saved slot values are one-based, so Weapon12=2
        // shows Weapon1_2_1 and FrontWheel2=1 shows FrontWheel2_0.
        GarageWith("Weapon12=2", "DameWeaponChainsaw1=50", "EnergyChainsaw1=5", "FrontWheel2=1", "HealthWeaponWhell0=60");
        Tap("Car2");
        Run(0.1f);
        Assert.Equal(1, PlayerPrefs.GetInt("Car"));
        Assert.True(MenuControl.Menu.Car[1].activeSelf);
        Assert.False(MenuControl.Menu.Car[0].activeSelf);
        Assert.Equal(new[] { "Vongduoi", "Vongtren", "Vongduoi" }, STT());
        Assert.Equal(new[] { "Weapon1_2_1", "FrontWheel2_0" }, Parts(1));
        Assert.Equal("310", Text("LblTotalHealth"));
        Assert.Equal("50", Text("LblTotalDame"));
        Assert.Equal("5 / 10", Text("LblTotalEnergy"));
        AudioSource engine = MenuControl.Menu.Car[1].GetComponent<Car>().Audio;
        Assert.True(engine.isPlaying && engine.loop && engine.clip.name == "truck");
        // Leaving the garage stops the engine sound, and opening the garage again restarts the
        // same AudioSource.
        Tap("BtnBackToIdleMenu");
        Assert.False(engine.isPlaying);
        Run(1.1f);
        Tap("BtnGarage");
        Run(1.1f);
        Assert.True(engine.isPlaying);

        // BtnNext steps from car 1 to 2, then wraps to 0; BtnBack steps back from 0 to 2, then to
        // 1.
        Tap("BtnNext");
        Assert.Equal(2, PlayerPrefs.GetInt("Car"));
        Assert.Equal("300", Text("LblTotalHealth"));
        Tap("BtnNext");
        Assert.Equal(0, PlayerPrefs.GetInt("Car"));
        Assert.Equal(new[] { "Vongtren", "Vongduoi", "Vongduoi" }, STT());
        Tap("BtnBack");
        Assert.Equal(2, PlayerPrefs.GetInt("Car"));
        Tap("BtnBack");
        Assert.Equal(1, PlayerPrefs.GetInt("Car"));
        Assert.True(MenuControl.Menu.Car[1].activeSelf);
        Assert.False(MenuControl.Menu.Car[2].activeSelf);
        Assert.Equal("310", Text("LblTotalHealth"));

        // A new start from the same file must bring back car 1 with its parts, STT sprites and
        // energy total.
        Host.Start(save);
        Garage();
        Assert.Equal(1, MenuControl.Menu.IDCurrentCar);
        Assert.True(MenuControl.Menu.Car[1].activeSelf);
        Assert.True(On("Car2Choosing"));
        Assert.Equal(new[] { "Vongduoi", "Vongtren", "Vongduoi" }, STT());
        Assert.Equal(new[] { "Weapon1_2_1", "FrontWheel2_0" }, Parts(1));
        Assert.Equal("5 / 10", Text("LblTotalEnergy"));
    }

    [Fact]
    public void TabShowsItsListAndItemShowsStatsLightsSlotsAndFadesFittedParts()
    {
        // LevelBlade2=19 makes BigBlade show level 20. At that level the saved damage of 300 is
        // shown instead of a derived value.
        GarageWith("Weapon11=1", "FrontWheel1=2", "LevelBlade2=19", "DameWeaponBlade4=300");
        Tap("TabBlade");
        Assert.True(On("ScrollBlade"));
        Assert.False(On("ScrollCar"));
        Assert.False(On("ScrollChainsaw"));
        // Only the chosen tab's marker takes ChoosingColor; the other tabs keep NonChooseColor.
        Assert.Equal(MenuControl.Menu.ChoosingColor, Get<UISprite>("TabBladeChoosing").color);
        Assert.Equal(MenuControl.Menu.NonChooseColor, Get<UISprite>("TabCarChoosing").color);
        Assert.True(On("BladeChoosing"));
        Assert.True(On("InfoBlade1"));
        Assert.False(On("InfoCar1"));

        Tap("BigBlade");
        Assert.Equal("BigBlade", Text("LabelComponentName"));
        Assert.Equal("20", Text("LblLevel"));
        Assert.Equal("300", Text("LblDame"));
        Assert.Equal("0", Text("LblHealth"));
        Assert.Equal("6", Text("LblEnergy"));
        Assert.Equal("750", Text("LblPriceUnlock"));
        Assert.Equal(1, Stars());
        Assert.True(On("BigBladeChoosing"));
        Assert.False(On("BladeChoosing"));
        Assert.True(On("InfoBlade2"));
        // Choosing a weapon lights both weapon slots of car 1 but not the wheel slots. The part
        // already fitted from Weapon11=1 is faded to alpha 0.5.
        Assert.True(On("Slot1Weapon1EFX") && On("Slot1Weapon2EFX"));
        Assert.False(On("Slot1Wheel1EFX"));
        Assert.Equal(0.5f, Get<SkeletonAnimation>("Weapon1_1_0_Anim").skeleton.a);
        Assert.Equal(new[] { "Weapon1_1_0" }, Parts(0));

        // Switching to a wheel reverses this: the wheel slots light, the weapon slots go dark, and
        // the fitted FrontWheel1_1 from FrontWheel1=2 fades.
        Tap("TabWheel");
        Tap("BigWheel");
        Assert.True(On("Slot1Wheel1EFX") && On("Slot1Wheel2EFX"));
        Assert.False(On("Slot1Weapon1EFX"));
        Assert.Equal(0.5f, Get<SpriteRenderer>("FrontWheel1_1").color.a);
        Assert.Equal(new[] { "FrontWheel1_1" }, Parts(0));
    }

    [Fact]
    public void FitOnLitSlotSavesPerCarAndCancelTakesItOff()
    {
        Garage();
        // Forklift is part index 5, so it shows as Weapon1_1_5 and is saved as 6. Body health
        // rises from 200 to 280.
        Fit("TabBlade", "Forklift", "Slot1Weapon1");
        Assert.Equal(new[] { "Weapon1_1_5" }, Parts(0));
        Assert.Equal(6, PlayerPrefs.GetInt("Weapon11"));
        Assert.Equal("280", Text("LblTotalHealth"));
        Assert.Equal("6 / 10", Text("LblTotalEnergy"));
        Assert.Equal(1f, Get<SpriteRenderer>("Weapon1_1_5").color.a);
        // SpikeWheel on the back slot is BackWheel1_2, saved as 3, and adds 70 health (280 to
        // 350). The second weapon key stays 0.
        Fit("TabWheel", "SpikeWheel", "Slot1Wheel2");
        Assert.Equal(new[] { "Weapon1_1_5", "BackWheel1_2" }, Parts(0));
        Assert.Equal(3, PlayerPrefs.GetInt("BackWheel1"));
        Assert.Equal("350", Text("LblTotalHealth"));
        Assert.Equal(0, PlayerPrefs.GetInt("Weapon12"));

        // Touching a filled slot opens its cancel button instead of fitting again. Cancelling
        // saves 10, which reads as empty, and removes that part's health.
        Do("touch Slot1Wheel2");
        Assert.True(On("CancelWheel2"));
        Do("touch CancelWheel2");
        Assert.False(On("CancelWheel2"));
        Assert.Equal(10, PlayerPrefs.GetInt("BackWheel1"));
        Assert.Equal("280", Text("LblTotalHealth"));
        Do("touch Slot1Weapon1");
        Do("touch CancelWeapon1");
        Assert.Empty(Parts(0));
        Assert.Equal(10, PlayerPrefs.GetInt("Weapon11"));
        // With both parts off, the totals fall back to the bare car: 200 health and 0 energy.
        Assert.Equal("200", Text("LblTotalHealth"));
        Assert.Equal("0 / 10", Text("LblTotalEnergy"));
    }

    [Fact]
    public void AfterChoosingACarAFittedSlotOpensItsCancelButton()
    {
        // After choosing a car, touching a fitted slot must open its cancel button without
        // changing the saved part. Stepping next and back must keep this working.
        GarageWith("Car=0", "Weapon11=9", "FrontWheel1=3");
        Tap("Car1");
        Do("touch Slot1Wheel1");
        Assert.True(On("CancelWheel1"));
        Assert.Equal(3, PlayerPrefs.GetInt("FrontWheel1"));
        Tap("BtnNext");
        Tap("BtnBack");
        Do("touch Slot1Weapon1");
        Assert.True(On("CancelWeapon1"));
        Assert.Equal(new[] { "Weapon1_1_8", "FrontWheel1_2" }, Parts(0));
    }

    /// <summary>
    /// TripleCannon takes 6 of the 10 energy first. FireSaw also takes 6, so 12 &gt; 10 is refused
    /// on the empty second slot. On the first slot the cannon's own 6 is given back, so the saw
    /// fits and is saved as 3. Saw takes 4, making exactly 10, which is allowed.
    /// </summary>
    [Theory]
    [InlineData("FireSaw", "Slot1Weapon2", null, "6 / 10", "Weapon21", 0)]          // 6 + 6 > 10: refused
    [InlineData("FireSaw", "Slot1Weapon1", "Weapon1_1_2", "6 / 10", "Weapon11", 3)] // swap: the slot's own 6 comes back
    [InlineData("Saw", "Slot1Weapon2", "Weapon2_1_0", "10 / 10", "Weapon21", 1)]    // exactly the capacity
    public void EnergyCheckCountsTheSlotsOwnPartOnASwap(string item, string slot, string fitted, string energy, string key, int saved)
    {
        Garage();
        Fit("TabCanon", "TripleCannon", "Slot1Weapon1");
        Fit("TabChainsaw", item, slot);
        Assert.Equal(energy, Text("LblTotalEnergy"));
        // The TweenColor on the energy label is enabled only when the fit is refused.
        Assert.Equal(fitted == null, Get<TweenColor>("LblTotalEnergy").enabled);
        string[] parts = Parts(0);
        if (fitted == null) Assert.Equal(new[] { "Weapon1_1_8" }, parts);
        else Assert.Contains(fitted, parts);
        Assert.Equal(saved, PlayerPrefs.GetInt(key));
    }

    [Fact]
    public void UpgradeSpendsPriceRaisesLevelUpdatesFittedWeaponAndCountsCoins()
    {
        // With 1000 coins, upgrading Saw from level 0 costs 200 and leaves 800. The level goes
        // from 0 to 1, shown as 2, and damage goes from 40 to 45. The next price is still 200.
        GarageWith("Coin=1000");
        Fit("TabChainsaw", "Saw", "Slot1Weapon1");
        Tap("Saw");
        Tap("BtnUpgradeWeapon");
        Assert.Equal(800, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(1, PlayerPrefs.GetInt("LevelChainsaw1"));
        Assert.Equal("2", Text("LblLevel"));
        Assert.Equal("45", Text("LblDame"));
        Assert.Equal("200", Text("LblPriceUnlock"));
        // The upgrade also writes the new damage into the fitted weapon and into the damage total.
        Assert.Equal(45f, Get<Weapon>("Weapon1_1_0").Dame);
        Assert.Equal("45", Text("LblTotalDame"));
        Assert.True(On("EFXUpgrade"));
        Assert.Equal("upgrade", Get<SkeletonAnimation>("EFXUpgrade").state.GetCurrent(0).AnimationName);
        // The garage coin label counts down over time: at 0.1 s it is between 801 and 999, and by
        // 0.3 s it reads 800, matching the idle menu label.
        Run(0.1f);
        int shown = int.Parse(Text("LblCoinGarage"));
        Assert.InRange(shown, 801, 999);
        Run(0.2f);
        Assert.Equal("800", Text("LblCoinGarage"));
        Assert.Equal("800", Text("LblCoinIdle"));
        // The upgrade effect is hidden again by about 1.6 s after the tap.
        Run(1.3f);
        Assert.False(On("EFXUpgrade"));
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(3, true)]
    public void ShortOfCoinsOffersVideoCoinsByMatchLevel(int level, bool adFails)
    {
        // 150 coins is short of the 200 price, so the not-enough panel opens. The video offer is
        // 650 + 85 × level: 650 at level 0 and 905 at level 3.
        GarageWith("Coin=150", "indexGamePlay=" + level);
        int n = 650 + 85 * level;
        Tap("TabChainsaw");
        Tap("BtnUpgradeWeapon");
        Assert.True(On("PanelNotEnoughCoin"));
        Tap("BtnHidePanelNotEnough");
        Assert.False(On("PanelNotEnoughCoin"));
        Tap("BtnUpgradeWeapon");
        Assert.Equal(n + " coins", Text("LabelCoinWatchVideo"));
        Assert.Equal(0, PlayerPrefs.GetInt("LevelChainsaw1"));
        // When the rewarded ad fails, the coins stay at 150; either way the panel closes and the
        // level is not raised.
        BridgeController.instance.RewardedAdFails = adFails;
        Tap("BtnWatchVideoForCoin");
        Run(0.5f);
        Assert.False(On("PanelNotEnoughCoin"));
        int coins = adFails ? 150 : 150 + n;
        Assert.Equal(coins, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(coins.ToString(), Text("LblCoinGarage"));
    }

    [Fact]
    public void UpgradePastCarEnergyTakesThatWeaponOff()
    {
        // Cannon and ElectricSaw take 5 energy each, filling the car to 10/10. Upgrading the
        // cannon raises its energy to 6, which no longer fits. The cannon is taken off, saved as
        // 10 (empty), and its slot is no longer Full, leaving 5/10 and the saw's 50 damage.
        GarageWith("Coin=5000", "LevelCanon2=9");
        Fit("TabCanon", "Cannon", "Slot1Weapon1");
        Fit("TabChainsaw", "ElectricSaw", "Slot1Weapon2");
        Assert.Equal("10 / 10", Text("LblTotalEnergy"));
        Tap("TabCanon");
        Tap("Cannon");
        Tap("BtnUpgradeWeapon");
        Assert.Equal("6", Text("LblEnergy"));
        Assert.Equal(10, PlayerPrefs.GetInt("Weapon11"));
        Assert.False(Get<ChooseSlotComponent>("Slot1Weapon1").Full);
        Assert.Equal(new[] { "Weapon2_1_1" }, Parts(0));
        Assert.Equal("5 / 10", Text("LblTotalEnergy"));
        Assert.Equal("50", Text("LblTotalDame"));
    }

    [Theory]
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 0, "LblDame", 40, 200, 0)]   // level 0: basic stat
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 11, "LblDame", 95, 250, 0)]  // 1-11: basic + level x 5
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 12, "LblDame", 500, 300, 0)] // 12+: the saved stat
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 19, "LblDame", 500, 650, 1)]
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 99, "LblDame", 500, 4650, 5)]
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 150, "LblDame", 500, 7200, 5)]
    [InlineData("TabWheel", "LevelWhell0", "HealthWeaponWhell0", 0, "LblHealth", 50, 100, 0)]
    [InlineData("TabWheel", "LevelWhell0", "HealthWeaponWhell0", 5, "LblHealth", 500, 100, 0)]
    public void CheckValueSetsStatPriceAndStarsByLevelBand(string tab, string levelKey, string statKey, int level, string label, int stat, int price, int stars)
    {
        // The saved stat is 500 in every row, so a row expecting 500 is reading the saved value.
        // The shown level is always level + 1.
        GarageWith(levelKey + "=" + level, statKey + "=500");
        Tap(tab);
        Assert.Equal(stat.ToString(), Text(label));
        Assert.Equal(price.ToString(), Text("LblPriceUnlock"));
        Assert.Equal((level + 1).ToString(), Text("LblLevel"));
        Assert.Equal(stars, Stars());
    }

    [Theory]
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 0, "LblDame", 45, 45, 200)]
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 10, "LblDame", 95, 95, 250)]
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 11, "LblDame", 115, 124, 300)]
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 50, "LblDame", 530, 539, 2250)]
    [InlineData("TabChainsaw", "LevelChainsaw1", "DameWeaponChainsaw0", 100, "LblDame", 540, 549, 4750)]
    [InlineData("TabWheel", "LevelWhell0", "HealthWeaponWhell0", 0, "LblHealth", 60, 69, 100)]
    [InlineData("TabWheel", "LevelWhell0", "HealthWeaponWhell0", 11, "LblHealth", 520, 529, 200)]
    public void UpgradeAddsTheBandsBonusAndSetsTheNextPrice(string tab, string levelKey, string statKey, int level, string label, int lo, int hi, int price)
    {
        // The price is read from the label before the upgrade, so the coin check holds for any
        // band.
        GarageWith("Coin=100000", levelKey + "=" + level, statKey + "=500");
        Tap(tab);
        int cost = int.Parse(Text("LblPriceUnlock"));
        Tap("BtnUpgradeWeapon");
        Assert.Equal(100000 - cost, PlayerPrefs.GetInt("Coin"));
        Assert.Equal(level + 1, PlayerPrefs.GetInt(levelKey));
        // The new stat lands in a range set by the band. For chainsaws: 40 + 5 at level 0, 95 at
        // 10, then 95 + 20..29 at 11. From 50 it is 500 + 30..39, and from 100 it is 500 + 40..49.
        // Wheels go from 50 to 60..69 at level 0, and from 500 to 520..529 at 11.
        Assert.InRange(int.Parse(Text(label)), lo, hi);
        // The upgraded stat is saved back under the stat key, so the label and the saved value
        // agree.
        Assert.Equal(Text(label), PlayerPrefs.GetInt(statKey).ToString());
        Assert.Equal(price.ToString(), Text("LblPriceUnlock"));
    }

    [Theory]
    [InlineData("Weapon11", 0, "Slot1Weapon1", null)]
    [InlineData("Weapon11", 10, "Slot1Weapon1", null)]
    [InlineData("Weapon11", 1, "Slot1Weapon1", "Weapon1_1_0")]
    [InlineData("Weapon21", 9, "Slot1Weapon2", "Weapon2_1_8")]
    [InlineData("BackWheel1", 3, "Slot1Wheel2", "BackWheel1_2")]
    public void SetupCarReadsOneBasedSlotValuesWithZeroAndTenEmpty(string key, int value, string slot, string part)
    {
        // Slot values 1 to 9 are one-based part indices, and 0 and 10 both mean empty. For
        // example, 9 gives Weapon2_1_8 and 3 gives BackWheel1_2.
        GarageWith(key + "=" + value);
        Assert.Equal(part == null ? new string[0] : new[] { part }, Parts(0));
        // A slot's Full flag follows whether a part was set up in it.
        Assert.Equal(part != null, Get<ChooseSlotComponent>(slot).Full);
    }
}
