/*
 * Checks that the plug-in's Awake reads the cfg file's values, keeps defaults for keys the file
 * lacks, and writes the file back with every setting.
 */
using Xunit;

namespace CharmaKameleon.Tests;

public class StartTests : World
{
    [Fact]
    public void AwakeReadsTheCfgFileAndWritesEverySettingBack()
    {
        Start("[General]\nTargetPrefab = NeckGround\n[Appearance]\nBabyScale = 0.5\n" +
              "[Breeding]\nMaxCreatures = 12\nDebugLog = true\n");

        Assert.Equal("NeckGround", NeckConfig.TargetPrefab!.Value);
        Assert.Equal(0.5f, NeckBabySizer.BabyScale!.Value);
        Assert.Equal(12, BreedingConfig.MaxCreatures!.Value);
        Assert.True(BreedingConfig.Debug!.Value);
        // This key is not in the cfg, so it keeps its default.
        Assert.False(NeckColorConfig.DebugLog!.Value);
        Assert.Equal(0.05f, NeckColorConfig.AshChance!.Value);

        string[] lines = File.ReadAllLines(CfgPath);
        // Counts setting lines, meaning lines that are not # comments and contain " = ": 23
        // settings in all.
        Assert.Equal(23, lines.Count(l => !l.StartsWith('#') && l.Contains(" = ")));
        Assert.Contains("BabyScale = 0.5", lines);
        Assert.Contains("GrowTime = 1800", lines);
        Assert.Contains("TintMode = Texture", lines);
    }
}
