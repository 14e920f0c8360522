using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh game for one test: its own data folder, the engine reset and seeded, Play's scenes registered and a scene loaded; commands go through Play's Shell.</summary>
public class Game : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly Shell shell = new Shell();

    public Game(string scene = "MainMenu")
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Dir);
        Host.Reset();
        UnityEngine.Random.InitState(1);
        SaveManager.ResetInstance();
        UnitManager.ResetInstance();
        BattleRunner.Battles.Clear();
        shell.Out = output;
        Scenes.Register();
        Host.LoadScene(scene);
        Host.Step();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands)
        {
            shell.Execute(command);
        }
        return output.ToString();
    }

    public static Save Save => SaveManager.Instance.GetSave();

    public void Dispose()
    {
        Host.Reset();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
