using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The host's part of the game: loads the saved PlayerPrefs, builds the level (the first argument, flyer, picks the
/// flying player; the class name of one of the code's other movement designs builds the player with it), runs typed
/// commands from standard input and saves PlayerPrefs at the end. The file is playerprefs.txt in the current
/// directory, or the one that PLAY_PREFS names.
/// </summary>
public static class Program {
    public static void Main(string[] args) {
        string prefs = Environment.GetEnvironmentVariable("PLAY_PREFS") ?? "playerprefs.txt";
        Engine.Reset();
        Engine.LoadPrefs(prefs);
        string design = args.Length > 0 ? args[0] : "";
        Type[] others = { typeof(FlyAndMoveWallAbility), typeof(FlyMoveAbility), typeof(WallMoveAbility1) };
        Level level = Level.Build(design == "flyer", Array.Find(others, type => type.Name == design));
        string line;
        while ((line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            if (words[0] == "quit") break;
            try {
                Command(level, words);
            } catch (ArgumentException e) {
                Console.WriteLine("error: " + e.Message);
            }
        }
        Engine.SavePrefs(prefs);
    }

    static void Command(Level level, string[] words) {
        switch (words[0]) {
            case "axis":
                if (Array.IndexOf(new[] { "Horizontal", "Vertical", "Height" }, Word(words, 1)) < 0) throw new ArgumentException("unknown axis: " + words[1]);
                CrossPlatformInputManager.SetAxis(words[1], Number(words, 2));
                break;
            case "tap":
                if (!level.Tap(Word(words, 1))) Console.WriteLine(words[1] + " is not shown or not interactable");
                break;
            case "press":
            case "release":
                if (!level.Hold(Word(words, 1), words[0] == "press")) Console.WriteLine(words[1] + " is not shown or not interactable");
                break;
            case "slide":
                Slider slider = Word(words, 1) == "Sound" ? level.settings.soundSlider : words[1] == "Music" ? level.settings.musicSlider : throw new ArgumentException("unknown slider: " + words[1]);
                slider.value = Number(words, 2);
                break;
            case "run":
                Engine.Run(Number(words, 1));
                break;
            case "state":
                Console.Write(State(level));
                break;
            case "animals":
                Console.Write(Animals(level));
                break;
            default:
                throw new ArgumentException("unknown command: " + words[0]);
        }
    }

    static string Word(string[] words, int index) {
        if (words.Length <= index) throw new ArgumentException(words[0] + ": a name is missing");
        return words[index];
    }

    static float Number(string[] words, int index) {
        if (words.Length <= index || !float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            throw new ArgumentException(words[0] + ": a number is missing");
        return value;
    }

    /// <summary>
    /// Position and heading, each stat, money, the info and mission texts, the shown task text and its alpha, the shop's
    /// shown texts but descriptions (parent.name=text), the buttons shown ([name]: not interactable), the camera, and the
    /// map marks with their headings.
    /// </summary>
    static string State(Level level) {
        var s = new StringBuilder();
        Transform t = level.player.transform;
        s.AppendFormat(CultureInfo.InvariantCulture, "time {0:F2}  position {1}  heading {2:F0}\n", Time.time, t.position, t.eulerAngles.y);
        foreach (Ability ability in level.player.abilities)
            if (ability is StatAbility stat) s.AppendFormat(CultureInfo.InvariantCulture, "{0} {1:F1}  ", stat.GetType().Name, stat.Value);
        s.Append("money ").Append(level.gameManager.moneyText.text).Append('\n');
        s.Append("info: ").Append(level.gameManager.infoText.text).Append('\n');
        s.Append("mission: ").Append(level.missionManager.pauseMissionName.text).Append('\n');
        Text task = level.missionManager.missionName;
        s.AppendFormat(CultureInfo.InvariantCulture, "task: {0} (alpha {1:F2})\nshop:", task.text, task.color.a);
        foreach (Text text in level.shop.GetComponentsInChildren<Text>())
            if (text.text != "" && text.name != "Description") s.Append(' ').Append(text.transform.parent.name).Append('.').Append(text.name).Append('=').Append(text.text);
        s.Append('\n');
        s.Append("buttons:");
        foreach (var pair in level.buttons) {
            Button button = pair.Value;
            if (button.gameObject.activeInHierarchy) s.Append(button.interactable ? " " + pair.Key : " [" + pair.Key + "]");
        }
        Transform camera = level.follow.transform;
        s.AppendFormat(CultureInfo.InvariantCulture, "\ncamera {0}  heading {1:F0}\nmarks:", camera.position, camera.eulerAngles.y);
        foreach (Transform mark in level.gameManager.mapMarksContainer)
            s.AppendFormat(CultureInfo.InvariantCulture, " {0} {1:F0}", mark.position, mark.eulerAngles.y);
        return s.Append('\n').ToString();
    }

    /// <summary>The enemy health bar, damage fader and lose panel, then each animal: position, health, layer, dead, chasing, map mark.</summary>
    static string Animals(Level level) {
        var s = new StringBuilder();
        StatBar bar = level.player.GetAbility<AttackAbility>().enemyHealthBar;
        s.AppendFormat(CultureInfo.InvariantCulture, "enemy bar {0}  fader {1:F2}  lose panel {2}\n", bar.gameObject.activeSelf ? bar.FillAmount.ToString("F2", CultureInfo.InvariantCulture) : "hidden",
                level.ui.damageFader.color.a, level.gameManager.losePanel.activeSelf ? "shown" : "hidden");
        foreach (Animal animal in UnityEngine.Object.FindObjectsOfType<Animal>()) {
            AgressiveAbility chase = animal.GetAbility<AgressiveAbility>();
            s.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} health {2:F1} layer {3}{4}{5}{6}\n", animal.name, animal.transform.position, animal.GetAbility<Health>().Value,
                    animal.gameObject.layer, animal.animator.GetBool("dead") ? " dead" : "", chase != null && chase.activated ? " chasing" : "",
                    animal.mapMark == null ? "" : " mark " + (animal.mapMark.activeSelf ? animal.mapMark.GetComponentInChildren<Renderer>().material.color.ToString() : "off"));
        }
        return s.ToString();
    }
}
