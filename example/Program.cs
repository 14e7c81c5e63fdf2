// The start: the host loads CharmaKameleon and the game, then shows each job's result.
using CharmaKameleon;
using UnityEngine;

Host.LoadPlugin();
GameObject neck = Host.Neck();
Host.LoadGame(Host.Wolf(), neck);

var tameable = neck.GetComponent<Tameable>();
var procreation = neck.GetComponent<Procreation>();
Console.WriteLine($"Neck prefab: tamingTime={tameable.m_tamingTime} fedDuration={tameable.m_fedDuration} " +
    $"eats={string.Join(", ", neck.GetComponent<MonsterAI>().m_consumeItems.Select(i => i.name))}");
Console.WriteLine($"Neck breeding: updateInterval={procreation.m_updateInterval} totalCheckRange={procreation.m_totalCheckRange} " +
    $"maxCreatures={procreation.m_maxCreatures} partnerCheckRange={procreation.m_partnerCheckRange} " +
    $"pregnancyChance={procreation.m_pregnancyChance} pregnancyDuration={procreation.m_pregnancyDuration} " +
    $"requiredLovePoints={procreation.m_requiredLovePoints} offspring={procreation.m_offspring.name}");

// A tamed pair and a wild neck farther off; the game's timer calls Procreate on each.
GameObject[] adults =
{
    Host.Spawn(neck, new Vector3(0f, 0f, 0f), true),
    Host.Spawn(neck, new Vector3(4f, 0f, 0f), true),
    Host.Spawn(neck, new Vector3(25f, 0f, 0f), false),
};
Host.Frame(60f);
foreach (var adult in adults) adult.GetComponent<Procreation>().Procreate();

// A litter born to the pair: the game spawns each cub tamed beside its parent.
var cubs = Enumerable.Range(0, 4).Select(_ => Host.Spawn(neck, new Vector3(1f, 0f, 1f), true)).ToArray();
Host.Frame(0f, cubs);
string[] names = { "", "Ember", "Ash", "Copper", "natural" };
foreach (var cub in cubs)
{
    ZDO zdo = cub.GetComponent<ZNetView>().GetZDO();
    int code = zdo.GetInt("neck_variant");
    var hide = cub.GetComponent<Renderer>().materials[0];
    Console.WriteLine($"Cub {zdo.m_uid.ID}: neck_variant={code} ({names[code]}) " +
        $"hide pixel={((Texture2D)hide.mainTexture).GetPixels32()[0]} color={hide.color}");
}

float growTime = NeckBabySizer.GrowTime!.Value;
Console.WriteLine($"Cub scale at birth: {cubs[0].transform.localScale}");
Host.Frame(growTime / 2f, cubs);
Console.WriteLine($"Cub scale at {growTime / 2f}s: {cubs[0].transform.localScale}");
Host.Frame(growTime / 2f, cubs);
Console.WriteLine($"Cub scale at {growTime}s: {cubs[0].transform.localScale}");
