// Stand-in for the Unity player loop (the host's part, not a Unity type): it keeps the scene's objects, sends the
// lifecycle messages, runs frames with their physics steps and coroutines, destroys, clones, loads registered
// scenes and keeps PlayerPrefs in a file between launches.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<UnityEngine.Object> destroyQueue = new List<UnityEngine.Object>();
    static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
    static readonly Dictionary<(Type, string), (MethodInfo, bool)> messages = new Dictionary<(Type, string), (MethodInfo, bool)>();
    internal static int frame;
    static float fixedTime;

    public static void Reset() {
        foreach (GameObject go in objects) {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }
        objects.Clear();
        coroutines.Clear();
        destroyQueue.Clear();
        scenes.Clear();
        frame = 0;
        fixedTime = 0;
        Time.Reset();
        Application.loadedLevel = 0;
        PlayerPrefs.DeleteAll();
        Input.Set(Vector3.zero, false);
        Physics.Reset();
        CrossPlatformInputManager.ClearAxes();
        GBNHZshow.Reset();
        GBNHZinit.Reset();
        LANRIDORFlurry.Reset();
    }

    public static void RegisterScene(int index, Action build) { scenes[index] = build; }

    internal static void LoadScene(int index) {
        foreach (GameObject go in objects.ToArray())
            if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
        Application.loadedLevel = index;
        scenes[index]();
    }

    public static void LoadPrefs(string path) { PlayerPrefs.Load(path); }
    public static void SavePrefs(string path) { PlayerPrefs.Save(path); }
    public static void SetMouse(Vector3 position, bool pressed) { Input.Set(position, pressed); }

    public static void Run(float seconds) {
        // Every frame here lasts exactly one fixed step, so each frame runs one FixedUpdate. In
        // Unity a frame lasts as long as the real frame rate allows, which gives zero or several
        // FixedUpdates per frame. A span under half a step runs no frame: for example, 0.01 s at
        // 0.02 s a step gives 0.5, which Math.Round takes to the even 0.
        for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--) Step(Time.fixedDeltaTime);
    }

    public static void Step(float seconds) {
        frame++;
        Time.Advance(seconds);
        Input.BeginFrame();
        GBNHZinit.Tick();
        RunStarts();
        float frameDelta = Time.deltaTime;
        fixedTime += frameDelta;
        while (fixedTime >= Time.fixedDeltaTime - 1e-6f) {
            fixedTime -= Time.fixedDeltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            Broadcast("FixedUpdate");
            Physics.Simulate(Time.fixedDeltaTime);
            foreach (Coroutine c in coroutines.ToArray())
                if (c.waitsForFixed && !c.done) c.Advance();
        }
        Time.deltaTime = frameDelta;
        RunStarts();
        Broadcast("Update");
        foreach (Coroutine c in coroutines.ToArray())
            if (c.Due) c.Advance();
        coroutines.RemoveAll(c => c.done);
        Broadcast("LateUpdate");
        while (destroyQueue.Count > 0) {
            UnityEngine.Object o = destroyQueue[0];
            destroyQueue.RemoveAt(0);
            if (o is GameObject go) DestroyNow(go);
            else DestroyComponent((Component)o);
        }
    }

    static IEnumerable<MonoBehaviour> Live() {
        foreach (GameObject go in objects.ToArray())
            if (!go.destroyed && go.activeInHierarchy)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.enabledNow) yield return mb;
    }

    static void RunStarts() {
        for (bool any = true; any;) {
            any = false;
            foreach (MonoBehaviour mb in Live())
                if (!mb.started && mb.gameObject.activeInHierarchy) {
                    mb.started = any = true;
                    Send(mb, "Start");
                }
        }
    }

    static void Broadcast(string message) {
        foreach (MonoBehaviour mb in Live())
            if (mb.started && mb.enabledNow && mb.gameObject.activeInHierarchy) Send(mb, message);
    }

    // Finds a message by name on the most derived class first, private and hidden ones included.
    internal static void Send(Component c, string message, object arg = null) {
        if (!(c is MonoBehaviour) || c.destroyed) return;
        Type type = c.GetType();
        if (!messages.TryGetValue((type, message), out var found)) {
            MethodInfo m = null;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == message && mi.GetParameters().Length <= 1) { m = mi; break; }
            messages[(type, message)] = found = (m, m != null && m.GetParameters().Length == 1);
        }
        (MethodInfo method, bool takesArg) = found;
        if (method == null) return;
        try {
            // The return value is dropped, so a Start written as an IEnumerator runs only up to
            // its first yield here. Unity instead starts such a Start as a coroutine.
            method.Invoke(c, takesArg ? new[] { arg } : null);
        } catch (TargetInvocationException e) {
            Debug.LogException(e.InnerException);
        }
    }

    internal static void SendToObject(GameObject go, string message, object arg) {
        foreach (Component c in go.components.ToArray()) Send(c, message, arg);
    }

    internal static void Wake(Component c) {
        if (!c.awoken) {
            c.awoken = true;
            Send(c, "Awake");
        }
        if (c is Behaviour b && b.enabledSelf && !b.enabledNow && !b.destroyed && b.gameObject.activeInHierarchy) {
            b.enabledNow = true;
            Send(b, "OnEnable");
        }
    }

    internal static void SetEnabled(Behaviour b, bool value) {
        b.enabledNow = value;
        Send(b, value ? "OnEnable" : "OnDisable");
    }

    static void Subtree(Transform t, List<GameObject> list) {
        list.Add(t.gameObject);
        foreach (Transform child in t.children.ToArray())
            if (child.gameObject.activeSelf) Subtree(child, list);
    }

    internal static void ActiveChanged(GameObject go, bool was) {
        bool now = go.activeInHierarchy;
        if (now == was) return;
        var list = new List<GameObject>();
        Subtree(go.transform, list);
        foreach (GameObject g in list)
            foreach (Component c in g.components.ToArray()) {
                if (now) {
                    if (g.activeInHierarchy) Wake(c);
                } else if (c.enabledNow) {
                    c.enabledNow = false;
                    Send(c, "OnDisable");
                }
            }
        if (!now) foreach (Coroutine c in coroutines) if (list.Contains(c.owner.gameObject)) c.done = true;
    }

    internal static void StopCoroutines(MonoBehaviour mb) {
        foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
    }

    internal static GameObject GameObjectOf(UnityEngine.Object o) => o as GameObject ?? ((Component)o).gameObject;

    internal static void QueueDestroy(UnityEngine.Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

    static void DestroyNow(GameObject go) {
        if (go.destroyed) return;
        go.SetActive(false);
        var list = go.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in list)
            foreach (Component c in t.gameObject.components.ToArray())
                if (c.awoken) Send(c, "OnDestroy");
        go.transform.parentValue?.children.Remove(go.transform);
        go.transform.parentValue = null;
        foreach (Transform t in list) {
            t.gameObject.destroyed = true;
            foreach (Component c in t.gameObject.components) c.destroyed = true;
            objects.Remove(t.gameObject);
        }
    }

    static void DestroyComponent(Component c) {
        if (c.destroyed) return;
        if (c.enabledNow) SetEnabled((Behaviour)c, false);
        if (c is MonoBehaviour mb) StopCoroutines(mb);
        if (c.awoken) Send(c, "OnDestroy");
        c.destroyed = true;
        c.gameObject.components.Remove(c);
    }

    // Unity's transform of a UI object is a RectTransform; adding a UI component turns the plain one into one.
    internal static void MakeRect(GameObject go) {
        Transform old = go.transform;
        if (old is RectTransform) return;
        var rt = new RectTransform { gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
        rt.parentValue = old.parentValue;
        if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rt;
        foreach (Transform child in old.children) { child.parentValue = rt; rt.children.Add(child); }
        go.components[0] = rt;
    }

    // Instantiate: clones the whole tree, copies what Unity serializes and points references into the
    // original tree at the clone's parts.
    internal static T Clone<T>(T original, (Vector3 position, Quaternion rotation)? place) where T : UnityEngine.Object {
        Transform src = GameObjectOf(original).transform;
        var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>();
        GameObject root = CopyTree(src, null, map);
        root.name = src.name + "(Clone)";
        root.transform.localPosition = place?.position ?? src.position;
        root.transform.localRotation = place?.rotation ?? src.rotation;
        foreach (var pair in map)
            if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map, 0);
        if (src.gameObject.activeSelf) root.SetActive(true);
        return (T)map[original];
    }

    static GameObject CopyTree(Transform src, Transform parent, Dictionary<UnityEngine.Object, UnityEngine.Object> map) {
        var go = new GameObject(src.name) { tag = src.gameObject.tag, layer = src.gameObject.layer };
        go.activeSelfValue = parent != null && src.gameObject.activeSelf;
        if (src is RectTransform srt) {
            MakeRect(go);
            ((RectTransform)go.transform).sizeDelta = srt.sizeDelta;
        }
        Transform t = go.transform;
        t.localPosition = src.localPosition;
        t.localRotation = src.localRotation;
        t.localScale = src.localScale;
        t.parentValue = parent;
        parent?.children.Add(t);
        map[src.gameObject] = go;
        map[src] = t;
        foreach (Component c in src.gameObject.components) {
            if (c is Transform) continue;
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            copy.gameObject = go;
            if (c is Behaviour b) ((Behaviour)copy).enabledSelf = b.enabledSelf;
            go.components.Add(copy);
            map[c] = copy;
        }
        foreach (Transform child in src.children) CopyTree(child, t, map);
        return go;
    }

    static void CopyFields(object from, object to, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth) {
        for (Type t = from.GetType(); t != null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (Serialized(f) && TryCopy(f.GetValue(from), map, depth, out object value))
                    f.SetValue(to, value);
    }

    static bool Serialized(FieldInfo f) =>
        !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

    // Unity gives a new component's serialized strings, arrays and lists empty values.
    internal static void Defaults(Component c) {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                Type type = f.FieldType;
                if (!Serialized(f) || f.GetValue(c) != null) continue;
                if (type == typeof(string)) f.SetValue(c, "");
                else if (type.IsArray) f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(type));
            }
    }

    static bool TryCopy(object v, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth, out object result) {
        result = v;
        // A null string, array, list or Serializable object stays null in the clone. Unity's
        // serializer gives such fields an empty string, an empty collection or a new instance
        // instead.
        if (v == null || v is string || v.GetType().IsValueType) return true;
        if (v is UnityEngine.Object o) {
            if (map.TryGetValue(o, out UnityEngine.Object mapped)) result = mapped;
            return true;
        }
        Type type = v.GetType();
        if (type.IsArray) {
            var src = (Array)v;
            var copy = Array.CreateInstance(type.GetElementType(), src.Length);
            for (int i = 0; i < src.Length; i++) {
                if (!TryCopy(src.GetValue(i), map, depth, out object e)) return false;
                copy.SetValue(e, i);
            }
            result = copy;
            return true;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
            var copy = (System.Collections.IList)Activator.CreateInstance(type);
            foreach (object item in (System.Collections.IList)v) {
                if (!TryCopy(item, map, depth, out object e)) return false;
                copy.Add(e);
            }
            result = copy;
            return true;
        }
        if (type.IsDefined(typeof(SerializableAttribute), false) && (type.Namespace == null || !type.Namespace.StartsWith("System")) && depth < 7) {
            result = RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, result, map, depth + 1);
            return true;
        }
        return false;
    }
}
