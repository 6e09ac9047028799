// Test helper: each test runs the engine on a save folder of its own (an empty folder is a new player).
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The folder is left in the temp folder: the game's threads and the dictionary may still hold files in it.</summary>
public sealed class Save : IDisposable
{
    public readonly string Dir = Directory.CreateTempSubdirectory("save-").FullName;

    public Save()
    {
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Dir);
    }

    public string File(string name)
    {
        return Path.Combine(Dir, name);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
    }
}
