using UnityEngine;
using Xunit;

// The plug-in's config is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CharmaKameleon.Tests;

// Each test writes its cfg file and loads the plug-in as the example does, with standard output captured;
// at the end the plug-in gets its OnDestroy, as when the game closes.
public abstract class World : IDisposable
{
    protected const string CfgPath = "BepInEx/config/wayfarers.charma_kameleon.cfg";
    private readonly StringWriter output = new();
    /// <summary>
    /// The original writer is kept so Dispose can restore it for the next test.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    private GameObject? manager;

    protected World() => Console.SetOut(output);

    protected string Output => output.ToString();

    protected void Start(string cfg = "")
    {
        // File.WriteAllText does not create directories, so the config folder is made first.
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText(CfgPath, cfg);
        manager = Host.LoadPlugin();
    }

    // Starts the plug-in, then loads the Wolf and the Neck; returns the neck prefab.
    protected GameObject LoadNeck(string cfg = "")
    {
        Start(cfg);
        GameObject neck = Host.Neck();
        Host.LoadGame(Host.Wolf(), neck);
        return neck;
    }

    public void Dispose()
    {
        // manager is null when a test never called Start, and then there is no plug-in to shut
        // down.
        manager?.SendMessage("OnDestroy");
        Console.SetOut(console);
    }
}
