// What every test shares: a fresh engine, a fresh save folder, the game's scenes registered once.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    static bool registered;

    protected Play()
    {
        Engine.Reset();
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        if (!registered) { Scenes.Register(); registered = true; }
        UnityEngine.Random.InitState(1);
    }

    /// Loads a scene as the game does and runs the loop for a while.
    protected static void Load(string scene, float seconds = 1f)
    {
        SceneManager.LoadScene(scene);
        Engine.Advance(seconds);
    }

    /// Runs one typed command of the start.
    protected static void Do(string command) => Program.Run(command);

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(Engine.DataPath, true); } catch (IOException) { }
    }
}
