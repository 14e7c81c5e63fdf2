/*
 * Checks that the [Breeding] section of the cfg is copied onto the neck's Procreation and
 * Tameable, and that Enabled = false leaves the wolf's values in place.
 */
using UnityEngine;
using Xunit;

namespace CharmaKameleon.Tests;

public class BreedingTests : World
{
    [Fact]
    public void BreedingSettingsFromTheCfgLandOnTheNeck()
    {
        GameObject neck = LoadNeck("[Breeding]\nPregnancyChance = 0.9\nMaxCreatures = 8\nFedDuration = 300\n");

        Procreation procreation = neck.GetComponent<Procreation>();
        Assert.Equal(0.9f, procreation.m_pregnancyChance);
        Assert.Equal(8, procreation.m_maxCreatures);
        // PregnancyDuration is not set in the cfg, and 1800 is not the wolf's 60, so it comes from
        // the plug-in's default.
        Assert.Equal(1800f, procreation.m_pregnancyDuration);
        Assert.Equal(300f, neck.GetComponent<Tameable>().m_fedDuration);
        // The neck breeds necks.
        Assert.Same(neck, procreation.m_offspring);
    }

    [Fact]
    public void DisabledBreedingKeepsTheWolfsValues()
    {
        GameObject neck = LoadNeck("[Breeding]\nEnabled = false\nPregnancyChance = 0.9\n");

        Procreation procreation = neck.GetComponent<Procreation>();
        Assert.Equal(0.5f, procreation.m_pregnancyChance);
        Assert.Equal(4, procreation.m_maxCreatures);
        Assert.Equal(600f, neck.GetComponent<Tameable>().m_fedDuration);
    }
}
