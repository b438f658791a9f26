// The host's part of the engine: the scenes the flow reaches, built in code (the scenes themselves
// are not written), with each script's fields wired as the scene would wire them and blank
// placeholders for the art.
using System;
using System.Collections.Generic;
using System.Reflection;
using AldeTra;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Registers a builder for each scene that the flow loads by name.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("CoreSetup", () => CoreSetup());
        EngineHost.RegisterScene("Intro", () => Intro());
        EngineHost.RegisterScene("Menu", () => Menu());
        EngineHost.RegisterScene("Game", () => Game());
        EngineHost.RegisterScene("Results", () => Results());
        EngineHost.RegisterScene("tutorial", () => Tutorial());
        EngineHost.RegisterScene("training", () => Training());
    }

    /// <summary>
    /// The first scene: Core with MainController, and the loading and internetBad objects (the
    /// loading hidden until a request shows it).
    /// </summary>
    public static Core CoreSetup()
    {
        return Create<Core>(c => c.loading.SetActive(false));
    }

    /// <summary>
    /// The login screen, with the music and the Facebook sign-in.
    /// </summary>
    public static TestLoginUI Intro()
    {
        Create<AudioManager>();
        Create<FacebookLogin>();
        return Create<TestLoginUI>();
    }

    /// <summary>
    /// A new object with the script, its fields wired before it wakes; wire sets what the scene
    /// sets by hand.
    /// </summary>
    public static T Create<T>(Action<T> wire = null, Transform parent = null) where T : MonoBehaviour
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        if (parent != null)
            go.transform.SetParent(parent, false);
        T script = go.AddComponent<T>();
        Fill(script);
        wire?.Invoke(script);
        go.SetActive(true);
        return script;
    }

    /// <summary>
    /// Gives every engine object field that the scene leaves empty a child object of its own (a
    /// panel, a text, an image, a sound…) and every sprite field a blank sprite.
    /// </summary>
    public static void Fill(Component script)
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            Type t = f.FieldType;
            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || (f.GetValue(script) as UnityEngine.Object) != null)
                continue;
            if (t == typeof(GameObject))
                f.SetValue(script, Child(script, f.Name));
            else if (t == typeof(Transform) || t == typeof(RectTransform))
                f.SetValue(script, Child(script, f.Name).transform);
            else if (t == typeof(Sprite))
                f.SetValue(script, Blank());
            else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(GameObject).Assembly && !t.IsAbstract)
                f.SetValue(script, Child(script, f.Name).AddComponent(t));
        }
    }

    public static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static Sprite Blank()
    {
        return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0));
    }

    public static Sprite[] Blanks(int n)
    {
        Sprite[] sprites = new Sprite[n];
        for (int i = 0; i < n; i++)
            sprites[i] = Blank();
        return sprites;
    }
}
