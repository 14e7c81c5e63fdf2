/*
 * Checks the cub's hide colour: the variant code kept in its ZDO under neck_variant, a remapped
 * hide texture in Texture mode or a material colour in Flat mode, and how the roll picks the code.
 */
using UnityEngine;
using Xunit;

namespace CharmaKameleon.Tests;

public class ColorTests : World
{
    /// <summary>
    /// The prefab hide's first pixel; a cub that still has it was not recoloured.
    /// </summary>
    private static readonly Color32 Natural = new(90, 120, 60, 255);

    private static int Code(GameObject cub) => cub.GetComponent<ZNetView>().GetZDO().GetInt("neck_variant");
    private static Material[] Materials(GameObject creature) => creature.GetComponent<Renderer>().materials;
    private static Color32[] Hide(GameObject creature) => ((Texture2D)Materials(creature)[0].mainTexture).GetPixels32();

    [Fact]
    public void ForcedAshRemapsTheCubsHideOnly()
    {
        GameObject neck = LoadNeck("[Neck Colors]\nForceVariant = Ash\n");
        GameObject cub = Host.Spawn(neck, default, true);

        Host.Frame(0f, cub);

        Assert.Equal(2, Code(cub));
        Assert.Equal(new[] { new Color32(68, 65, 72, 255), new Color32(87, 82, 91, 255) }, Hide(cub));
        Assert.Null(Materials(cub)[1].mainTexture);
        Assert.Equal(Color.white, Materials(cub)[1].color);
        // The remap does not reach the prefab's own texture.
        Assert.Equal(Natural, Hide(neck)[0]);
    }

    [Fact]
    public void FlatModeSetsTheMaterialColour()
    {
        GameObject cub = Host.Spawn(LoadNeck("[Neck Colors]\nForceVariant = Ember\nTintMode = Flat\n"), default, true);

        Host.Frame(0f, cub);

        Assert.Equal(new Color(0.78f, 0.32f, 0.10f), Materials(cub)[0].color);
        Assert.Equal(Natural, Hide(cub)[0]);
    }

    /// <summary>
    /// Ember and Ash chances are 0, so CopperChance alone decides: 1 gives Copper (3) and 0 gives
    /// natural (4). A stored 9 is out of range and still ends as Copper, and an unknown
    /// ForceVariant falls back to the roll.
    /// </summary>
    [Theory]
    [InlineData("CopperChance = 0", 0, 4, "above all bands")]
    [InlineData("CopperChance = 1", 0, 3, "-> Copper")]
    [InlineData("CopperChance = 1", 9, 3, "stored variant 9 is out of range")]
    [InlineData("CopperChance = 0\nForceVariant = Purple", 0, 4, "ForceVariant 'Purple' is not one of")]
    public void TheRollDecidesTheVariant(string colors, int stored, int code, string log)
    {
        GameObject neck = LoadNeck($"[Neck Colors]\nDebugLog = true\nEmberChance = 0\nAshChance = 0\n{colors}\n");
        GameObject cub = Host.Spawn(neck, default, true);
        // A stored 0 is left unset, since GetInt reads 0 for a missing key.
        if (stored != 0) cub.GetComponent<ZNetView>().GetZDO().Set("neck_variant", stored);

        Host.Frame(0f, cub);

        Assert.Equal(code, Code(cub));
        Assert.Contains(log, Output);
        Assert.Equal(code == 4, Hide(cub)[0].Equals(Natural));
    }
}
