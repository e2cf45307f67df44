using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Runs the example program as a player starts it, in a child process with its own data folder,
/// and gives back what it printed.
/// </summary>
public sealed class GameRun : IDisposable
{
    public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "cube-test-" + Guid.NewGuid().ToString("N"));

    public GameRun()
    {
        Directory.CreateDirectory(DataPath);
    }

    public string[] Play(params string[] commands)
    {
        string program = Path.Combine(AppContext.BaseDirectory, "Example.dll");
        var start = new ProcessStartInfo("dotnet", $"\"{program}\" \"{DataPath}\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        using (Process process = Process.Start(start))
        {
            Task<string> output = process.StandardOutput.ReadToEndAsync();
            Task<string> errors = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            process.StandardInput.Close();
            if (!process.WaitForExit(120000))
            {
                process.Kill();
                throw new TimeoutException("The game did not stop");
            }
            Errors = errors.Result;
            return output.Result.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
        }
    }

    public string Errors { get; private set; }

    /// <summary>Changes the save the game wrote, as a test's own setup.</summary>
    public void EditSave(Action<GameData> edit)
    {
        var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        string path = Path.Combine(DataPath, "GameData.gd");
        GameData data;
        using (FileStream stream = File.OpenRead(path)) data = (GameData)formatter.Deserialize(stream);
        edit(data);
        using (FileStream stream = File.Create(path)) formatter.Serialize(stream, data);
    }

    /// <summary>A save that has reached the level of that UniqueID, every level before it open.</summary>
    public void StartAt(string uniqueId)
    {
        Play("wait 1");
        EditSave(data =>
        {
            foreach (GameLevelData level in data.LevelsDataDic.Values) level.IsLocked = string.CompareOrdinal(level.LevelUniqueID, uniqueId) > 0;
            data.LastLevelPlayed = data.LevelsDataDic[uniqueId];
        });
    }

    public void Dispose()
    {
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
