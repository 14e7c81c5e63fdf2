/*
 * Checks the debug line the breeding patch writes when Procreate runs. It covers the fields for a
 * tamed neck, and that no line is written for wild necks, within 20 seconds of the last line, or
 * with DebugLog off.
 */
using UnityEngine;
using Xunit;

namespace CharmaKameleon.Tests;

public class BreedingLogTests : World
{
    private int Lines => Output.Split('\n').Count(l => l.StartsWith("[CharmaKameleon] [Breeding]"));

    [Fact]
    public void PatchLogsATamedNecksStatus()
    {
        GameObject neck = LoadNeck("[Breeding]\nDebugLog = true\n");
        GameObject tamed = Host.Spawn(neck, new Vector3(0f, 0f, 0f), true);
        Host.Spawn(neck, new Vector3(15f, 0f, 0f), true);
        Host.Spawn(neck, new Vector3(25f, 0f, 0f), false);

        // Moves only the clock: the neck was tamed and fed at net time 2040 and is 60 s in, so
        // hungry=False.
        Host.Frame(60f);
        tamed.GetComponent<Procreation>().Procreate();

        // total counts the two tamed necks within 20 (the wild one at 25 is out), and pair counts
        // all three within 30.
        Assert.Contains("[CharmaKameleon] [Breeding] Neck: owner=True tamed=True hungry=False alert=False love=0/5 " +
                        "pregnant=False due=False pair=3 total=2/30 (tcr=20 pcr=30)", Output);
    }

    [Fact]
    public void NoLineWithin20SecondsForWildNecksOrWithDebugLogOff()
    {
        GameObject neck = LoadNeck("[Breeding]\nDebugLog = true\n");
        Procreation tamed = Host.Spawn(neck, default, true).GetComponent<Procreation>();
        Procreation wild = Host.Spawn(neck, default, false).GetComponent<Procreation>();

        tamed.Procreate();
        Host.Frame(19f);
        tamed.Procreate();
        wild.Procreate();
        Assert.Equal(1, Lines);

        BreedingConfig.Debug!.Value = false;
        Host.Frame(30f);
        tamed.Procreate();
        Assert.Equal(1, Lines);
    }
}
