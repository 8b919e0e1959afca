// Stand-in for the LANRIDOR Flurry analytics wrapper: sends nothing, logs each event and records it
// in events ("name", or "key: value").
using System.Collections.Generic;
using UnityEngine;

public class LANRIDORFlurry {
    static LANRIDORFlurry instance;
    public static LANRIDORFlurry Instance => instance ??= new LANRIDORFlurry();

    public List<string> events = new List<string>();

    public static void Reset() {
        instance = null;
    }

    public void pSetEventStr(string name) {
        Debug.Log("LANRIDORFlurry: " + name);
        events.Add(name);
    }

    public void pSetEventKeyVal(string key, string value) {
        pSetEventStr(key + ": " + value);
    }
}
