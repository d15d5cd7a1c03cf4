using System;
using System.IO;
using UnityEngine;

/// <summary>Each test starts the engine anew, with its own PlayerPrefs file.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected EngineTest()
    {
        // The test runner holds pool threads; socket and web callbacks get their own, as in the game.
        System.Threading.ThreadPool.SetMinThreads(32, 32);
        Engine.Reset();
        Engine.PlayerPrefsPath = PrefsFile;
        Engine.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "data", "Resources");
        Engine.HttpProxy = "http://127.0.0.1:9";
        Debug.Quiet = true;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        File.Delete(PrefsFile);
    }

    /// <summary>A new object with the component, its fields set before it wakes.</summary>
    protected static T Make<T>(params (string field, object value)[] fields) where T : Component
    {
        T component = null;
        Engine.Build(() =>
        {
            component = new GameObject(typeof(T).Name).AddComponent<T>();
            foreach (var (field, value) in fields) Engine.Set(component, field, value);
        });
        return component;
    }

    protected static void Frames(int count, float step = 0.1f)
    {
        for (int i = 0; i < count; i++) Engine.Frame(step);
    }

    protected static T Field<T>(object target, string name) { return (T)Engine.Get(target, name); }
}
