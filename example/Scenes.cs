// The game's scenes, built in code in place of the engine's scene files (Scenes*.cs), and the few
// helpers they share. Art is left blank.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// The cloud-save stand-in's address, as the start or a test chose it.
    public static string CloudUrl = "http://127.0.0.1:8080/";

    public static void Register()
    {
        // The project's collision matrix: the passengers' layer (9) passes through the zones (Ignore Raycast).
        Physics.IgnoreLayerCollision(9, 2);
        Engine.RegisterScene("Splash", Splash);
        Engine.RegisterScene("Home", Home);
        Engine.RegisterScene("Loading", Loading);
        Engine.RegisterScene("Essential", Essential);
        Engine.RegisterScene("BDG", Map);
        Engine.RegisterScene("SMG-JGJ", Town);
    }

    /// A GameObject under parent (or a root), with the given components.
    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component =>
        Obj(name, parent).AddComponent<T>();

    public static T Add<T>(string name, Vector3 position, Transform parent = null) where T : Component
    {
        var c = Add<T>(name, parent);
        c.transform.position = position;
        return c;
    }

    /// A button whose click calls what a scene's button would.
    public static Button Btn(string name, Transform parent, UnityAction onClick = null)
    {
        var b = Add<Button>(name, parent);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    public static Toggle Tgl(string name, Transform parent, bool isOn = false)
    {
        var t = Add<Toggle>(name, parent);
        t.isOn = isOn;
        return t;
    }

    /// A prefab: an asset object, never run, that Instantiate and the pool copy.
    public static GameObject Prefab(string name, Action<GameObject> build)
    {
        using (Engine.Assets())
        {
            var go = new GameObject(name);
            build(go);
            Blank.Fill(go);
            return go;
        }
    }

    /// A trigger box, as the map's zones are.
    public static BoxCollider Zone(GameObject go, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = true;
        return box;
    }
}
