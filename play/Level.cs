/*
 * Builds the whole game level in code and then lets the caller press its on-screen buttons. Every
 * object starts inactive. Build runs its steps in a fixed order because later steps read fields
 * that earlier ones set. BuildPlayer uses the lynx template from BuildPrefabs, BuildManagers hands
 * out the meat, honey, female, cub and bear templates, and BuildShop reads look and the player's
 * abilities. After building, Serialize links each animal to its abilities, the roots are switched
 * on in order, the skin cards are wired and the food is gathered. Tap and Hold reach buttons
 * through the buttons and held dictionaries that Btn and the held-button builders fill, and
 * handler exceptions are logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game level (scene 1) as its scene would hold it. Every object is built inactive with its fields set as the
/// editor would have serialized them, then the scene's root objects are switched on in turn, so Awake sees a
/// complete scene. Art is a placeholder: a box collider and a renderer of some size. Callers reset the engine
/// (Engine.Reset) and may load PlayerPrefs before building.
/// </summary>
public class Level {
    /// <summary>
    /// GroundLayer is given to the ground and the rock, which makes them the only climbable and
    /// landable surfaces. AnimalLayer is given to every body that Beast makes.
    /// </summary>
    public const int GroundLayer = 8, AnimalLayer = 9;
    /// <summary>
    /// These are bit masks for raycasts and overlap checks: Ground is 1 &lt;&lt; 8 = 256 and
    /// Animals is 1 &lt;&lt; 9 = 512.
    /// </summary>
    const int Ground = 1 << GroundLayer, Animals = 1 << AnimalLayer;

    /// <summary>
    /// Build fills these public references so the caller can reach the built objects directly.
    /// </summary>
    public Player player;
    /// <summary>
    /// These are the live scene bots from BuildWorld; the prefab copies of the female, cub and bear
    /// are kept in the private fields below.
    /// </summary>
    public Bot predator, female, peaceful;
    public GhostAlly ghost;
    /// <summary>
    /// prey is built only for the flyer and stays null otherwise.
    /// </summary>
    public Animal prey;
    public GameObject ground, water, home, rock;
    /// <summary>
    /// food is filled only at the end of Build, after activation.
    /// </summary>
    public Food[] food;
    public LANRIDOR.GameManager gameManager;
    public UIController ui;
    public MissionManager missionManager;
    public GamePrefabs gamePrefabs;
    public GamePointsManager points;
    public BotManager botManager;
    public AdsControl ads;
    public SettingsManager settings;
    public SmoothFollow follow;
    public ShopController shop;
    public AbilitiesShop abilitiesShop;
    public SkinsShop skinsShop;
    public RiseShop riseShop;
    /// <summary>The on-screen buttons by name; held ones (Sprint, Forward) also have a press and release in held.</summary>
    public readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    /// <summary>
    /// Maps a held button's name to a handler that gets true on press and false on release. Only
    /// Sprint and Forward are ever entered here.
    /// </summary>
    public readonly Dictionary<string, Action<bool>> held = new Dictionary<string, Action<bool>>();

    /// <summary>
    /// Holds every object made by Root, in creation order, with the canvas appended last. The
    /// Prefabs holder is never added, so it is never switched on.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    GameObject canvas;
    /// <summary>
    /// hud is the canvas child that holds most buttons, texts and bars. prefabs is the inactive
    /// parent of the templates.
    /// </summary>
    Transform hud, prefabs;
    /// <summary>
    /// These are templates under the inactive prefabs holder; lynx stays null unless the level is
    /// built for the flyer.
    /// </summary>
    GameObject meat, honey, mapMark, she, cub, bear, lynx;
    /// <summary>
    /// BuildShop reads this to give the skin card template its first Customizable.
    /// </summary>
    CustomizeAbillity look;

    /// <summary>move, if given, is the type of one of the code's other movement designs for the player.</summary>
    public static Level Build(bool flyer, Type move = null) {
        // Marks scene 1 as the loaded level before any component exists.
        Application.loadedLevel = 1;
        var level = new Level();
        // The canvas is not made through Root, so it is appended to roots only at the end of Build
        // and switches on after every other root.
        level.canvas = new GameObject("Canvas");
        level.canvas.SetActive(false);
        level.hud = Child(level.canvas.transform, "HUD").transform;
        level.prefabs = new GameObject("Prefabs").transform;
        // The holder stays inactive for good, so its templates never wake up in place and only
        // their copies do.
        level.prefabs.gameObject.SetActive(false);
        // The order matters: lynx must exist before BuildPlayer, the player before BuildWorld sets
        // the camera target, the templates before BuildManagers, and look and the player's
        // abilities before BuildShop.
        level.BuildPrefabs(flyer);
        level.BuildPlayer(flyer, move);
        level.BuildWorld(flyer);
        level.BuildManagers();
        level.BuildShop(flyer);
        level.roots.Add(level.canvas);
        // The templates are serialized too, so each copy made from them carries its ability list.
        Serialize(level.prefabs.gameObject);
        // Every root is serialized before any is activated, so every Awake already finds its
        // animal and ability links.
        foreach (GameObject root in level.roots) Serialize(root);
        foreach (GameObject root in level.roots) root.SetActive(true);
        // This must follow activation, because the cards it wires are only present once the skins
        // shop has run.
        level.WireSkinCards();
        // Only Food components below GamePrefabs at this point are found. The meat and honey
        // templates sit under the prefabs holder and are not counted.
        level.food = level.gamePrefabs.GetComponentsInChildren<Food>();
        return level;
    }

    /// <summary>Taps a button as a finger could: only while it is shown and interactable. Says whether it was.</summary>
    public bool Tap(string name) {
        // Reachable throws for a name never registered, and returns null when the button is hidden
        // or not interactable; Tap then reports false without invoking anything.
        Button button = Reachable(name);
        // Invoke runs every listener on the click event, and any exception goes through Send.
        if (button != null) Send(button.onClick.Invoke);
        return button != null;
    }

    /// <summary>Presses (down) or lets go of a held button; a press needs it shown and interactable, as a tap.</summary>
    public bool Hold(string name, bool down) {
        // An unknown or non-held name throws before the reachability check.
        if (!held.ContainsKey(name)) throw new ArgumentException("not a held button: " + name);
        // Only a press is checked: a release always goes through and returns true, even if the
        // button was hidden while it was held.
        if (down && Reachable(name) == null) return false;
        Send(() => held[name](down));
        return true;
    }

    /// <summary>As Unity's event system does, an exception in a handler is logged and the game goes on.</summary>
    static void Send(Action handler) {
        try {
            handler();
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    Button Reachable(string name) {
        // A wrong name fails loudly, while a known but hidden button only yields null.
        if (!buttons.TryGetValue(name, out Button button)) throw new ArgumentException("unknown button: " + name);
        // activeInHierarchy needs the button and all of its parents to be active. For example, the
        // Fall button, switched off when built, stays unreachable until game code shows it.
        return button.gameObject.activeInHierarchy && button.interactable ? button : null;
    }

    void BuildPrefabs(bool flyer) {
        // Meat is plain food and honey is marked special; both are templates under the prefabs
        // holder.
        meat = Item("Meat", false);
        honey = Item("Honey", true);
        mapMark = Child(prefabs, "MapMark");
        Child(mapMark.transform, "Icon").AddComponent<Renderer>();
        // This female template is Neutral and tagged "ally", like the scene female.
        she = Ally<Bot>("Wolf female", prefabs, Vector3.zero, Animal.Side.Neutral, "ally").gameObject;
        Bot young = Ally<Bot>("Cub", prefabs, Vector3.zero, Animal.Side.Neutral, "ally");
        // ChildAbility and half scale set the young apart from an adult ally.
        Ab<ChildAbility>(young);
        young.transform.localScale = Vector3.one * 0.5f;
        cub = young.gameObject;
        // The bear template is a Hunter with 300 health and a 1.5 by 1.5 by 3 body, and it also
        // carries BossAbility.
        Bot boss = Hunter<Bot>("Bear", prefabs, Vector3.zero, new Vector3(1.5f, 1.5f, 3), 300);
        Ab<BossAbility>(boss);
        bear = boss.gameObject;
        // SpecialBot has 60 health and is made only for the flyer, where EnemySummonerAbility
        // takes it as its prefab.
        if (flyer) lynx = Hunter<SpecialBot>("Lynx", prefabs, Vector3.zero, new Vector3(1, 1, 2), 60).gameObject;
    }

    /// <summary>
    /// The 0.5 cube box is centred 0.25 up, so its bottom rests at the object's origin. Rotation is
    /// frozen so the item does not tip over.
    /// </summary>
    GameObject Item(string name, bool special) {
        GameObject item = Child(prefabs, name);
        Box(item, Vector3.one * 0.5f, new Vector3(0, 0.25f, 0), false);
        item.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        item.AddComponent<Renderer>().size = Vector3.one * 0.5f;
        item.AddComponent<Food>().isSpecial = special;
        return item;
    }

    void BuildPlayer(bool flyer, Type move) {
        // The player is an Ally-side wolf at the origin with a 1 by 1 by 2 body, tagged "Player".
        player = Beast<Player>("Wolf", null, Vector3.zero, new Vector3(1, 1, 2), Animal.Side.Ally, "Player");
        // Beast makes "Model" the first child and Box adds no child, so GetChild(0) is the model.
        Transform p = player.transform, model = p.GetChild(0);
        // At z 1.1 the mouth sits just past the body's front face, which is at z 1.
        Transform mouth = Child(model, "Mouth", new Vector3(0, 0.5f, 1.1f)).transform;
        // The ghost body is a second, inactive model with its own mouth; the second rise stage
        // switches to it.
        GameObject ghostModel = Child(p, "GhostModel");
        ghostModel.AddComponent<Animator>();
        Child(ghostModel.transform, "Body", new Vector3(0, 0.5f, 0)).AddComponent<Renderer>().size = new Vector3(1, 1, 2);
        Transform ghostMouth = Child(ghostModel.transform, "Mouth", new Vector3(0, 0.5f, 1.1f)).transform;
        ghostModel.SetActive(false);
        // This one reach trigger is shared by eating, drinking, sleeping, attacking, grabbing,
        // grouping, birth and the predator ability.
        PlayerTriggerCollider trigger = Trigger(player);

        MoveAbility walk;
        MoveAbility[] moves;
        // There are three cases: a given movement type, wall climbing plus flight for the flyer,
        // or a plain MoveAbility.
        if (move != null) {
            walk = OtherMove(move, model);
            moves = new[] { walk };
        } else if (flyer) {
            var wall = Ab<WallMoveAbility>(player);
            // Both masks are Ground, so only layer 8 objects (the ground and the rock) count for
            // climbing and landing.
            wall.raycastMask = wall.raycastLandingMask = Ground;
            wall.raycastLength = ClimbRay;
            wall.buttonFall = FallButton(wall.FallOff);
            var fly = Ab<FlyMoveAbility1>(player);
            fly.moveSpeed = 6;
            // Set writes these private fields by name and throws MissingFieldException if a name
            // is absent.
            Set(fly, "perLevelFlySpeedMultipliers", FlySpeeds);
            Set(fly, "MaxHeight", 30f);
            Set(fly, "enduranceDecreaseInFlight", 20f);
            Set(fly, "modelForRotating", model);
            Set(fly, "flySoundSource", Child(p, "FlySound").AddComponent<AudioSource>());
            // Forward has no click listener; Hold drives it through held.
            ForwardButton(fly.MoveForward, fly.StopMoveForward);
            var toggle = Ab<FlyLandToggle>(player);
            toggle.disableAbilityItself = false;
            toggle.raycastLandingMask = Ground;
            toggle.flyButtonIcon = FlyButton(toggle);
            // walk is the climber, so the moveSpeed of 2 below applies to it, while flight keeps
            // its own speed of 6.
            walk = wall;
            moves = new MoveAbility[] { wall, fly };
        } else {
            walk = Ab<MoveAbility>(player);
            moves = new[] { walk };
        }
        // This speed applies to whichever walker was chosen, including the one from OtherMove.
        walk.moveSpeed = 2;

        // Each stat has four per-level values, one more than the three upgrade prices the
        // abilities shop lists, so three purchases go from level 0 to level 3.
        Stat<Health>("Health").perLevelStats = new[] { 100, 125, 150, 200 };
        Stat<Endurance>("Endurance").perLevelStats = new[] { 100, 120, 140, 160 };
        // Satiety and thirst are kept so the ghost rise stage can switch them off.
        var satiety = Stat<Satiety>("Satiety");
        var thirst = Stat<Thirst>("Thirst");
        Stat<Sleepinness>("Sleepinness");
        Stat<PoisonStat>("Poison");

        var jump = Ab<JumpAbility>(player);
        jump.perLevelMultiplier = new[] { 1f, 1.2f, 1.4f, 1.6f };
        AbilityBtn("Jump", jump);
        var sprint = Ab<SprintAbility>(player);
        sprint.perLevelSpeedMultipliers = new[] { 1.5f, 1.75f, 2f, 2.25f };
        // The sprint gets every movement ability built above: one, or the climber and flight for
        // the flyer.
        Set(sprint, "moveAbilitys", moves);
        sprint.leftTrail = Child(p, "LeftTrail").AddComponent<TrailRenderer>();
        sprint.rightTrail = Child(p, "RightTrail").AddComponent<TrailRenderer>();
        // The Sprint button has no click listener, so Tap does nothing useful on it; it works only
        // through Hold.
        sprint.button = Btn("Sprint", hud, null);
        held["Sprint"] = down => { if (down) sprint.Enable(); else sprint.Disable(); };
        var eat = Ab<EatAbility>(player);
        eat.trigger = trigger;
        eat.eatSpeed = 0.5f;
        AbilityBtn("Eat", eat);
        var drink = Ab<DrinkAbility>(player);
        drink.trigger = trigger;
        AbilityBtn("Drink", drink);
        var sleep = Ab<SleepAbility>(player);
        sleep.triggerCollider = trigger;
        AbilityBtn("Sleep", sleep);
        // The player deals 10 damage, against 5 for every bot; all attacks have a cooldown of 1.
        AttackAbility attack = Attack(player, trigger, 10);
        // The enemy health bar starts hidden.
        attack.enemyHealthBar = Meter("EnemyHealth", hud);
        attack.enemyHealthBar.gameObject.SetActive(false);
        AbilityBtn("Attack", attack);
        var super = Ab<SuperAttackAbility>(player);
        super.triggerCollider = trigger;
        super.disableAbilityItself = false;
        AbilityBtn("SuperAttack", super);
        var poison = Ab<PoisonAttackAbility>(player);
        poison.disableAbilityItself = false;
        Set(poison, "triggerCollider", trigger);
        Set(poison, "poisonDmgLevels", new[] { 2f, 3f, 4f, 5f });
        AbilityBtn("Poison", poison);
        var roar = Ab<RoarAbility>(player);
        Set(roar, "cooldownPerLevel", new[] { 30f, 25f, 20f, 15f });
        // The btnCd found here is the Cooldown child that AbilityBtn put under the Roar button.
        Set(roar, "buttonCooldown", AbilityBtn("Roar", roar).GetComponentInChildren<btnCd>(true));
        var grab = Ab<GrabAbility>(player);
        grab.triggerCollider = trigger;
        grab.mouth = mouth;
        grab.grabSprite = new Sprite { name = "Grab" };
        grab.releaseSprite = new Sprite { name = "Release" };
        grab.feedSprite = new Sprite { name = "Feed" };
        // The button image is what receives the grab, release and feed sprites.
        grab.buttonImage = AbilityBtn("Grab", grab).GetComponent<Image>();
        var group = Ab<GetAllysAbility>(player);
        group.triggerCollider = trigger;
        AbilityBtn("Group", group);
        var birth = Ab<MakeChildAbility>(player);
        birth.triggerCollider = trigger;
        birth.childsPerBirth = 2;
        birth.effectCamera = Child(p, "EffectCamera");
        // The effect camera starts switched off.
        birth.effectCamera.SetActive(false);
        // The young's timer bar starts hidden.
        birth.childsTimerBar = Meter("ChildsTimer", hud);
        birth.childsTimerBar.gameObject.SetActive(false);
        AbilityBtn("MakeChild", birth);
        Ab<PredatorAbility>(player).triggerCollider = trigger;

        var rise = Ab<RiseAbillity>(player);
        rise.startModel = model.gameObject;
        // Stage 0 is the starting wolf, already bought. Stage 1 costs 1000 and swaps in the ghost
        // model and mouth; both keep full base stats.
        rise.riseizable = new[] {
            new Riseizable { bought = true, changeModel = true, model = model.gameObject, mouthPositionRise = mouth,
                             canMakeChild = true, persentWorkStatOfBase = 1, changeByInstantiating = false },
            new Riseizable { price = 1000, changeModel = true, model = ghostModel, mouthPositionRise = ghostMouth,
                             persentWorkStatOfBase = 1, changeByInstantiating = false }
        };
        rise.ghostDeactiveteAbility = new Ability[] { satiety, thirst };
        look = Ab<CustomizeAbillity>(player);
        look.startModel = model.gameObject;
        // The three skins cost 0, 100 and 300, only the first is owned, and they line up by index
        // with the three SkinsShop entries.
        look.customizable = new[] { Skin(0, new Color(0.5f, 0.35f, 0.2f)), Skin(100, new Color(0.5f, 0.5f, 0.5f)), Skin(300, Color.white) };
        look.customizable[0].bought = true;

        if (flyer) {
            var hunt = Ab<FlyHuntAttackAbility>(player);
            // Its swoop runs after the prey has stopped being an activator, so its object stays on.
            hunt.disableAbilityItself = false;
            GameObject area = Child(p, "HuntTrigger");
            Box(area, new Vector3(4, 4, 8), new Vector3(0, 1, 4), true);
            hunt.huntTrigger = area.AddComponent<ResizablePlayerTriggerCollider>();
            // Entry 0 is a zero-size box, so the hunt reaches nothing until the first upgrade.
            // Each entry replaces the 4 by 4 by 8 box set just above.
            hunt.huntTrigger.sizes = new[] { Vector3.zero, new Vector3(5, 5, 10), new Vector3(6, 6, 12), new Vector3(8, 8, 14) };
            hunt.huntTrigger.centers = new[] { Vector3.zero, new Vector3(0, 1, 5), new Vector3(0, 1, 6), new Vector3(0, 1, 7) };
            AbilityBtn("Hunt", hunt);
            // For the flyer, lynx was set in BuildPrefabs, so this never receives null here.
            Set(Ab<EnemySummonerAbility>(player), "enemyPrefab", lynx);
        }
    }

    /// <summary>A climber's rays: below 1, so that past an edge it looks around the corner and goes over the top.</summary>
    const float ClimbRay = 0.5f;

    /// <summary>
    /// Each read makes a new array, so the flyers that use it never share one array.
    /// </summary>
    static float[] FlySpeeds => new[] { 1f, 1.25f, 1.5f, 1.75f };

    /// <summary>
    /// The code's other movement designs, one to a player. The two that end a fall in OnCollisionStay sit on the
    /// player's own object: Unity sends collisions only to the objects of the collider and of its rigidbody.
    /// </summary>
    MoveAbility OtherMove(Type move, Transform model) {
        // Only exact type matches are tested. Any other type falls through to the last branch and
        // gets FlyAndMoveWallAbility.
        if (move == typeof(FlyMoveAbility)) {
            var free = Ab<FlyMoveAbility>(player);
            // The scene's button for its flight mode: each tap switches it on or off.
            Btn("Fly", hud, () => free.SetFlyMode(!free.isFlying));
            return free;
        }
        if (move == typeof(WallMoveAbility1)) {
            // Serialize still lists this component, because GetComponentsInChildren includes the
            // animal's own object.
            var climb = player.gameObject.AddComponent<WallMoveAbility1>();
            climb.raycastMask = Ground;
            climb.raycastLength = ClimbRay;
            climb.buttonFall = FallButton(climb.FallOff);
            return climb;
        }
        var both = player.gameObject.AddComponent<FlyAndMoveWallAbility>();
        both.raycastLandingMask = Ground;
        both.raycastLength = ClimbRay;
        both.buttonFall = FallButton(both.FallOff);
        // This gets its own copy of the four flight speeds.
        both.perLevelFlySpeedMultipliers = FlySpeeds;
        both.MaxHeight = 30;
        both.modelForRotating = model;
        Set(both, "flySoundSource", Child(player.transform, "FlySound").AddComponent<AudioSource>());
        ForwardButton(both.MoveForward, both.StopMoveForward);
        // FlyAbility is a separate ability that owns the Fly button for the combined mover.
        var fly = Ab<FlyAbility>(player);
        // As FlyLandToggle's: its Update, which enables the button again, must go on while it is disabled.
        fly.disableAbilityItself = false;
        fly.flyButtonIcon = FlyButton(fly);
        return both;
    }

    GameObject FallButton(UnityEngine.Events.UnityAction fallOff) {
        GameObject button = Btn("Fall", hud, fallOff).gameObject;
        // The button is hidden when built; the climbing code passed in is what responds to it.
        button.SetActive(false);
        return button;
    }

    void ForwardButton(Action press, Action release) {
        Btn("Forward", hud, null);
        // held is keyed "Forward", the same name as the button, so Hold and Tap refer to one
        // entry.
        held["Forward"] = down => { if (down) press(); else release(); };
    }

    RectTransform FlyButton(ActiveAbility ability) {
        // The Fly ability button gets an Icon child image, and its RectTransform is handed to the
        // ability.
        return Child(AbilityBtn("Fly", ability).transform, "Icon").AddComponent<Image>().rectTransform;
    }

    T Stat<T>(string bar) where T : StatAbility, new() {
        T stat = Ab<T>(player);
        // Each stat sits on its own child, with a bar under the HUD named after the stat.
        stat.statBar = Meter(bar, hud);
        return stat;
    }

    static Customizable Skin(int price, Color color) {
        // A skin changes only the material colour, in place rather than by making a new model.
        return new Customizable { price = price, changeMaterial = true, material = new Material { color = color }, changeByInstantiating = false };
    }

    void BuildWorld(bool flyer) {
        // The ghost is placed beside the player at the origin.
        ghost = Ally<GhostAlly>("Ghost", null, new Vector3(1.2f, 0, 1.2f), Animal.Side.Ally, "Untagged");
        // A ghost has no solid body: nothing lands on it or is stopped by it.
        ghost.GetComponent<BoxCollider>().isTrigger = true;
        // The scene female is Neutral and stands at (-5, 0, -5).
        female = Ally<Bot>("Wolf female", null, new Vector3(-5, 0, -5), Animal.Side.Neutral, "ally");
        // The deer is Neutral with 30 health and no attack or trigger.
        peaceful = Beast<Bot>("Deer", null, new Vector3(6, 0, 8), new Vector3(0.8f, 1, 1.4f), Animal.Side.Neutral, "Untagged");
        Ab<PeacefulAbility>(peaceful);
        Ab<PathFindAbility>(peaceful);
        Ab<MoveAbility>(peaceful);
        Ab<Health>(peaceful).maxValue = 30;
        // The lynx starts 40 units away along z with 100 health, and the 180° turn about y points
        // it back toward the origin.
        predator = Hunter<Bot>("Lynx", null, new Vector3(0, 0, 40), new Vector3(1.2f, 1.2f, 2.4f), 100);
        predator.transform.rotation = Quaternion.Euler(0, 180, 0);
        // This is the reach trigger that Hunter already made.
        PlayerTriggerCollider reach = predator.GetComponentInChildren<PlayerTriggerCollider>(true);
        Ab<PredatorAbility>(predator).triggerCollider = reach;
        // PredatorAbility hands what it kills to its animal's EatAbility.
        Ab<EatAbility>(predator).trigger = reach;
        if (flyer) {
            // The bird floats 5 units up with gravity off, and is itself Food of size 0.3.
            prey = Beast<Animal>("Bird", null, new Vector3(0, 5, 14), new Vector3(0.5f, 0.3f, 0.5f), Animal.Side.Neutral, "Untagged");
            prey.GetComponent<Rigidbody>().useGravity = false;
            prey.gameObject.AddComponent<Food>().size = 0.3f;
            Ab<FlyHuntableEnemy>(prey);
            GameObject shine = Child(prey.transform, "Shine");
            // The shine starts off; ShineAbility receives it.
            shine.SetActive(false);
            Ab<ShineAbility>(prey).shine = shine;
            Ab<Health>(prey).maxValue = 10;
        }
        ground = Block("Ground", Vector3.zero, new Vector3(400, 1, 400), GroundLayer);
        // Block centres the box at 0.5, and moving it to -0.5 makes the slab span y from -1 to 0,
        // so its top face is the ground at 0.
        ground.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
        // The lake stays on layer 0, so climbing and landing rays ignore it.
        water = Block("Lake", new Vector3(-10, 0, 0), new Vector3(6, 0.3f, 6), 0);
        water.tag = "water";
        water.AddComponent<WaterKillPlayer>();
        home = Block("Den", new Vector3(0, 0, -12), new Vector3(4, 2, 4), 0);
        home.tag = "Home";
        // The den is a trigger tagged "Home", so animals walk into it.
        home.GetComponent<BoxCollider>().isTrigger = true;
        // Its foot is sunk into the ground, so a ray at ground level meets its face.
        rock = Block("Rock", new Vector3(12, -1, 0), new Vector3(2, 11, 10), GroundLayer);

        GameObject camera = Root("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 3, -6);
        camera.AddComponent<Camera>();
        follow = camera.AddComponent<SmoothFollow>();
        follow.target = player.transform;
        // The offset equals the camera's starting position, since the player starts at the origin.
        follow.offset = new Vector3(0, 3, -6);
        Set(follow, "positionDamping", 5f);
        Set(follow, "rotationDamping", 5f);
    }

    void BuildManagers() {
        gameManager = Root("GameManager").AddComponent<LANRIDOR.GameManager>();
        gameManager.mapMarksContainer = Root("MapMarks").transform;
        gameManager.moneyText = Txt(hud, "Money");
        gameManager.infoText = Txt(hud, "Info");
        gameManager.losePanel = Child(hud, "LosePanel");
        // The lose panel starts hidden.
        gameManager.losePanel.SetActive(false);

        ui = Root("UIController").AddComponent<UIController>();
        ui.damageFader = Add<Image>(hud, "DamageFader");
        // Both faders start fully transparent.
        ui.damageFader.color = new Color(1, 0, 0, 0);
        ui.fader = Add<Image>(hud, "Fader");
        ui.fader.color = new Color(0, 0, 0, 0);
        ui.progressPanel = Child(hud, "Progress");
        ui.progressIcon = Add<Image>(ui.progressPanel.transform, "Icon");
        ui.progressBar = Meter("ProgressBar", ui.progressPanel.transform);
        // The progress panel and its icon and bar start hidden.
        ui.progressPanel.SetActive(false);

        botManager = Root("BotManager").AddComponent<BotManager>();
        ads = Root("AdsControl").AddComponent<AdsControl>();
        settings = Root("SettingsManager").AddComponent<SettingsManager>();
        settings.soundSlider = Add<Slider>(hud, "SoundSlider");
        settings.musicSlider = Add<Slider>(hud, "MusicSlider");

        points = Root("GamePoints").AddComponent<GamePointsManager>();
        // Boss spawns sit at the four corners 80 units out and one 100 units along z.
        Vector3[] spawns = { new Vector3(80, 0, 80), new Vector3(-80, 0, 80), new Vector3(80, 0, -80), new Vector3(-80, 0, -80), new Vector3(0, 0, 100) };
        points.bossSpawns = new Transform[spawns.Length];
        for (int i = 0; i < spawns.Length; i++) points.bossSpawns[i] = Child(points.transform, "BossSpawn" + i, spawns[i]).transform;

        gamePrefabs = Root("GamePrefabs").AddComponent<GamePrefabs>();
        // Each GameItem has one prefab and a Points container with one child per position.
        gamePrefabs.items = new[] {
            Items("Food", "food", meat, new Vector3(0, 0, 4), new Vector3(-4, 0, -6)),
            Items("SpecialFood", "specialFood", honey, new Vector3(4, 0, -6)),
            // Carried to the young at the den: with the meat and the deer, enough for the four feedings.
            Items("DenFood", "food", meat, new Vector3(-4, 0, -14))
        };
        // These hand over the ally, boss and young templates from BuildPrefabs.
        gamePrefabs.allys = new[] { she };
        gamePrefabs.bosses = new[] { bear };
        gamePrefabs.childBot = cub;
        gamePrefabs.mapMark = mapMark;
        gamePrefabs.poisonParticle = Child(prefabs, "PoisonParticle");
        gamePrefabs.makeChildParticles = Child(prefabs, "MakeChildParticles");
        gamePrefabs.childGrowUpParticles = Child(prefabs, "ChildGrowUpParticles");

        missionManager = Root("MissionManager").AddComponent<MissionManager>();
        missionManager.missionName = Txt(hud, "MissionName");
        missionManager.pauseMissionName = Txt(hud, "PauseMissionName");
        missionManager.anountKilledText = Txt(hud, "AmountKilled");
        missionManager.arrow = Child(hud, "Arrow");
        missionManager.availableTasks = new[] { TaskType.Eat, TaskType.KillPeacefulAnimal, TaskType.KillPredator, TaskType.KillBoss };
        // Mission1 has ten tasks and Mission2 one; every task needs a count of 1.
        missionManager.allMission = new[] {
            MakeMission("Mission1", false, TaskType.Eat, "Eat", TaskType.KillPeacefulAnimal, "Kill a deer",
                    TaskType.FindFemale, "Find a female", TaskType.MoveFemaleToHome, "Bring her home",
                    TaskType.MakeAChild, "Make a child", TaskType.GrowAChild, "Feed your young",
                    TaskType.GetChildToAGroup, "Take your young into the group", TaskType.KillPredator, "Kill a lynx",
                    TaskType.KillBoss, "Kill a bear", TaskType.Grow, "Grow up"),
            MakeMission("Mission2", true, TaskType.KillPredator, "Kill a lynx")
        };
    }

    GamePrefabs.GameItem Items(string name, string tag, GameObject prefab, params Vector3[] at) {
        // This makes a container named after the item plus "Points", with one "Point" child at
        // each given local position.
        Transform container = Child(gamePrefabs.transform, name + "Points").transform;
        foreach (Vector3 point in at) Child(container, "Point", point);
        return new GamePrefabs.GameItem { name = name, tag = tag, items = new[] { prefab }, pointsContainer = container };
    }

    /// <summary>Tasks come as pairs of a type and its name.</summary>
    Mission MakeMission(string name, bool generate, params object[] tasks) {
        Mission mission = Add<Mission>(missionManager.transform, name);
        mission.generate = generate;
        mission.tasks = new List<Task>();
        // Even slots must hold a TaskType and odd ones a string. An odd count reads past the end
        // and throws IndexOutOfRangeException, and a wrong type throws InvalidCastException.
        for (int i = 0; i < tasks.Length; i += 2) mission.tasks.Add(new Task((TaskType)tasks[i], 1) { name = (string)tasks[i + 1] });
        return mission;
    }

    void BuildShop(bool flyer) {
        Transform s = Child(canvas.transform, "Shop").transform;
        shop = s.gameObject.AddComponent<ShopController>();
        string[] tabs = { "Skins", "Abilities", "Rise" };
        shop.tabs = new ShopController.Tab[tabs.Length];
        shop.activeTabSprite = new Sprite { name = "TabOn" };
        shop.inactiveTabSprite = new Sprite { name = "TabOff" };
        for (int i = 0; i < tabs.Length; i++) {
            // Each lambda captures its own copy. Capturing i would select tab 3, the value after
            // the loop, on every click.
            int tab = i;
            shop.tabs[i] = new ShopController.Tab { panel = Child(s, tabs[i] + "Panel"), button = Btn(tabs[i], s, () => shop.SelectTab(tab)).GetComponent<Image>() };
        }

        // Tab 0 is skins, 1 abilities and 2 rise, in the order of the tab names.
        Transform panel = shop.tabs[0].panel.transform;
        skinsShop = panel.gameObject.AddComponent<SkinsShop>();
        skinsShop.skins = new[] {
            new SkinsShop.Skin { name = "Brown", description = "The wolf as it was born.", maxValue = 3 },
            new SkinsShop.Skin { name = "Grey", description = "A coat for the winter.", maxValue = 3 },
            new SkinsShop.Skin { name = "White", description = "The leader's coat.", maxValue = 3 }
        };
        skinsShop.pushSelectedSkinImages = new[] { Add<RawImage>(panel, "SelectedSkin") };
        // This single card is the template that SkinsShop copies; its Button is what WireSkinCards
        // later wires.
        SkinShopItem card = Add<SkinShopItem>(panel, "SkinCard");
        card.gameObject.AddComponent<Button>();
        Card(card.transform, out card.priceText, out card.stateText, out card.skinName, out card.descriptionText, out card.selectedOutline);
        card.skinImage = Add<RawImage>(card.transform, "Image");
        card.customizable = look.customizable[0];
        card.shop = skinsShop;
        skinsShop.templateSkin = card;

        panel = shop.tabs[1].panel.transform;
        abilitiesShop = panel.gameObject.AddComponent<AbilitiesShop>();
        var names = new List<string> { "Health", "Endurance", "SprintAbility", "JumpAbility", "RoarAbility", "GetAllysAbility", "PoisonAttackAbility" };
        // Only the flyer's shop lists the hunt upgrade, matching the ability built only for the
        // flyer.
        if (flyer) names.Add("FlyHuntAttackAbility");
        abilitiesShop.upgradableAbilities = new UpgradableAbility[names.Count];
        // index is copied per pass for the same reason as tab above. Each entry has three prices
        // and three level backgrounds.
        for (int i = 0; i < names.Count; i++) {
            int index = i;
            UpgradableAbility entry = abilitiesShop.upgradableAbilities[i] = Add<UpgradableAbility>(panel, names[i]);
            entry.abilityTypeName = names[i];
            entry.levelsPrices = new[] { 50, 100, 200 };
            entry.buyButton = Btn("Upgrade" + names[i], entry.transform, () => abilitiesShop.Upgrade(index)).gameObject;
            entry.priceText = Txt(entry.transform, "Price");
            entry.bar = Add<Bar>(entry.transform, "Bar");
            entry.bar.childsBgs = new GameObject[3];
            for (int j = 0; j < 3; j++) entry.bar.childsBgs[j] = Add<Image>(entry.bar.transform, "Level" + j).gameObject;
        }

        panel = shop.tabs[2].panel.transform;
        riseShop = panel.gameObject.AddComponent<RiseShop>();
        riseShop.skinsRise = new[] {
            new RiseShop.Rise { name = "Wolf", description = "A young wolf of the pack." },
            new RiseShop.Rise { name = "Ghost", description = "The wolf's spirit: nothing can hurt it." }
        };
        // There are two rise cards, Current and Next, and the first doubles as the template.
        riseShop.skinsItems = new[] { RiseCard(panel, "Current"), RiseCard(panel, "Next") };
        riseShop.templateSkin = riseShop.skinsItems[0];
        Button buy = Btn("BuyRise", panel, riseShop.BuyRise);
        // The Text sits on the buy button's own object, which is handed over as ButtonWithText.
        buy.gameObject.AddComponent<Text>();
        riseShop.ButtonWithText = buy.gameObject;
        riseShop.ResetButton = Btn("ResetRise", panel, riseShop.BuyRise).gameObject;
        // The reset button and the reset panel both start hidden.
        riseShop.ResetButton.SetActive(false);
        riseShop.ResetPanel = Child(panel, "ResetPanel");
        // Starting over at stage 0 also forgets the pack: the confirm button calls both Restarts too.
        Button confirm = Btn("ConfirmReset", riseShop.ResetPanel.transform, riseShop.ResetSide);
        confirm.onClick.AddListener(player.GetComponentInChildren<RiseAbillity>(true).Restart);
        confirm.onClick.AddListener(player.GetComponentInChildren<MakeChildAbility>(true).Restart);
        riseShop.ResetPanel.SetActive(false);
    }

    RiseShopItem RiseCard(Transform panel, string name) {
        // The card is wired to riseShop, so this must run after riseShop is assigned.
        RiseShopItem card = Add<RiseShopItem>(panel, name);
        Card(card.transform, out card.priceText, out card.stateText, out card.skinName, out card.descriptionText, out card.selectedOutline);
        card.skinImage = Add<Image>(card.transform, "Image");
        card.shop = riseShop;
        return card;
    }

    static void Card(Transform card, out Text price, out Text state, out Text title, out Text description, out Outline outline) {
        price = Txt(card, "Price");
        state = Txt(card, "State");
        title = Txt(card, "Name");
        description = Txt(card, "Description");
        // The outline goes on the card itself and the four texts go on named children.
        outline = card.gameObject.AddComponent<Outline>();
    }

    /// <summary>
    /// Unity's Instantiate carries a card's onClick (a persistent call to its own Select) to each clone; the
    /// stand-in's UnityEvent keeps runtime listeners only, so each card that the skins shop made is wired here.
    /// </summary>
    void WireSkinCards() {
        // The true argument includes inactive cards, the template among them.
        foreach (SkinShopItem card in skinsShop.GetComponentsInChildren<SkinShopItem>(true)) {
            Button button = card.GetComponent<Button>();
            button.onClick.AddListener(card.Select);
            // Each button is keyed by its card's index, so two cards with one index would leave
            // only the last.
            buttons["Skin" + card.index] = button;
        }
    }

    // Animals: a body box on the animal layer with a rigidbody, a model with the animator and a placeholder
    // renderer, and each ability on its own child object.

    T Beast<T>(string name, Transform parent, Vector3 position, Vector3 size, Animal.Side side, string tag) where T : Animal, new() {
        // A null parent makes a scene root that is switched on with the rest; otherwise the animal
        // is a child, such as a template under the prefabs holder.
        GameObject go = parent == null ? Root(name) : Child(parent, name);
        go.transform.position = position;
        go.tag = tag;
        go.layer = AnimalLayer;
        go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        // The box is raised by half its height so its bottom sits at the object's origin.
        Box(go, size, new Vector3(0, size.y / 2, 0), false);
        GameObject model = Child(go.transform, "Model");
        model.AddComponent<Animator>();
        Child(model.transform, "Body", new Vector3(0, size.y / 2, 0)).AddComponent<Renderer>().size = size;
        T animal = go.AddComponent<T>();
        animal.side = side;
        return animal;
    }

    /// <summary>
    /// A wolf that can join the player's group: the female, the allies that come back, the young, the ghost. AllyAbility
    /// switches off its PeacefulAbility when it joins and defends with its AttackAbility, so each has both.
    /// </summary>
    T Ally<T>(string name, Transform parent, Vector3 position, Animal.Side side, string tag) where T : Animal, new() {
        // Every ally has the same 0.9 by 0.9 by 1.8 body and a 2.5 walking speed.
        T animal = Beast<T>(name, parent, position, new Vector3(0.9f, 0.9f, 1.8f), side, tag);
        PlayerTriggerCollider trigger = Trigger(animal);
        var ally = Ab<AllyAbility>(animal);
        ally.triggerCollider = trigger;
        ally.allyDefenseRadius = 6;
        ally.allyDefenseMask = Animals;
        Ab<PeacefulAbility>(animal);
        Ab<PathFindAbility>(animal);
        Ab<MoveAbility>(animal).moveSpeed = 2.5f;
        Ab<Health>(animal);
        Attack(animal, trigger, 5);
        return animal;
    }

    /// <summary>An aggressive animal: the predator, the bosses and the flyer's pursuer.</summary>
    T Hunter<T>(string name, Transform parent, Vector3 position, Vector3 size, float health) where T : Animal, new() {
        // Hunters are Enemie-side and untagged; health is the only value that varies between them.
        T animal = Beast<T>(name, parent, position, size, Animal.Side.Enemie, "Untagged");
        PlayerTriggerCollider trigger = Trigger(animal);
        Ab<PathFindAbility>(animal);
        Ab<MoveAbility>(animal).moveSpeed = 2.5f;
        Ab<AgressiveAbility>(animal).triggerCollider = trigger;
        Attack(animal, trigger, 5);
        Ab<Health>(animal).maxValue = health;
        return animal;
    }

    /// <summary>
    /// Each call puts an AttackAbility child on the animal with a cooldown of 1.
    /// </summary>
    static AttackAbility Attack(Animal animal, PlayerTriggerCollider trigger, float damage) {
        var attack = Ab<AttackAbility>(animal);
        attack.triggerCollider = trigger;
        attack.damage = damage;
        attack.coolDown = 1;
        return attack;
    }

    /// <summary>
    /// The reach of an animal: a trigger box a unit past its body, a little to the front. Boxes do not turn, so it is
    /// as wide as it is long.
    /// </summary>
    static PlayerTriggerCollider Trigger(Animal animal) {
        GameObject go = Child(animal.transform, "Trigger");
        Vector3 body = animal.GetComponent<BoxCollider>().size;
        // For example, the player's 1 by 1 by 2 body gives side 3, size (3, 1.5, 3) and centre (0,
        // 0.75, 0.5).
        float side = Mathf.Max(body.x, body.z) + 1;
        var size = new Vector3(side, body.y + 0.5f, side);
        Box(go, size, new Vector3(0, size.y / 2, 0.5f), true);
        return go.AddComponent<PlayerTriggerCollider>();
    }

    /// <summary>
    /// The ability's child is named after its type, so two of one type on one animal would share a
    /// name.
    /// </summary>
    static T Ab<T>(Animal animal) where T : Ability, new() {
        return Add<T>(animal.transform, typeof(T).Name);
    }

    // UI

    Button Btn(string name, Transform parent, UnityEngine.Events.UnityAction onClick) {
        GameObject go = Child(parent, name);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // A null onClick leaves the button with no listener, as for Sprint and Forward.
        if (onClick != null) button.onClick.AddListener(onClick);
        // A later button with the same name replaces the earlier entry.
        buttons[name] = button;
        return button;
    }

    Button AbilityBtn(string name, ActiveAbility ability) {
        // A click calls the ability's Act, and the Cooldown child carries a btnCd with its own
        // timer text.
        Button button = Btn(name, hud, ability.Act);
        GameObject cooldown = Child(button.transform, "Cooldown");
        cooldown.AddComponent<btnCd>().timerText = cooldown.AddComponent<Text>();
        ability.button = button;
        return button;
    }

    static StatBar Meter(string name, Transform parent) {
        StatBar bar = Add<StatBar>(parent, name);
        // A bar is built as Fill and Fader images under an object named as given.
        bar.bar = Add<Image>(bar.transform, "Fill");
        bar.fader = Add<Image>(bar.transform, "Fader");
        return bar;
    }

    static Text Txt(Transform parent, string name) {
        return Add<Text>(parent, name);
    }

    // Objects

    GameObject Root(string name) {
        var go = new GameObject(name);
        // Build switches each root on in the order it was created here.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    GameObject Block(string name, Vector3 position, Vector3 size, int layer) {
        GameObject go = Root(name);
        go.transform.position = position;
        go.layer = layer;
        // The box is raised by half its height, as for animals.
        Box(go, size, new Vector3(0, size.y / 2, 0), false);
        return go;
    }

    static GameObject Child(Transform parent, string name, Vector3 localPosition = default) {
        var go = new GameObject(name);
        // The false argument keeps the local values rather than keeping the world position.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static T Add<T>(Transform parent, string name) where T : Component, new() {
        return Child(parent, name).AddComponent<T>();
    }

    static void Box(GameObject go, Vector3 size, Vector3 center, bool trigger) {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        box.isTrigger = trigger;
    }

    /// <summary>Sets a private serialized field, as the inspector does.</summary>
    public static void Set(object target, string field, object value) {
        // GetField with DeclaredOnly does not see private fields of base classes, so each type up
        // the chain is searched in turn and the first match, from the most derived type, is set.
        for (Type t = target.GetType(); t != null; t = t.BaseType) {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) {
                f.SetValue(target, value);
                return;
            }
        }
        // A public field, or a name found on no type, ends here with MissingFieldException.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    /// <summary>
    /// What the editor stores for a scene: each animal lists its abilities, which point back at it (Animal.OnValidate).
    /// </summary>
    static void Serialize(GameObject root) {
        foreach (Animal animal in root.GetComponentsInChildren<Animal>(true)) {
            // The search includes the animal's own object and inactive children, and replaces any
            // list already there.
            animal.abilities = new List<Ability>(animal.GetComponentsInChildren<Ability>(true));
            foreach (Ability ability in animal.abilities) ability.animal = animal;
        }
    }
}
