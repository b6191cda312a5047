using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the game on the example's own scene, in a data folder of its own, with the
/// stand-in config server answering from stubs/web.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string DataDir = Directory.CreateTempSubdirectory("game-data").FullName;

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", this.DataDir);
        Environment.SetEnvironmentVariable("GAME_WEB_DIR", Path.Combine(AppContext.BaseDirectory, "../../../../stubs/web"));
        Host.Reset();
    }

    public void Dispose()
    {
        Directory.Delete(this.DataDir, true);
    }

    /// <summary>
    /// Starts (or restarts) the game as the example does, then runs the commands; returns all
    /// that was printed.
    /// </summary>
    protected static string Start(params string[] commands)
    {
        return Capture(() =>
        {
            Scene.Build();
            Host.Frame();
            foreach (string command in commands)
            {
                Commands.Run(command);
            }
        });
    }

    protected static string Run(params string[] commands)
    {
        return Capture(() => Array.ForEach(commands, Commands.Run));
    }

    private static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Serves a copy of the bundled config, changed by the test.
    /// </summary>
    protected void ServeConfig(Action<JsonNode> change)
    {
        string web = Path.Combine(this.DataDir, "web");
        string file = Path.Combine(web, "config.example/game/BladesConfig.json");
        JsonNode config = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/web/config.example/game/BladesConfig.json")));
        change(config);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, config.ToJsonString());
        Environment.SetEnvironmentVariable("GAME_WEB_DIR", web);
    }

    /// <summary>
    /// An object by its name, then by the names of children below it: "Item3/RarityText".
    /// </summary>
    protected static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        GameObject found = Host.Find(names[0]);
        foreach (string name in names.Skip(1))
        {
            Transform parent = found.transform;
            found = Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).First(go => go.name == name);
        }
        return found;
    }

    /// <summary>
    /// The number printed after a label: "rnd 0.25" gives 0.25.
    /// </summary>
    protected static float NumberAfter(string label, string output)
    {
        return float.Parse(Regex.Match(output, Regex.Escape(label) + "([-0-9.E+]+)").Groups[1].Value, CultureInfo.InvariantCulture);
    }

    protected static string TextOf(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    protected static string SpriteOf(string path)
    {
        return Find(path).GetComponent<Image>().sprite?.name;
    }
}
