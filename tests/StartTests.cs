/*
 * Boots the game from a fresh start and walks its first screens: the loading animation,
 * tap-to-play, the idle menu with background music, then the garage's default car selection.
 */
using Spine.Unity;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootsThroughLoadingToIdleMenuAndGarage()
    {
        // Tap-to-play is still hidden at 7.9 s and shown by 8.0 s.
        Run(7.9f);
        Assert.Equal("loading_screen", Get<SkeletonAnimation>("LoadingAnim").state.GetCurrent(0).AnimationName);
        Assert.False(Obj("Taptoplay").activeSelf);
        Run(0.1f);
        Tap("Taptoplay");
        Assert.False(Obj("PanelLoading").activeSelf);
        Assert.True(Obj("PanelIdleMenu").activeInHierarchy);
        Assert.Equal("MusicBg", Music.music.Audio.clip.name);
        Assert.True(Music.music.Audio.isPlaying);

        // After about a second, the garage opens on the car list with car 1 chosen and 200 total
        // health.
        Tap("BtnGarage");
        Run(1.1f);
        Assert.True(Obj("PanelMenu").activeInHierarchy);
        Assert.True(Obj("ScrollCar").activeInHierarchy);
        Assert.False(Obj("ScrollChainsaw").activeSelf);
        Assert.True(Obj("Car1Choosing").activeSelf);
        Assert.True(Obj("Car1").activeSelf);
        Assert.Equal("Vongtren", Get<UISprite>("STT1").spriteName);
        Assert.Equal("200", Text("LblTotalHealth"));
    }
}
