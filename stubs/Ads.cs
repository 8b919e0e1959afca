// Stand-in for the GBNHZ ad SDK: shows no ads, logs and records each placement; the SDK starts on the
// frame after a load listener is added and tells each listener once (Engine.Step calls GBNHZinit.Tick).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GBNHZshow {
    static GBNHZshow instance;
    public static GBNHZshow Instance => instance ??= new GBNHZshow();

    public List<string> shown = new List<string>();

    public static void Reset() {
        instance = null;
    }

    public void Show(string placement) {
        Debug.Log("GBNHZshow: " + placement);
        shown.Add(placement);
    }
}

public static class GBNHZinit {
    static readonly List<Action<bool>> pending = new List<Action<bool>>();

    public static void AddOnLoadListener(Action<bool> listener) {
        pending.Add(listener);
    }

    public static void RemoveOnLoadListener(Action<bool> listener) {
        pending.Remove(listener);
    }

    // Once per frame: listeners added before this frame hear the start; ones added during it wait a frame.
    public static void Tick() {
        foreach (Action<bool> listener in pending.ToArray()) {
            if (pending.Remove(listener)) {
                listener(true);
            }
        }
    }

    public static void Reset() {
        pending.Clear();
    }
}
