/*
 * Exercises the skin, ability and stage (rise) shops on a built level. Each case saves prefs such
 * as money, builds the level with Build, taps shop buttons through Level.Tap and checks money,
 * selection, bought flags and the player's abilities and models. Opening a tab goes through Open,
 * which taps the tab and lets a frame pass. Shop state lives in PlayerPrefs keys that carry the
 * ability and skin names, so a saved prefs file keeps purchases across a relaunch and upgrades are
 * kept per skin.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests {
    /// <summary>Builds the level on these saved prefs and runs its first frame.</summary>
    internal static Level Build(params (string key, int value)[] prefs) {
        Engine.Reset();
        // Prefs are written after Engine.Reset and before the level is built, so the level starts
        // from them.
        foreach (var pref in prefs) PlayerPrefs.SetInt(pref.key, pref.value);
        Level level = Level.Build(false);
        Engine.Step(0.02f);
        return level;
    }

    /// <summary>
    /// Taps a shop tab and lets a frame pass before the panel's buttons are used.
    /// </summary>
    static void Open(Level level, string tab) {
        Assert.True(level.Tap(tab));
        Engine.Step(0.02f);
    }

    /// <summary>
    /// The colour of the first child's material, which is where a skin's colour shows.
    /// </summary>
    static Color Coat(GameObject model) {
        return model.transform.GetChild(0).GetComponent<Renderer>().material.color;
    }

    [Fact]
    public void BuyingTheNextStageMakesTheWolfAGhost() {
        Level level = Build(("money", 1000));
        RiseAbillity rise = level.player.GetAbility<RiseAbillity>();
        Open(level, "Rise");
        // Before buying, the stage shop lists the Ghost as item 1 and asks 1000 for it.
        Assert.Equal("Ghost", level.riseShop.skinsItems[1].skinName.text);
        Assert.Equal("1000", level.riseShop.textButton.text);

        Assert.True(level.Tap("BuyRise"));

        // Buying spends all 1000, saves stage 1 as selected, swaps the active model to the ghost's
        // and moves the grab mouth to the ghost's mouth point.
        Assert.Equal(0, PlayerPrefs.GetInt("money"));
        Assert.Equal(1, PlayerPrefs.GetInt("Riseizable_RiseAbillity_selected"));
        Assert.Equal("Ghost", level.riseShop.skinsItems[0].skinName.text);
        Assert.True(rise.riseizable[1].model.activeSelf);
        Assert.False(rise.riseizable[0].model.activeSelf);
        Assert.Same(rise.riseizable[1].mouthPositionRise, level.player.GetAbility<GrabAbility>().mouth);
        // The ghost can't grab, eat, drink or make children, and its satiety is off: the stage is
        // a deactivator on each of these.
        foreach (Ability off in new Ability[] { level.player.GetAbility<GrabAbility>(), level.player.GetAbility<EatAbility>(),
                level.player.GetAbility<DrinkAbility>(), level.player.GetAbility<MakeChildAbility>(), level.player.GetAbility<Satiety>() })
            Assert.Contains(rise, off.deactivators);
        // A bought stage can't be bought again, but the reset button still responds.
        Assert.False(level.Tap("BuyRise"));
        Assert.True(level.Tap("ResetRise"));
    }

    [Fact]
    public void DamageTakenIsDividedByTheStagesShareAndTheGhostTakesNone() {
        Level level = Build(("money", 1000));
        RiseAbillity rise = level.player.GetAbility<RiseAbillity>();
        Health health = level.player.GetAbility<Health>();
        // persentWorkStatOfBase 2 makes the first stage take half, so 10 damage costs 5.
        rise.riseizable[0].persentWorkStatOfBase = 2;

        health.ApplyDamage(10, true);
        Assert.Equal(95, health.Value);

        Open(level, "Rise");
        level.Tap("BuyRise");
        // As the ghost, the same 10 damage costs nothing and Value stays 95.
        health.ApplyDamage(10, true);
        Assert.Equal(95, health.Value);

        // An animal without stages takes the whole damage.
        Level.Set(health, "riseAbillity", null);
        Assert.True(health.ApplyDamage(95, true));
    }

    [Fact]
    public void AStageMadeFromACopyDrivesTheCopy() {
        Level level = Build(("money", 1000));
        RiseAbillity rise = level.player.GetAbility<RiseAbillity>();
        GameObject ghost = rise.riseizable[1].model;
        // With changeByInstantiating set, the stage's model is copied on purchase rather than used
        // as it is.
        rise.riseizable[1].changeByInstantiating = true;
        Open(level, "Rise");
        // As a prefab is.
        ghost.SetActive(true);

        Assert.True(level.Tap("BuyRise"));

        // startModel is the copy, and both the player's animator and CustomizeAbillity now point
        // to it.
        Assert.NotSame(ghost, rise.startModel);
        Assert.Same(rise.startModel.GetComponent<Animator>(), level.player.animator);
        Assert.Same(rise.startModel, level.player.GetAbility<CustomizeAbillity>().startModel);
    }

    [Fact]
    public void WithoutTheMoneyNoShopChangesAnything() {
        Level level = Build(("money", 40));
        CustomizeAbillity look = level.player.GetAbility<CustomizeAbillity>();
        RiseAbillity rise = level.player.GetAbility<RiseAbillity>();

        // With 40 money every purchase button still responds, but no price is met, so money,
        // selections, bought flags and levels all stay the same.
        Assert.True(level.Tap("Skin1"));
        Open(level, "Abilities");
        Assert.True(level.Tap("UpgradeHealth"));
        Open(level, "Rise");
        Assert.True(level.Tap("BuyRise"));

        Assert.Equal(40, PlayerPrefs.GetInt("money"));
        Assert.Equal(0, look.selected);
        Assert.False(look.customizable[1].bought);
        // The worn skin's item still says Selected, and Skin1's says Select.
        Assert.Equal("Selected", level.skinsShop.templateSkin.stateText.text);
        Assert.Equal("Select", level.buttons["Skin1"].GetComponent<SkinShopItem>().stateText.text);
        Assert.Equal(0, level.player.GetAbility<Health>().level);
        Assert.Equal(0, rise.selected);
        Assert.False(rise.riseizable[1].bought);
        Assert.True(level.Tap("BuyRise"));
    }

    [Fact]
    public void ABoughtSkinIsWornAndSurvivesARelaunch() {
        Level level = Build(("money", 100));
        Assert.True(level.Tap("Skin1"));
        Assert.Equal(0, PlayerPrefs.GetInt("money"));
        // Saves prefs to a file, resets the engine and loads the file back, as a relaunch would.
        string prefs = Path.GetTempFileName();
        Engine.SavePrefs(prefs);

        Engine.Reset();
        Engine.LoadPrefs(prefs);
        level = Level.Build(false);
        Engine.Step(0.02f);

        CustomizeAbillity look = level.player.GetAbility<CustomizeAbillity>();
        // The rebuilt level wears the bought skin 1, colours the coat with it and marks its button
        // Selected.
        Assert.Equal(1, look.selected);
        Assert.True(look.customizable[1].bought);
        Assert.Equal(look.customizable[1].material.color, Coat(look.startModel));
        Assert.Equal("Selected", level.buttons["Skin1"].GetComponent<SkinShopItem>().stateText.text);
    }

    [Fact]
    public void ABoughtSkinIsWornAgainExceptByTheGhost() {
        Level level = Build(("money", 1100));
        CustomizeAbillity look = level.player.GetAbility<CustomizeAbillity>();
        GameObject wolf = look.startModel;
        // Of the 1100, skin 1 takes 100 and the stage the other 1000; switching back to the owned
        // skin 0 is free and is saved.
        level.Tap("Skin1");
        Assert.True(level.Tap("Skin0"));
        Assert.Equal(look.customizable[0].material.color, Coat(wolf));
        Assert.Equal(0, PlayerPrefs.GetInt("Customizable_CustomizeAbillity_selected"));

        Open(level, "Rise");
        level.Tap("BuyRise");
        Open(level, "Skins");
        // On the ghost the skin tap is taken but changes nothing: the selection stays 0 and the
        // coat is white.
        Assert.True(level.Tap("Skin1"));

        Assert.Equal(0, look.selected);
        Assert.Equal(Color.white, Coat(look.startModel));
    }

    [Fact]
    public void AnUpgradeRaisesTheLevelAndShowsTheNextPrice() {
        Level level = Build(("money", 50));
        Health health = level.player.GetAbility<Health>();
        UpgradableAbility entry = level.abilitiesShop.upgradableAbilities[0];
        Open(level, "Abilities");

        // The first Health upgrade costs all 50 and raises the level to 1 and Value to 125. The
        // next price shown is 100, and one icon of the bar lights.
        Assert.True(level.Tap("UpgradeHealth"));

        Assert.Equal(1, health.level);
        Assert.Equal(125, health.Value);
        Assert.Equal(1, PlayerPrefs.GetInt("Ability_Health_skin0_level"));
        Assert.Equal("100", entry.priceText.text);
        Assert.True(entry.bar.childsBgs[0].activeSelf);
        Assert.False(entry.bar.childsBgs[1].activeSelf);
    }

    [Fact]
    public void UpgradesStopAtTheCapAndAreKeptForEachSkin() {
        Level level = Build(("money", 1000));
        Health health = level.player.GetAbility<Health>();
        Open(level, "Abilities");
        // Three upgrades cost 50 + 100 + 200 = 350 of the 1000, leaving 650; past level 3 neither
        // the button nor Upgrade(0) raises the level.
        for (int i = 0; i < 3; i++) Assert.True(level.Tap("UpgradeHealth"));
        Assert.False(level.Tap("UpgradeHealth"));
        level.abilitiesShop.Upgrade(0);
        Assert.Equal(3, health.level);
        Assert.Equal(650, PlayerPrefs.GetInt("money"));

        // Switching to skin 1 shows that skin's own level, 0, and upgrading can begin again.
        Open(level, "Skins");
        level.Tap("Skin1");
        Open(level, "Abilities");
        Assert.Equal(0, health.level);
        Assert.True(level.Tap("UpgradeHealth"));
    }

    [Fact]
    public void AnAbilitySoldOnceStaysOffUntilBought() {
        Level level = Build();
        RoarAbility roar = level.player.GetAbility<RoarAbility>();
        // Roar is the only buyable entry. Its bought pref is read again each time the Abilities
        // tab opens, which turns the ability's object on or off.
        level.abilitiesShop.buyableAbilities = new[] { new BuyableAbility { ability = roar } };
        PlayerPrefs.SetInt("Ability_RoarAbility_skin0_bought", 1);
        Open(level, "Abilities");
        Assert.True(roar.gameObject.activeSelf);

        PlayerPrefs.SetInt("Ability_RoarAbility_skin0_bought", 0);
        Open(level, "Skins");
        Open(level, "Abilities");
        Assert.False(roar.gameObject.activeSelf);

        PlayerPrefs.SetInt("Ability_RoarAbility_skin0_bought", 1);
        Open(level, "Skins");
        Open(level, "Abilities");
        Assert.True(roar.gameObject.activeSelf);
    }

    [Fact]
    public void ATabShowsItsPanelAloneAndHiddenShopsLoadAtStart() {
        // A saved level 2 sets Health's max to 150 while the abilities shop is still hidden, so
        // hidden shops apply their data at start.
        Level level = Build(("Ability_Health_skin0_level", 2));
        Assert.False(level.abilitiesShop.gameObject.activeInHierarchy);
        Assert.Equal(150, level.player.GetAbility<Health>().maxValue);

        Assert.True(level.Tap("Abilities"));

        // Only tab 1, Abilities, shows its panel and the active sprite.
        for (int i = 0; i < 3; i++) {
            Assert.Equal(i == 1, level.shop.tabs[i].panel.activeSelf);
            Assert.Same(i == 1 ? level.shop.activeTabSprite : level.shop.inactiveTabSprite, level.shop.tabs[i].button.sprite);
        }
    }

    [Fact]
    public void StartingOverTakesTheWolfBackAndForgetsThePackInBothModes() {
        Level level = Build(("money", 1000));
        RiseAbillity rise = level.player.GetAbility<RiseAbillity>();
        Open(level, "Rise");
        level.Tap("BuyRise");
        // Pack counts for free play, and with the mission_ prefix for missions mode.
        string[] counts = { "alliesCount", "childsCount", "grownChildsCount", "mission_alliesCount", "mission_childsCount", "mission_grownChildsCount" };
        foreach (string count in counts) PlayerPrefs.SetInt(count, 2);

        // Reset needs a confirmation. After it every count is 0, and the wolf is back at stage 0
        // with that model active. The stage is unbought, no longer blocks making children and can
        // be bought again.
        Assert.True(level.Tap("ResetRise"));
        Assert.True(level.Tap("ConfirmReset"));

        foreach (string count in counts) Assert.Equal(0, PlayerPrefs.GetInt(count));
        Assert.Equal(0, rise.selected);
        Assert.False(rise.riseizable[1].bought);
        Assert.True(rise.riseizable[0].model.activeSelf);
        Assert.DoesNotContain(rise, level.player.GetAbility<MakeChildAbility>().deactivators);
        Assert.True(level.Tap("BuyRise"));
    }
}
