using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the list of bots in the scene; each Bot adds itself in Start and removes itself when
/// destroyed.
/// </summary>
public class BotManager : MonoBehaviour {
    private static BotManager instance;

    public List<Bot> bots = new List<Bot>();

    public static BotManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<BotManager>();
            }
            return instance;
        }
    }
}
