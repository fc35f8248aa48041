// The match jobs: start a match, fight, win, lose and revive, pause; and the rules they rest on.
using System;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using GameHost;
using LormeTix.Bridge;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays whole matches through the host and checks timing, damage, rewards and saved values. Match
/// fits parts in the garage, starts the game and taps to watch, so play has begun when it returns.
/// Crush ends a match by colliding a car with MayNghien1. Parts(Car) turns a car's active weapons,
/// wheels, body and health into one string, so an enemy can be compared before and after a revival.
/// Game, Me and Enemy read GameControl's listCar each time they are used, with index 0 as the
/// player and index 1 as the enemy, so they are only valid once a match has been built.
/// </summary>
public class MatchTests : GameTest
{
    static GameControl Game { get { return GameControl.gamecontrol; } }
    static Car Me { get { return Game.listCar[0].GetComponent<Car>(); } }
    static Car Enemy { get { return Game.listCar[1].GetComponent<Car>(); } }

    /// <summary>Garage, fit the listed parts (tab, item, slot), start, and tap to watch.</summary>
    static void Match(params string[] parts)
    {
        Garage();
        // Parts come in threes (tab, item, slot), so the array length must be a multiple of three.
        for (int i = 0; i < parts.Length; i += 3)
        {
            Tap(parts[i]);
            Tap(parts[i + 1]);
            Do("touch " + parts[i + 2]);
        }
        Tap("BtnStartGame");
        // After 1 s the tap-to-watch panel is ready. After a further 1.1 s the countdown has
        // passed, since the start test shows MenuControl.isStart turning true between 0.95 s and
        // 1.05 s.
        Run(1f);
        Tap("BtnTaptoWatch");
        Run(1.1f);
    }

    /// <summary>
    /// An empty reply means the collide command was accepted.
    /// </summary>
    static void Crush(Car car) { Assert.Equal("", Do("collide " + car.name + " MayNghien1")); }

    static string Parts(Car c)
    {
        // Weapons are listed with their Dame and wheels with their Health, so a changed stat
        // changes the string.
        var parts = c.Weapon1.Concat(c.Weapon2).Where(g => g.activeSelf).Select(g => g.name + ":" + g.GetComponent<Weapon>().Dame)
            .Concat(c.FrontWheel.Concat(c.BackWheel).Where(g => g.activeSelf).Select(g => g.name + ":" + g.GetComponent<WheelControl>().Health));
        return c.name + " " + string.Join(",", parts) + " body " + c.HealthXe + " health " + c.Health;
    }

    [Fact]
    public void StartMatchBuildsTheEnemyAndRunsTheTimers()
    {
        Garage();
        // The enemy body is 300 + 25 × level, so level 10 gives 550.
        Game.indexGamePlay = 10;
        int ads = BridgeController.instance.InterstitialAdsShown;
        Tap("BtnStartGame");
        // Starting shows one interstitial ad and starts the mask tween at once.
        Assert.Equal(ads + 1, BridgeController.instance.InterstitialAdsShown);
        Assert.True(Get<TweenPosition>("MaskLeft").enabled);
        // By 0.3 s the enemy exists and the camera follows both cars. The gameplay panel appears
        // between 0.3 s and 0.7 s.
        Run(0.3f);
        Assert.Equal(new[] { "Car1", Enemy.name }, Game.listCar.Select(g => g.name));
        Assert.True(Enemy.gameObject.activeSelf && Enemy.name.StartsWith("AICar"));
        Assert.Equal(Game.listCar.Select(g => g.transform), Get<ProCamera2D>("Main Camera").CameraTargets);
        Assert.Equal(-5f, Me.transform.position.x);
        Assert.False(Obj("PanelGameplay").activeSelf);
        Run(0.4f);
        Assert.True(Obj("PanelGameplay").activeSelf);
        Assert.Equal(550, Enemy.HealthXe);
        Assert.Equal(550, PlayerPrefs.GetInt("HealthXeAI"));
        Assert.Equal(Enemy.Health.ToString(), Text("LblHealthEnemy"));
        Assert.Equal(Enemy.Dame.ToString(), Text("LblDameEnemy"));

        Tap("BtnTaptoWatch");
        Assert.False(Obj("PanelTaptoWatch").activeSelf);
        // Timed from the tap: play has not started at 0.95 s but has by 1.05 s, with the two wheel
        // motors at -200 and 200 and the enemy body dynamic.
        Run(0.95f);
        Assert.False(MenuControl.isStart);
        Assert.True(Obj("ShadowEnemy").activeSelf);
        Run(0.1f);
        Assert.True(MenuControl.isStart);
        Assert.Equal(-200f, Me.GetComponents<WheelJoint2D>()[0].motor.motorSpeed);
        Assert.Equal(200f, Enemy.GetComponents<WheelJoint2D>()[0].motor.motorSpeed);
        Assert.Equal(RigidbodyType2D.Dynamic, Enemy.GetComponent<Rigidbody2D>().bodyType);
        // At 12.85 s the camera still follows. By 13.15 s it has stopped and played a shake of 3,
        // and by 13.65 s y is back at 0. MayNghien1 holds still until at least 14.95 s and has
        // moved by 15.15 s. WallBreak1 loses its collider between 20.15 s and 20.25 s.
        Run(11.8f);
        Assert.True(Get<ProCamera2D>("Main Camera").enabled);
        Assert.Equal(-1f, Obj("Main Camera").transform.position.y, 3);
        Run(0.3f);
        Assert.False(Get<ProCamera2D>("Main Camera").enabled);
        Assert.Equal(3, Get<ProCamera2DShake>("Main Camera").ShakesPlayed.Last());
        Run(0.5f);
        Assert.Equal(0f, Obj("Main Camera").transform.position.y, 3);
        float x = Obj("MayNghien1").transform.position.x;
        Run(1.3f);
        Assert.Equal(x, Obj("MayNghien1").transform.position.x);
        Run(0.2f);
        Assert.True(Obj("MayNghien1").transform.position.x > x);
        Run(5f);
        Assert.True(Get<Collider2D>("WallBreak1").enabled);
        Run(0.1f);
        Assert.False(Get<Collider2D>("WallBreak1").enabled);
        Assert.Equal("animation", Get<SkeletonAnimation>("WallBreak1").state.GetCurrent(0).AnimationName);
    }

    /// <summary>
    /// Up to level 98 the body is 300 + 25 × level: 1225 at 37 and 2750 at 98. At 99 it is
    /// lastHealthAI plus 65 to 85, so 3000 becomes 3065 to 3085.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 300, 300)]
    [InlineData(37, 0, 1225, 1225)]
    [InlineData(98, 0, 2750, 2750)]
    [InlineData(99, 3000, 3065, 3085)]
    public void EnemyBodyComesFromTheTableAndPast98FromTheLastEnemy(int level, int lastHealth, int min, int max)
    {
        Garage();
        Game.indexGamePlay = level;
        PlayerPrefs.SetInt("lastHealthAI", lastHealth);
        PlayerPrefs.SetInt("lastDameAI", 330);
        Tap("BtnStartGame");
        Run(0.4f);
        Assert.InRange(Enemy.HealthXe, min, max);
        Assert.Equal(Enemy.HealthXe, PlayerPrefs.GetInt("HealthXeAI"));
        int id = PlayerPrefs.GetInt("IDWeapon1AI");
        // The first weapon's damage is checked only for the ids where it equals 30 + 3 × level.
        if (level < 50 && id <= 8 && id != 5)
            Assert.Equal(30 + 3 * level, PlayerPrefs.GetInt("DameWeapon1AI"));
    }

    [Fact]
    public void FightBladeHitsAndTheCrusherEndsTheMatch()
    {
        Match("TabBlade", "Blade", "Slot1Weapon1");
        Weapon blade = Get<Weapon>("Weapon1_1_3");
        float full = Enemy.Health;
        int shakes = Get<ProCamera2DShake>("Main Camera").ShakesPlayed.Count;
        // One blade trigger subtracts Dame once, updates the label and the bar's fill fraction,
        // and plays one extra shake.
        Assert.Equal("", Do("trigger Weapon1_1_3 " + Enemy.name));
        Assert.Equal(full - blade.Dame, Enemy.CurrentHealth);
        Assert.Equal((full - blade.Dame).ToString(), Text("LblHealthEnemy"));
        Assert.Equal((full - blade.Dame) / full, Enemy.HealthBar.fillAmount, 3);
        Assert.Equal(shakes + 1, Get<ProCamera2DShake>("Main Camera").ShakesPlayed.Count);
        Run(0.5f);
        Assert.Equal(6f, blade.Rotate);

        // Crushing sets health to 0, ends play, makes every car static and turns off the enemy
        // collider. The win panel opens between 0.9 s and 1.1 s later.
        Crush(Enemy);
        Assert.Equal(0f, Enemy.CurrentHealth);
        Assert.False(MenuControl.isStart);
        Assert.All(Game.listCar, c => Assert.Equal(RigidbodyType2D.Static, c.GetComponent<Rigidbody2D>().bodyType));
        Assert.False(Enemy.GetComponent<Collider2D>().enabled);
        Assert.True(Enemy.Part.All(p => p.gameObject.activeSelf));
        Run(0.9f);
        Assert.False(Obj("PanelWin").activeSelf);
        Run(0.2f);
        Assert.True(Obj("PanelWin").activeSelf);
    }

    [Fact]
    public void HitPulsesAtAQuarterBreaksAtHalfOnceAndDiesOnce()
    {
        Garage();
        Tap("BtnStartGame");
        Run(1f);
        // A hit before the countdown ends leaves health full.
        Enemy.Hit(10f);
        Assert.Equal(Enemy.Health, Enemy.CurrentHealth);
        Tap("BtnTaptoWatch");
        Run(1.1f);
        // With 400 health, 199 damage leaves 201 and nothing breaks. The next 1 reaches half, so
        // PartVun flies off and the crash sound plays once.
        Enemy.Health = Enemy.CurrentHealth = 400;
        Enemy.Hit(199);
        Assert.False(Enemy.PartVun[0].gameObject.activeSelf);
        Enemy.Hit(1);
        Assert.True(Enemy.PartVun[0].gameObject.activeSelf);
        Assert.Equal("carcrash", Enemy.Audio.clip.name);
        Assert.False(Enemy.Audio.loop);
        Vector2 flying = Enemy.PartVun[0].GetComponent<Rigidbody2D>().velocity;
        // At 101 there is no pulse; at 100, a quarter of 400, the label starts its TweenScale.
        Enemy.Hit(99);
        Assert.False(Get<TweenScale>("LblHealthEnemy").enabled);
        Enemy.Hit(1);
        Assert.True(Get<TweenScale>("LblHealthEnemy").enabled);
        Assert.Equal("100", Text("LblHealthEnemy"));
        // The same velocity shows that the half-health break did not fire again on a later hit.
        Assert.Equal(flying, Enemy.PartVun[0].GetComponent<Rigidbody2D>().velocity);
        Enemy.Hit(500);
        Assert.Equal("0", Text("LblHealthEnemy"));
        Assert.False(Enemy.SpineXe.GetComponent<Renderer>().enabled);
        Assert.All(Enemy.GetComponents<WheelJoint2D>(), j => Assert.False(j.enabled));
        // isStart is forced back on to show that a hit on a dead car neither lowers health nor
        // ends the match again.
        MenuControl.isStart = true;
        Enemy.Hit(1f);
        Assert.Equal(0f, Enemy.CurrentHealth);
        Assert.True(MenuControl.isStart);
    }

    [Theory]
    [InlineData("Saw", 0)]
    [InlineData("ElectricSaw", 1)]
    [InlineData("FireSaw", 2)]
    public void ChainsawDealsDamagePerSecondWithItsEffectUntilTheContactEnds(string saw, int index)
    {
        Match("TabChainsaw", saw, "Slot1Weapon1");
        Weapon w = Get<Weapon>("Weapon1_1_" + index);
        Car e = Enemy;
        float before = e.CurrentHealth;
        bool shown = false;
        // Saw, ElectricSaw and FireSaw (indexes 0, 1, 2) each show a different effect, which may
        // be gone again by the time trigger returns. So the effect is sampled on every fixed step
        // and OR-ed into shown.
        Action look = () => shown |= index == 0 ? w.EfxCuaMay.activeSelf : index == 1 ? e.EFXgiatdien.activeSelf
            : e.SpineXe.state.GetCurrent(0)?.AnimationName == "burn_idle";
        Engine.FixedStep += look;
        Assert.Equal("", Do("trigger Weapon1_1_" + index + " " + e.name + " 1"));
        Engine.FixedStep -= look;
        Assert.True(shown);
        // One second of contact removes Dame, compared to whole units.
        Assert.Equal(w.Dame, before - e.CurrentHealth, 0);
        // Once contact ends, the effects are off and FireSaw's body is back on idle.
        Assert.False(w.EfxCuaMay.activeSelf || e.EFXgiatdien.activeSelf);
        if (index == 2) Assert.Equal("idle", e.SpineXe.state.GetCurrent(0).AnimationName);
    }

    [Theory]
    [InlineData("GatlingGun", 6, 1, 0.1f)]
    [InlineData("Cannon", 7, 1, 1f)]
    [InlineData("TripleCannon", 8, 3, 1f / 3)]
    public void CannonFiresOnItsShootEventAndBulletsHit(string cannon, int index, int bullets, float share)
    {
        Match("TabCanon", cannon, "Slot1Weapon1");
        Weapon gun = Get<Weapon>("Weapon1_1_" + index);
        Func<Weapon[]> mine = () => UnityEngine.Object.FindObjectsOfType<Weapon>().Where(b => b.WeaponType == Weapon.Type.Bullet && b.Parent == Me).ToArray();
        // Waits up to 150 frames at 60 per second (2.5 s) for the first bullet owned by the
        // player.
        for (int i = 0; i < 150 && mine().Length == 0; i++) Run(1f / 60);
        Weapon[] shot = mine();
        Assert.Equal(bullets, shot.Length);
        // GatlingGun fires one bullet with 0.1 of Dame, Cannon one with all of it, and
        // TripleCannon three with a third each.
        Assert.All(shot, b => Assert.Equal(gun.Dame * share, b.Dame, 3));
        float before = Enemy.CurrentHealth;
        Assert.Equal("", Do("collide " + shot[0].name + " " + Enemy.name));
        Assert.Equal(gun.Dame * share, before - Enemy.CurrentHealth, 3);
        Run(1f / 60);
        // Unity's bool check is false for a destroyed object, so the bullet is gone one frame
        // after it hits.
        Assert.False(shot[0]);
    }

    // A big bullet outlives a small one; two equal bullets both go.
    [Theory]
    [InlineData("Weapon1_1_7", true)]
    [InlineData("Weapon1_1_6", false)]
    public void MeetingBulletsTradeHealth(string cannon, bool survives)
    {
        Match("TabCanon", "Cannon", "Slot1Weapon1");
        Weapon gun = Get<Weapon>(cannon);
        Weapon first = UnityEngine.Object.Instantiate(gun.PrefabBullet).GetComponent<Weapon>();
        Weapon small = UnityEngine.Object.Instantiate(Get<Weapon>("Weapon1_1_6").PrefabBullet).GetComponent<Weapon>();
        first.Parent = small.Parent = Me;
        first.name = "First";
        Assert.Equal("", Do("collide First " + small.name));
        // Destroy takes effect at the end of the frame, so a frame must pass before checking. A
        // Cannon bullet outlives a GatlingGun bullet.
        Run(1f / 60);
        Assert.False(small);
        Assert.Equal(survives, (bool)first);
    }

    [Theory]
    [InlineData(false, 2100)]
    [InlineData(true, 1050)]
    public void WinPaysTheRewardAndX2CoinHidesWhateverTheAd(bool adFails, int coins)
    {
        // A win at level 0 pays 1050, saves level 1 and a streak of 1. X2 raises the saved coins
        // to 2100 when the ad succeeds and leaves 1050 when it fails, and the button hides in both
        // cases.
        Match();
        Crush(Enemy);
        Run(1.1f);
        Assert.True(Obj("PanelWin").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("indexGamePlay"));
        Run(3.5f);
        Assert.Equal(1050, CoinControl.Coincontrol.Coin);
        Assert.Equal(1, PlayerPrefs.GetInt("Wintreak"));
        BridgeController.instance.RewardedAdFails = adFails;
        Tap("BtnX2Coin");
        Assert.False(Obj("BtnX2Coin").activeSelf);
        Assert.Equal(coins, PlayerPrefs.GetInt("Coin"));
        Tap("BtnNextIngame");
        Run(0.4f);
        Assert.True(Enemy.gameObject.activeSelf);
        // The next match is level 1, so the enemy body is 300 + 25 = 325.
        Assert.Equal(325, Enemy.HealthXe);
    }

    [Theory]
    [InlineData(0, 0, 1050, 1050)]
    [InlineData(1, 1, 1150, 1380)]
    [InlineData(49, 2, 3550, 4970)]
    [InlineData(50, 3, 6150, 9840)]
    [InlineData(59, 4, 7050, 12690)]
    [InlineData(60, 5, 7150, 14300)]
    public void RewardByLevelBandAndBonusByStreak(int level, int streak, int reward, int coins)
    {
        Match();
        Game.indexGamePlay = level;
        Game.indexWinstreak = streak;
        Crush(Enemy);
        Run(1.1f);
        // The label first shows the band reward, then counts up over 3.5 s to reward × (1 + 0.2 ×
        // streak). For example, 3550 × 1.4 = 4970 at streak 2, and 7150 × 2 = 14300 at streak 5.
        Assert.Equal("[b]" + reward, Text("LabelCoinRecieve"));
        Run(3.5f);
        Assert.Equal(coins, CoinControl.Coincontrol.Coin);
        Assert.Equal("[b]" + coins, Text("LabelCoinRecieve"));
        Assert.Equal(streak + 1, PlayerPrefs.GetInt("Wintreak"));
        // The bonus label shows only when a streak was carried into the win.
        Assert.Equal(streak >= 1, Obj("LabelCoinBonus").activeSelf);
    }

    [Theory]
    [InlineData(3, 0, 3)]
    [InlineData(3, 3, 4)]
    public void BestStreakKeepsTheHighest(int best, int streak, int expected)
    {
        Match();
        // With a best of 3, a win from streak 0 makes 1 and the best stays 3; a win from streak 3
        // makes 4 and becomes the new best.
        PlayerPrefs.SetInt("BestWintreak", best);
        Game.indexWinstreak = streak;
        Crush(Enemy);
        Run(4.6f);
        Assert.Equal(expected, PlayerPrefs.GetInt("BestWintreak"));
        Assert.Equal("Best Win Streak : " + expected, Text("LabelBestWinstreakWin"));
        Tap("BtnHomeVictory");
        Run(1.1f);
        Assert.True(Obj("PanelMenu").activeSelf);
        Assert.Equal(streak + 1, Game.indexWinstreak);
    }

    [Fact]
    public void PastLevel98TheBeatenEnemyIsTheNextBase()
    {
        Match();
        // At level 98, the beaten enemy's HealthXe and Dame are saved. The level 99 enemy is then
        // built 65 to 85 above that HealthXe.
        Game.indexGamePlay = 98;
        Crush(Enemy);
        int health = Enemy.HealthXe;
        Assert.NotEqual(health, Enemy.Health);
        Run(4.6f);
        Assert.Equal(health, PlayerPrefs.GetInt("lastHealthAI"));
        Assert.Equal(Enemy.Dame, PlayerPrefs.GetInt("lastDameAI"));
        Tap("BtnNextIngame");
        Run(0.4f);
        Assert.InRange(Enemy.HealthXe, health + 65, health + 85);
    }

    [Fact]
    public void LoseBreaksTheStreakAndRevivalDoublesThePlayerAgainstTheSameEnemy()
    {
        Match("TabBlade", "Blade", "Slot1Weapon1", "TabWheel", "Wheel", "Slot1Wheel1");
        Game.indexWinstreak = 2;
        float health = Me.Health, dame = Me.Dame;
        string enemy = Parts(Enemy);
        // A loss shows the lose panel by 1.1 s and the streak-broken label between 1.1 s and 2.1
        // s, and saves a streak of 0.
        Crush(Me);
        Run(1.1f);
        Assert.True(Obj("PanelLose").activeSelf);
        Assert.False(Obj("LabelStreakBroken").activeSelf);
        Run(1f);
        Assert.True(Obj("LabelStreakBroken").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Wintreak"));
        Run(1f);
        Tap("BtnRevival");
        Run(0.4f);
        // Revival rebuilds the same enemy, matched by its Parts string, and doubles the player's
        // health and Dame.
        Assert.Equal(enemy, Parts(Enemy));
        Assert.Equal(2 * health, Me.Health);
        Assert.Equal(2 * dame, Me.Dame);
        Assert.Equal((2 * health).ToString(), Text("LblHealthIngame"));
    }

    [Fact]
    public void FailedRevivalAdReplaysPlainAndHomeGoesToTheGarage()
    {
        Match("TabBlade", "Blade", "Slot1Weapon1");
        float health = Me.Health;
        Crush(Me);
        Run(3.1f);
        BridgeController.instance.RewardedAdFails = true;
        Tap("BtnRevival");
        Run(0.4f);
        // When the revival ad fails, the match replays with normal health against an enemy that is
        // still there. After a second loss, Home returns to PanelMenu with play stopped.
        Assert.Equal(health, Me.Health);
        Assert.True(Enemy.gameObject.activeSelf);
        Run(1f);
        Tap("BtnTaptoWatch");
        Run(1.1f);
        Crush(Me);
        Run(3.1f);
        Tap("BtnHome");
        Run(1.1f);
        Assert.True(Obj("PanelMenu").activeSelf);
        Assert.False(MenuControl.isStart);
    }

    // Seeds until the enemy is drawn as wanted, with an earlier enemy's keys left stale.
    [Theory]
    [InlineData("wheels")]
    [InlineData("no first weapon")]
    [InlineData("second weapon by the one-in-twenty draw")]
    public void RevivalRestoresWhatSetupAISaved(string draw)
    {
        // Each case picks a different enemy draw: both wheel rigs, no first weapon, or a second
        // weapon.
        Func<Car, bool> want = c => draw == "wheels" ? c.RigFrontWheel != null && c.RigBackWheel != null
            : draw == "no first weapon" ? c.CurrentWeapon1 == null : c.CurrentWeapon2 != null;
        for (int seed = 1; ; seed++)
        {
            // The search gives up after 300 seeds rather than looping forever.
            Assert.True(seed < 300);
            Host.Start(null);
            Boot();
            Tap("BtnGarage");
            Run(1.1f);
            // These weapon-2 keys are set before each draw, so the revived enemy must match the
            // snapshot even when they were not rewritten.
            PlayerPrefs.SetInt("IDWeapon2AI", 0);
            PlayerPrefs.SetInt("DameWeapon2AI", 77);
            UnityEngine.Random.InitState(seed);
            Tap("BtnStartGame");
            Run(0.4f);
            if (want(Enemy)) break;
        }
        string enemy = Parts(Enemy);
        Run(0.6f);
        Tap("BtnTaptoWatch");
        Run(1.1f);
        Crush(Me);
        Run(3.1f);
        Tap("BtnRevival");
        Run(0.4f);
        Assert.Equal(enemy, Parts(Enemy));
    }

    [Fact]
    public void PauseStopsGameTimeAndResumeOrKeysLetItRun()
    {
        Match();
        Tap("BtnPause");
        Assert.True(Obj("PanelPause").activeSelf);
        // Pausing sets timeScale to 0, so Time.time stays still during Run.
        Assert.Equal(0f, Time.timeScale);
        float t = Time.time;
        Run(1f);
        Assert.Equal(t, Time.time);
        Tap("BtnResume");
        Assert.False(Obj("PanelPause").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Space pauses the game and B resumes it, the same as the buttons.
        Do("key Space");
        Assert.Equal(0f, Time.timeScale);
        Do("key B");
        Assert.Equal(1f, Time.timeScale);
    }
}
