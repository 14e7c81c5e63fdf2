/*
 * Checks the neck cub's size over its grow time: a tamed cub starts at baby scale and reaches full
 * size, while a wild neck older than 30 seconds stays full size; in both cases the sizer component
 * is gone at the end.
 */
using UnityEngine;
using Xunit;

namespace CharmaKameleon.Tests;

public class BabySizerTests : World
{
    [Fact]
    public void TamedCubGrowsFromBabyScaleToFullSize()
    {
        GameObject cub = Host.Spawn(LoadNeck("[Growth]\nGrowTime = 100\n"), default, true);

        Host.Frame(0f, cub);
        Assert.Equal(0.3f, cub.transform.localScale.x, 4);
        Host.Frame(50f, cub);
        // Halfway through a GrowTime of 100: 0.3 + (1 - 0.3) × 50/100 = 0.65.
        Assert.Equal(0.65f, cub.transform.localScale.x, 4);
        Host.Frame(50f, cub);
        Assert.Equal(Vector3.one, cub.transform.localScale);
        Assert.Null(cub.GetComponent<NeckBabySizer>());
    }

    [Fact]
    public void WildNeckOlderThan30SecondsKeepsFullSize()
    {
        GameObject wild = Host.Spawn(LoadNeck(), default, false);

        Host.Frame(31f, wild);
        Assert.Equal(Vector3.one, wild.transform.localScale);
        Assert.Null(wild.GetComponent<NeckBabySizer>());
    }
}
