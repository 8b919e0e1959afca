/*
 * Covers the smaller screens and UI helpers. These are the cloud sheet screen, which lists
 * characters from a CSV book in a folder named by an environment variable, and the settings
 * sliders kept in PlayerPrefs. The scroll view helper, swipe tracking with a panel that follows
 * it, and a set of small components are also covered: a spinning model, a self-removing button, a
 * delayed deactivator, a stat bar and a bar. Each case resets the engine, builds only the objects
 * it needs and advances frames with Engine.Step or Engine.Run.
 */
using System;
using System.IO;
using LANRIDOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreensTests {
    /// <summary>The cloud sheet screen with one book, "wolves", in a temporary cloud folder.</summary>
    static TestAds CloudScreen(string bookId, out GameObject loading, out Text chars) {
        // The header is name,age,health. WriteAllText rewrites the file on each call, so rows
        // appended by an earlier case are dropped.
        string dir = Path.Combine(Path.GetTempPath(), "cloud12");
        Directory.CreateDirectory(Path.Combine(dir, "wolves"));
        File.WriteAllText(Path.Combine(dir, "wolves", "characters.csv"), "name,age,health\nAkela,9,80.5\n");
        Environment.SetEnvironmentVariable("LANRIDOR_CLOUD_DIR", dir);
        var screen = new GameObject("Screen");
        // The object stays inactive while its fields are set, so its Awake runs only once
        // loadingPanel, charText and bookId are in place.
        screen.SetActive(false);
        loading = new GameObject("Loading");
        chars = new GameObject("Chars").AddComponent<Text>();
        TestAds ads = screen.AddComponent<TestAds>();
        Level.Set(ads, "loadingPanel", loading);
        Level.Set(ads, "charText", chars);
        Level.Set(ads, "bookId", bookId);
        screen.SetActive(true);
        Engine.Step(0.02f);
        return ads;
    }

    [Fact]
    public void CloudScreenListsTheCharactersFetchesAgainAndRestarts() {
        Engine.Reset();
        bool menu = false;
        Engine.RegisterScene(0, () => menu = true);
        TestAds screen = CloudScreen("wolves", out GameObject loading, out Text chars);
        Assert.True(loading.activeSelf);
        // Each row reads index - name (age) with health in red. The loading panel is still up on
        // the first frame and gone after the next.
        Assert.Equal("0 - Akela (9) <color=red>80.5</color>\n", chars.text);
        Engine.Step(0.02f);
        Assert.False(loading.activeSelf);

        // A quoted field keeps its comma, so after UpdateData the new row is listed as index 1
        // with its full name.
        File.AppendAllText(Path.Combine(Environment.GetEnvironmentVariable("LANRIDOR_CLOUD_DIR"), "wolves", "characters.csv"), "\"Raksha, she-wolf\",7,60\n");
        screen.UpdateData();
        Assert.EndsWith("1 - Raksha, she-wolf (7) <color=red>60</color>\n", chars.text);
        // Restart loads scene 0 from level 1, which runs the callback registered for scene 0.
        Application.loadedLevel = 1;
        screen.Restart();
        Assert.True(menu);
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void MissingBookShowsTheConnectionError() {
        Engine.Reset();
        // There is no foxes folder, so the screen shows its connection error text instead of rows.
        CloudScreen("foxes", out _, out Text chars);
        Assert.Equal("Не удалось подключиться к облаку", chars.text);
    }

    [Fact]
    public void SlidersStartAtTheSavedVolumesOrOneAndSaveWhenMoved() {
        Engine.Reset();
        PlayerPrefs.SetFloat("musicVolume", 0.3f);
        SettingsManager settings = Level.Build(false).settings;
        Assert.Same(settings, SettingsManager.Instance);
        // No sound volume was saved, so that slider starts at 1; the music slider takes the saved
        // 0.3.
        Assert.Equal(1, settings.soundSlider.value);
        Assert.Equal(0.3f, settings.musicSlider.value);

        settings.soundSlider.value = 0.4f;
        // A moved slider is saved to PlayerPrefs once a frame has passed.
        Engine.Step(0.02f);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("soundVolume"));
    }

    /// <summary>
    /// Builds a scroll view with 12 items in one row under the content and lets a frame pass so the
    /// helper starts.
    /// </summary>
    static ScrollViewHelper Scroll(out ScrollRect rect) {
        rect = new GameObject("Scroll").AddComponent<ScrollRect>();
        rect.content = new GameObject("Content").AddComponent<RectTransform>();
        var row = new GameObject("Row");
        row.transform.SetParent(rect.content);
        for (int i = 0; i < 12; i++) new GameObject("Item").transform.SetParent(row.transform);
        ScrollViewHelper helper = rect.gameObject.AddComponent<ScrollViewHelper>();
        Engine.Step(0.02f);
        return helper;
    }

    [Fact]
    public void ScrollRightEasesByItemsPerScrollOverTheItems() {
        Engine.Reset();
        Scroll(out ScrollRect rect).ScrollRight();
        // The call itself already moves the view to 0.125, and within 0.2 s it eases to about
        // 0.25.
        Assert.Equal(0.125f, rect.horizontalNormalizedPosition);
        Engine.Run(0.2f);
        Assert.InRange(rect.horizontalNormalizedPosition, 0.24f, 0.25f);
    }

    [Fact]
    public void ScrollIsClampedToZeroAndOne() {
        Engine.Reset();
        ScrollViewHelper helper = Scroll(out ScrollRect rect);
        // Five scrolls either way would pass the ends, yet the position stops at 1 and at 0.
        for (int i = 0; i < 5; i++) helper.ScrollRight();
        Engine.Run(0.2f);
        Assert.InRange(rect.horizontalNormalizedPosition, 0.99f, 1);
        for (int i = 0; i < 5; i++) helper.ScrollLeft();
        Engine.Run(0.2f);
        Assert.InRange(rect.horizontalNormalizedPosition, 0, 0.01f);
    }

    [Fact]
    public void SwipeGivesFrameMovementAndThePanelFollowsWithinItsBorders() {
        Engine.Reset();
        SimpleSwipe swipe = new GameObject("Swipe").AddComponent<SimpleSwipe>();
        RectTransform panel = new GameObject("Panel").AddComponent<RectTransform>();
        panel.position = new Vector3(100, 50, 0);
        SwipePanelLevel level = panel.gameObject.AddComponent<SwipePanelLevel>();
        level.leftBorderX = -200;
        level.speed = 10;
        // The mouse is pressed at (300, 300) a frame before the swipe is turned on, so the first
        // tracked move is the (20, -10) drag.
        Engine.SetMouse(new Vector3(300, 300, 0), true);
        Engine.Step(0.02f);
        level.SetActiveSwipe(true);
        Engine.SetMouse(new Vector3(320, 290, 0), true);
        Engine.Step(0.02f);
        // dx and dy are the pixel move times the 0.02 s frame: 20 × 0.02 = 0.4 and -10 × 0.02 =
        // -0.2.
        Assert.Equal(20 * 0.02f, swipe.dx, 4);
        Assert.Equal(-10 * 0.02f, swipe.dy, 4);
        Engine.Run(2);
        // Given two seconds, the panel settles 20 to the right, at x 120.
        Assert.Equal(120, panel.position.x, 0);

        // Dragging far right stops the panel at half the screen width; releasing far left puts it
        // at leftBorderX, -200.
        Engine.SetMouse(new Vector3(2000, 290, 0), true);
        Engine.Run(1);
        Assert.Equal(Screen.width / 2, panel.position.x);
        Engine.SetMouse(new Vector3(-1000, 290, 0), false);
        Engine.Run(1);
        Assert.Equal(-200, panel.position.x);
        // After release dx is 0, and the panel's y is still 50 because only x follows the swipe.
        Assert.Equal(0, swipe.dx);
        Assert.Equal(50, panel.position.y);
    }

    [Fact]
    public void SmallPartsSpinRemoveLiftBlinkAndShowLevels() {
        Engine.Reset();
        Satiety satiety = Level.Build(false).player.GetAbility<Satiety>();
        var model = new GameObject("Model");
        model.AddComponent<SpinSkinModel>();
        new GameObject("Balancer").AddComponent<BalancerButton>();
        var delay = new GameObject("Delay");
        // Adding a deactivator hides satiety's object; destroying the deactivator's object brings
        // it back during the next run.
        delay.AddComponent<AbilityDelayedDeactivator>().parent = satiety;
        satiety.AddDeactivator(delay);
        Assert.False(satiety.gameObject.activeSelf);
        UnityEngine.Object.Destroy(delay);
        // With time scale 0 the model still turns to about 1 degree of yaw and the balancer button
        // still removes itself.
        Time.timeScale = 0;
        Engine.Run(1);
        Assert.Equal(1, model.transform.eulerAngles.y, 2);
        Assert.Null(GameObject.FindObjectOfType<BalancerButton>());
        Assert.True(satiety.gameObject.activeSelf);

        Time.timeScale = 1;
        var statObject = new GameObject("Stat");
        // The stat object stays off while bar and fader are set, so it starts with both.
        statObject.SetActive(false);
        StatBar stat = statObject.AddComponent<StatBar>();
        stat.bar = new GameObject("Fill").AddComponent<Image>();
        stat.fader = new GameObject("Fader").AddComponent<Image>();
        statObject.SetActive(true);
        stat.FillAmount = 0.2f;
        Engine.Run(0.1f);
        // 0.1 s after FillAmount 0.2 the width is partway (20 to 60) and the fader is mid-fade; a
        // second after 0.5 the width is 50 and the fader is fully opaque.
        Assert.InRange(stat.bar.rectTransform.sizeDelta.x, 20, 60);
        Assert.InRange(stat.fader.color.a, 0.1f, 0.9f);
        stat.FillAmount = 0.5f;
        Engine.Run(1);
        Assert.Equal(50, stat.bar.rectTransform.sizeDelta.x, 0);
        Assert.Equal(1, stat.fader.color.a);

        Bar icons = new GameObject("Icons").AddComponent<Bar>();
        icons.childsBgs = new[] { new GameObject("I0"), new GameObject("I1"), new GameObject("I2") };
        Bar tiled = new GameObject("Tiled").AddComponent<Bar>();
        tiled.type = Bar.Type.Tiled;
        tiled.onTiles = new GameObject("Tiles").AddComponent<Image>();
        Engine.Step(0.02f);
        // Fill 2 turns on the first two of three icons; the tiled bar at 3 is 30 wide.
        icons.Fill = 2;
        tiled.Fill = 3;
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(icons.childsBgs, g => g.activeSelf));
        Assert.Equal(30, tiled.onTiles.rectTransform.sizeDelta.x);
    }
}
