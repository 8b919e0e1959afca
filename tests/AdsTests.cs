/*
 * Drives the ad controller of a level built with Level.Build(false) through the engine loop and
 * reads back the placement names that GBNHZshow.Instance collects in shown. Each test begins with
 * Engine.Reset. The tests check the names each counting call asks for, the countWinLose pref,
 * real-time waiting at timeScale 0, the interval ad's hold, and that a second AdsControl switches
 * itself off while AdsActivator turns on what it lists.
 */
using UnityEngine;
using Xunit;

public class AdsTests {
    [Fact]
    public void EventsAskForTheirPlacementsAndTheDelayedAdWaitsRealTime() {
        Engine.Reset();
        PlayerPrefs.SetInt("countWinLose", 2);
        AdsControl ads = Level.Build(false).ads;
        Engine.Step(0.02f);

        ads.CountPauses();
        ads.CountUpgrades();
        ads.CountMaps();
        // Preset to 2, the count goes to 0 on this CountWinLose and to 1 on the next, yet both
        // calls record "win", as the list assert expects.
        ads.CountWinLose();
        Assert.Equal(0, PlayerPrefs.GetInt("countWinLose"));
        ads.CountWinLose();
        Assert.Equal(1, PlayerPrefs.GetInt("countWinLose"));
        Assert.Equal(new[] { "pause", "upgrade", "entermap", "win", "win" }, GBNHZshow.Instance.shown);

        // With time frozen, 0.9 s of steps show nothing but 1.1 s do, so the one-second delay is
        // counted in unscaled time.
        Time.timeScale = 0;
        ads.ShowDelayedAds(1);
        Engine.Step(0.9f);
        Assert.DoesNotContain("interval", GBNHZshow.Instance.shown);
        Engine.Step(0.2f);
        Assert.Contains("interval", GBNHZshow.Instance.shown);
    }

    [Fact]
    public void IntervalAdWaitsWhilePausedAndForTenSecondsAfterDamage() {
        Engine.Reset();
        Level level = Level.Build(false);
        level.ads.intervalAdTime = 1;
        Engine.Step(0.02f);
        Time.timeScale = 0;
        // Twelve paused seconds span twelve one-second intervals without any ad.
        Engine.Step(12);
        Assert.Empty(GBNHZshow.Instance.shown);

        Time.timeScale = 1;
        // After this damage, 9.5 s of running bring no ad and 10.5 s bring exactly one.
        level.player.GetAbility<Health>().ApplyDamage(5, true);
        Engine.Run(9.5f);
        Assert.Empty(GBNHZshow.Instance.shown);
        Engine.Run(1);
        Assert.Equal(new[] { "interval" }, GBNHZshow.Instance.shown);
    }

    [Fact]
    public void ASecondAdsControlSwitchesOffAndTheActivatorTurnsItsAdsOn() {
        Engine.Reset();
        AdsControl first = Level.Build(false).ads;
        var second = new GameObject("AdsControl");
        second.AddComponent<AdsControl>();
        Assert.False(second.activeSelf);
        Assert.Same(first, AdsControl.Instance);

        var activator = new GameObject("Activator");
        activator.SetActive(false);
        var banner = new GameObject("Banner");
        banner.SetActive(false);
        // The first slot is null and the banner starts off; the banner is still switched on once
        // the activator's object turns active.
        activator.AddComponent<AdsActivator>().ads = new[] { null, banner };
        activator.SetActive(true);
        Assert.True(banner.activeSelf);
    }
}
