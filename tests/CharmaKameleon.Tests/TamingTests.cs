/*
 * Checks that the neck prefab takes the wolf's taming and diet, that an unknown TargetPrefab falls
 * back to Neck, and that nothing is added when the neck is not a creature or no Wolf is loaded.
 */
using UnityEngine;
using Xunit;

namespace CharmaKameleon.Tests;

public class TamingTests : World
{
    [Fact]
    public void NeckGetsTheWolfsTamingAndDiet()
    {
        GameObject neck = LoadNeck();

        Tameable tameable = neck.GetComponent<Tameable>();
        Assert.Equal(1800f, tameable.m_tamingTime);
        Assert.True(tameable.m_commandable);
        MonsterAI ai = neck.GetComponent<MonsterAI>();
        Assert.Equal(new[] { "RawMeat", "DeerMeat", "NeckTail" }, ai.m_consumeItems.Select(i => i.name));
        Assert.Equal(5f, ai.m_consumeSearchRange);
        Assert.Contains("Necks are now tameable!", Output);
    }

    [Fact]
    public void UnknownTargetPrefabFallsBackToNeck()
    {
        GameObject neck = LoadNeck("[General]\nTargetPrefab = NoSuchPrefab\n");

        Assert.NotNull(neck.GetComponent<Tameable>());
        Assert.Contains("Patching neck prefab 'Neck'.", Output);
    }

    [Fact]
    public void WithoutANeckOrAWolfNothingIsAdded()
    {
        Start();
        var notACreature = new GameObject("Neck");
        // This Neck has no components. The log lists prefabs whose names contain "neck", so Boar
        // is left out.
        Host.LoadGame(Host.Wolf(), notACreature, new GameObject("NeckTail"), new GameObject("Boar"));
        Assert.Null(notACreature.GetComponent<Tameable>());
        Assert.Contains("Vanilla prefabs containing 'neck': Neck, NeckTail", Output);

        GameObject neck = Host.Neck();
        // A second scene with no Wolf; its Awake makes it ZNetScene.instance.
        Host.LoadGame(neck);
        Assert.Null(neck.GetComponent<Tameable>());
        Assert.Contains("Wolf prefab missing", Output);
    }
}
